// SKELETON(tutorial): shows a ScriptedMessage's TutorialMessage prefab at a viewport position with NEXT/DONE per its ContinuationMode, and calls onDone when the player dismisses it; Camera is the world camera the listeners project through.
using System;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
	public class TutorialSystem : MonoBehaviour
	{
		[Serializable]
		public class MessageAtLocation
		{
			public RuntimeIdentity m_location;
			public ScriptedMessage m_message;
		}

		public Camera Camera
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public void ShowMessage(ScriptedMessage message, Vector2 viewportPosition, Action onDone)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
