/*
 * Marks renderers for highlighting. On Start it gives every active GameObject with a Renderer
 * under m_targetHierarchy a CharacterHighlightReciever whose Source is this component. If a
 * ParentRoom is set, Active toggles on each Switched event. Active is the only state stored in
 * captures.
 */
using UnityEngine;
using System.Collections.Generic;
using CrimeLab.Lightmapping;
using Belviro.SceneCapture;

namespace CrimeLab
{
	public class CharacterHighlight :
		MonoBehaviour, IObjectCapture
	{
		[SerializeField]
		private Transform
			m_targetHierarchy;

		[SerializeField]
		public Transform
			SpecularAnchor;
		
		[SerializeField]
		public Transform
			DiffuseAnchor;

		[SerializeField]
		public Room
			ParentRoom;

		[SerializeField]
		public float
			SpecularIntensity = 1.0f;

		[SerializeField]
		public float
			DiffuseIntensity = 1.0f;
		
		[SerializeField]
		public bool
			Active = true;

		/// <summary>
		/// Kept in a field so that OnDestroy removes the same delegate instance that Start added.
		/// </summary>
		private System.Action
			m_roomSwitched;

		// ---------------------------------------------------------------------

		private void Start()
		{
			this.InjectHighlightReceivers();

			if (this.ParentRoom)
			{
				this.m_roomSwitched = () =>
				{
					// Flips rather than sets, so two Switched events return Active to its earlier
					// value.
					this.Active = !this.Active;
				};
				this.ParentRoom.Switched += this.m_roomSwitched;
			}
		}

		private void OnDestroy()
		{
			if (this.ParentRoom)
			{
				this.ParentRoom.Switched -= this.m_roomSwitched;
			}
		}

		private IEnumerable<GameObject> TargetObjects
		{
			get
			{
				if (this.m_targetHierarchy)
				{
					// By default this covers m_targetHierarchy itself and skips inactive children,
					// so renderers enabled later get no receiver.
					foreach (var renderer in this.m_targetHierarchy.GetComponentsInChildren<Renderer>())
					{
						yield return renderer.gameObject;
					}
				}
			}
		}

		private void InjectHighlightReceivers()
		{
			foreach (var target in this.TargetObjects)
			{
				var highlightReceiver = target.GetOrAddComponent<CharacterHighlightReciever>();
				highlightReceiver.Source = this;
			}
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			this.Active = loader.LoadNative<bool>("active");
		}

		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative("active", this.Active);
			// The returned version is 0, and OnCaptureLoad ignores the version it is given.
			return 0;
		}
	}
}
