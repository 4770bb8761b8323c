using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The hardware Back key (Escape to the engine): the handler pushed last handles a press. An enabled BackButton pushes
	/// itself and raises Clicked; every enabled one listens for the key.
	/// </summary>
	public class BackButton : MonoBehaviour
	{
		static readonly List<Action> s_handlers = new List<Action>();
		static int s_handledFrame = -1;

		IDisposable m_registration;

		public event Action Clicked;

		public static IDisposable PushHandler(Action onBack)
		{
			return Handle(onBack).MakeDisposable();
		}

		static IEnumerator<object> Handle(Action onBack)
		{
			s_handlers.Add(onBack);
			try
			{
				yield return null;
			}
			finally
			{
				s_handlers.Remove(onBack);
			}
		}

		void OnEnable()
		{
			m_registration = PushHandler(() =>
			{
				if (Clicked != null)
				{
					Clicked();
				}
			});
		}

		void OnDisable()
		{
			m_registration.Dispose();
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && s_handledFrame != Time.frameCount)
			{
				s_handledFrame = Time.frameCount;
				s_handlers[s_handlers.Count - 1]();
			}
		}
	}
}
