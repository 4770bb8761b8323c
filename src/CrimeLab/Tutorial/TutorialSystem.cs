using System;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab.Tutorial
{
	/// <summary>
	/// Shows the tutorial listeners' messages, each in its own message box placed in the UI over a point of the world camera's view.
	/// </summary>
	public class TutorialSystem : MonoBehaviour
	{
		[Serializable]
		public class MessageAtLocation
		{
			public RuntimeIdentity m_location;
			public ScriptedMessage m_message;
		}

		[SerializeField]
		private Camera m_camera;
		[SerializeField]
		private Camera m_uiCamera;

		/// <summary>
		/// The world camera the message locations are seen through.
		/// </summary>
		public Camera Camera
		{
			get { return m_camera; }
		}

		/// <summary>
		/// Shows the message's box under this object at the viewport point of the UI camera; onDone is called when the player
		/// dismisses it.
		/// </summary>
		public void ShowMessage(ScriptedMessage message, Vector2 viewportPosition, Action onDone)
		{
			message.Start();
			var box = Instantiate(message.Prefab) as TutorialMessage;
			box.transform.parent = transform;
			box.transform.position = m_uiCamera.ViewportToWorldPoint(viewportPosition);
			box.transform.localPosition = new Vector3(box.transform.localPosition.x, box.transform.localPosition.y, 0f);
			box.transform.localScale = Vector3.one;
			box.Show(message, onDone);
		}
	}
}
