using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;

namespace Belviro.PlayerPrefs.Providers
{
	/// <summary>
	/// A store of the player's preferences. The base keeps them on the device in the engine's PlayerPrefs, every value as a
	/// string, with the list of its keys and the time they last changed; a provider for a cloud keeps them there as well.
	/// </summary>
	public abstract class PlayerPrefsProviderBase : ProviderBase
	{
		private const string c_keysKey = "PlayerPrefsProviderBase.Keys";
		private const string c_lastModifiedKey = "PlayerPrefsProviderBase.LastModifiedUTC";

		public bool IsReady { get; protected set; }

		/// <summary>
		/// The keys of the preferences kept on the device.
		/// </summary>
		protected IEnumerable<string> RealPlayerPrefsKeys
		{
			get
			{
				string keys = UnityEngine.PlayerPrefs.GetString(c_keysKey, string.Empty);
				return keys.Length == 0 ? new string[0] : keys.Split('\n');
			}
		}

		/// <summary>
		/// When the preferences kept on the device last changed (UTC), or DateTime.MinValue if never.
		/// </summary>
		protected DateTime RealPlayerPrefsLastModified
		{
			get
			{
				string stamp = UnityEngine.PlayerPrefs.GetString(c_lastModifiedKey, string.Empty);
				return stamp.Length == 0 ? DateTime.MinValue : DateTime.Parse(stamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
		}

		public override void Initialise(WaitingFor waitingFor)
		{
			base.Initialise(waitingFor);
			Load();
		}

		public virtual void Load()
		{
		}

		public virtual void Save()
		{
			UnityEngine.PlayerPrefs.Save();
		}

		public virtual void DeleteAll()
		{
			foreach (string key in RealPlayerPrefsKeys)
			{
				UnityEngine.PlayerPrefs.DeleteKey(key);
			}
			SetKeys(new string[0]);
		}

		public virtual bool HasKey(string key)
		{
			return RealPlayerPrefsKeys.Contains(key);
		}

		public virtual string GetString(string key)
		{
			return UnityEngine.PlayerPrefs.GetString(key, string.Empty);
		}

		public virtual void SetString(string key, string stringValue)
		{
			UnityEngine.PlayerPrefs.SetString(key, stringValue);
			SetKeys(RealPlayerPrefsKeys.Union(new[] { key }));
		}

		/// <summary>
		/// Ints are kept as their strings, through the provider's own string store.
		/// </summary>
		public virtual int GetInt(string key)
		{
			int result;
			return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public virtual void SetInt(string key, int intValue)
		{
			SetString(key, intValue.ToString(CultureInfo.InvariantCulture));
		}

		private static void SetKeys(IEnumerable<string> keys)
		{
			UnityEngine.PlayerPrefs.SetString(c_keysKey, string.Join("\n", keys));
			UnityEngine.PlayerPrefs.SetString(c_lastModifiedKey, DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
		}
	}
}
