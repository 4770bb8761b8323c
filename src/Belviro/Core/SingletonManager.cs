using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviro.Core
{
	/// <summary>
	/// The registry of running services (SingletonBehaviours), one of each type.
	/// </summary>
	public static class SingletonManager
	{
		private static readonly List<SingletonBehaviour> s_services = new List<SingletonBehaviour>();

		/// <summary>
		/// Adds the service unless one of its type is already running.
		/// </summary>
		internal static bool Register(SingletonBehaviour service)
		{
			s_services.RemoveAll(s => s == null);
			if (s_services.Any(s => s.GetType() == service.GetType()))
			{
				return false;
			}
			s_services.Add(service);
			return true;
		}

		internal static void Unregister(SingletonBehaviour service)
		{
			s_services.Remove(service);
		}

		/// <summary>
		/// The first running service of that type or interface, or null.
		/// </summary>
		public static T Get<T>() where T : class
		{
			return s_services.Where(s => s != null).OfType<T>().FirstOrDefault();
		}

		public static T GetFromInterface<T>() where T : class
		{
			return Get<T>();
		}

		public static bool IsReady<T>() where T : class
		{
			var service = Get<T>() as SingletonBehaviour;
			return service != null && service.IsReady;
		}

		public static bool IsReadyFromInterface<T>() where T : class
		{
			return IsReady<T>();
		}

		public static bool AllServicesReady()
		{
			return s_services.All(s => s == null || s.IsReady);
		}

		public static int GetTotalNumberOfServices()
		{
			return s_services.Count(s => s != null);
		}

		public static void IterateServices(Action<SingletonBehaviour> action)
		{
			foreach (var service in s_services.ToArray())
			{
				action(service);
			}
		}
	}
}
