using System;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// One implementation of a service (a social network, a preferences store) for the platforms it is made for; its
	/// ProviderManager picks it and initialises it.
	/// </summary>
	public abstract class ProviderBase : MonoBehaviour
	{
		[SerializeField]
		private RuntimePlatform[] m_platforms;

		[SerializeField]
		private ProviderDevices m_device;

		protected abstract string ProviderName { get; }

		protected WaitingFor WaitingFor { get; private set; }

		/// <summary>
		/// True when the provider is made for the platform and the device family (a provider that names none is made for all).
		/// </summary>
		public bool IsMadeFor(RuntimePlatform platform)
		{
			return (m_platforms == null || m_platforms.Length == 0 || Array.IndexOf(m_platforms, platform) >= 0)
				&& (m_device == ProviderDevices.None || m_device == ProviderDevicesHelper.GetDevice());
		}

		public virtual void Initialise(WaitingFor waitingFor)
		{
			WaitingFor = waitingFor;
		}
	}
}
