using System.Collections.Generic;
using System.Linq;
using Belviro.Core;
using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// A service that hands its work on to providers: the ProviderBase components on it and below it that are made for the
	/// running platform, the first of them the one it uses.
	/// </summary>
	public abstract class ProviderManager : SingletonBehaviour
	{
		private readonly List<ProviderBase> m_providers = new List<ProviderBase>();

		/// <summary>
		/// Picks the providers for the running platform and initialises them.
		/// </summary>
		protected virtual void Initialise()
		{
			m_providers.Clear();
			m_providers.AddRange(GetComponentsInChildren<ProviderBase>().Where(provider => provider.IsMadeFor(Application.platform)));
			foreach (ProviderBase provider in m_providers)
			{
				Logging.Log(GetType().Name + ": using " + provider.GetType().Name);
				provider.Initialise(WaitingFor);
			}
		}

		public ProviderBase GetHighestPriorityProvider()
		{
			return m_providers.FirstOrDefault();
		}

		/// <summary>
		/// The providers in use that are of that type, highest priority first.
		/// </summary>
		protected IEnumerable<T> AllProviders<T>() where T : ProviderBase
		{
			return m_providers.OfType<T>();
		}
	}
}
