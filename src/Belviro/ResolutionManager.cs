using System;
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// The screen-resolution service: the size the game renders at, and the scales between screen pixels and it.
	/// It tells when the screen's size changes, keeps the NGUI cameras that scale with it in step, and says whether the
	/// screen is a small (phone-sized) one, whose touch targets are made bigger.
	/// </summary>
	public class ResolutionManager : SingletonBehaviour
	{
		[SerializeField]
		private float m_smallScreenMaxInches = 6.5f;

		[SerializeField]
		private Vector3 m_mobileColliderScaleFactor = new Vector3(1.5f, 1.5f, 1.5f);

		private int m_screenWidth;
		private int m_screenHeight;

		public event Action ResolutionChanged;

		public int width
		{
			get { return Screen.width; }
		}

		public int height
		{
			get { return Screen.height; }
		}

		/// <summary>
		/// Screen pixels to render pixels.
		/// </summary>
		public Vector2 xyScale
		{
			get { return new Vector2((float)width / Screen.width, (float)height / Screen.height); }
		}

		public Vector2 xyScaleInv
		{
			get { return new Vector2((float)Screen.width / width, (float)Screen.height / height); }
		}

		/// <summary>
		/// Whether the screen's diagonal is at most the small-screen size (unknown when the device gives no dpi).
		/// </summary>
		public bool IsSmallScreen
		{
			get
			{
				float diagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
				return Screen.dpi > 0 && diagonal / Screen.dpi <= m_smallScreenMaxInches;
			}
		}

		public Vector3 MobileColliderScaleFactor
		{
			get { return m_mobileColliderScaleFactor; }
		}

		private void Update()
		{
			if (Screen.width == m_screenWidth && Screen.height == m_screenHeight)
			{
				return;
			}
			m_screenWidth = Screen.width;
			m_screenHeight = Screen.height;
			ScaleNGUICameras();
			if (ResolutionChanged != null)
			{
				ResolutionChanged();
			}
		}

		private void OnLevelWasLoaded(int level)
		{
			ScaleNGUICameras();
		}

		/// <summary>
		/// One world unit per render pixel on the NGUI cameras whose ScaleSwitch is on.
		/// </summary>
		private void ScaleNGUICameras()
		{
			foreach (NGUICameraResolution nguiCamera in FindObjectsOfType<NGUICameraResolution>())
			{
				Camera camera = nguiCamera.GetComponent<Camera>();
				if (nguiCamera.ScaleSwitch && camera != null)
				{
					camera.orthographicSize = height * 0.5f;
				}
			}
		}
	}
}
