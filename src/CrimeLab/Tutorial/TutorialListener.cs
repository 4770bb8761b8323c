using System;
using Belviro.SceneCapture;
using UnityEngine;

namespace CrimeLab.Tutorial
{
	/// <summary>
	/// Base of the one-time context tutorials: navigation holds still while one's messages show, and that it has shown is saved.
	/// </summary>
	public abstract class TutorialListener : MonoBehaviour, IObjectCapture
	{
		protected bool m_hasShown;
		private IDisposable m_navigationDisabled;

		protected void TutorialStarted()
		{
			m_navigationDisabled = GameSpecificGlobals.GameGlobals.m_navigationManager.RequestDisable();
		}

		protected void TutorialEnded()
		{
			m_navigationDisabled.Dispose();
			m_hasShown = true;
			SceneCapture.SaveScene();
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			m_hasShown = loader.LoadNative<bool>("HasShown");
		}

		public int OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveNative("HasShown", m_hasShown);
			return 0;
		}
	}
}
