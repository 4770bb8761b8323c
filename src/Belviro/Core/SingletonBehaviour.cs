using System.Collections;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// A service: it registers with the SingletonManager when it wakes, outlives scene loads,
	/// and runs CoroutineInitialise until it reports IsReady.
	/// </summary>
	public class SingletonBehaviour : MonoBehaviour
	{
		private readonly WaitingFor m_waitingFor = new WaitingFor();

		public bool IsReady { get; protected set; }

		public WaitingFor WaitingFor
		{
			get { return m_waitingFor; }
		}

		private void Awake()
		{
			if (!SingletonManager.Register(this))
			{
				Logging.LogWarning("SingletonBehaviour: " + GetType().Name + " is already running, removing the copy on " + name, this);
				DestroyImmediate(this);
				return;
			}

			DontDestroyOnLoad(gameObject);
			OnAwake();
			StartCoroutine(CoroutineInitialise());
		}

		protected virtual void OnAwake()
		{
		}

		public virtual IEnumerator CoroutineInitialise()
		{
			IsReady = true;
			yield break;
		}

		protected virtual void OnDestroy()
		{
			SingletonManager.Unregister(this);
		}
	}
}
