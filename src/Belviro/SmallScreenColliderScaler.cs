/*
 * Resizes the BoxCollider on small screens, reapplying whenever the ResolutionManager raises
 * ResolutionChanged and unsubscribing on destroy. The size captured in Start is the base for every
 * resize, so repeated resolution changes do not compound.
 */
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	public class SmallScreenColliderScaler : MonoBehaviour
	{
		[SerializeField]
		private Vector3 m_scaleFactorOverride = Vector3.one;

		private ResolutionManager m_resolutionManager;
		private Vector3 m_mobileColliderScaleFactor;
		private Vector3 m_originalSize;

		private bool m_isEnabled;

		private void Start()
		{
			m_resolutionManager = SingletonManager.Get<ResolutionManager>();
			if ( m_resolutionManager != null )
			{
				m_resolutionManager.ResolutionChanged += OnResolutionChanged;
				m_mobileColliderScaleFactor = m_resolutionManager.MobileColliderScaleFactor;
				m_isEnabled = m_resolutionManager.IsSmallScreen;
			}

			BoxCollider boxCollider = GetComponent<BoxCollider>();
			if ( boxCollider != null )
			{
				m_originalSize = boxCollider.size;
			}
			else
			{
				m_originalSize = Vector3.zero;
			}

			ApplyScale();
		}

		private void ApplyScale()
		{
			BoxCollider boxCollider = GetComponent<BoxCollider>();
			if ( boxCollider == null )
			{
				return;
			}

			Vector3 scale = m_originalSize;
			if ( m_resolutionManager != null )
			{
				// Refreshed on every call so a resolution change can switch scaling on or off and
				// change the factor.
				m_mobileColliderScaleFactor = m_resolutionManager.MobileColliderScaleFactor;
				m_isEnabled = m_resolutionManager.IsSmallScreen;
			}

			if ( m_isEnabled )
			{
				// Vector3.one means no override, so the manager's factor is used; any other value
				// replaces it. Example: an original size of (2, 1, 1) with factor (1.5, 1.5, 1)
				// becomes (3, 1.5, 1).
				if ( m_scaleFactorOverride == Vector3.one )
				{
					scale.Scale( m_mobileColliderScaleFactor );
				}
				else
				{
					scale.Scale( m_scaleFactorOverride );
				}
			}
			boxCollider.size = scale;
		}

		private void OnResolutionChanged()
		{
			ApplyScale();
		}
		
		private void OnDestroy()
		{
			if ( m_resolutionManager != null )
			{
				m_resolutionManager.ResolutionChanged -= OnResolutionChanged;
				m_resolutionManager = null;
			}
		}
	}
}
