using System;
using System.Collections.Generic;
using System.Linq;

namespace CrimeLab
{
	/// <summary>
	/// Blocks NGUI input (the UI cameras are switched off) while any token from Request is held.
	/// </summary>
	public static class DisposableUICameraBlocker
	{
		private static int s_requests;
		private static List<UICamera> s_blocked = new List<UICamera>();

		public static IDisposable Request()
		{
			return Block().MakeDisposable();
		}

		private static IEnumerator<object> Block()
		{
			if (s_requests++ == 0)
			{
				s_blocked = UnityEngine.Object.FindObjectsOfType<UICamera>().Where(c => c.enabled).ToList();
				foreach (var camera in s_blocked)
				{
					camera.enabled = false;
				}
			}

			try
			{
				yield return null;
			}
			finally
			{
				if (--s_requests == 0)
				{
					foreach (var camera in s_blocked.Where(c => c))
					{
						camera.enabled = true;
					}
					s_blocked.Clear();
				}
			}
		}
	}
}
