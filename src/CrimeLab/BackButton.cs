using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The hardware Back key (Escape to the engine): the handler pushed last handles a press. An enabled BackButton pushes
	/// a handler that raises Clicked; the first one enabled listens for the key.
	/// </summary>
	public class BackButton : MonoBehaviour
	{
		static readonly List<Action> s_handlers = new List<Action>();
		static readonly List<BackButton> s_listeners = new List<BackButton>();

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
			s_listeners.Add(this);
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
			s_listeners.Remove(this);
			m_registration.Dispose();
		}

		void Update()
		{
			if (s_listeners[0] == this && Input.GetKeyDown(KeyCode.Escape))
			{
				s_handlers[s_handlers.Count - 1]();
			}
		}
	}
}
