using System;
using System.Globalization;
using Belviro.PlayerPrefs;

namespace Belviro.Core
{
	/// <summary>
	/// A save slot, kept by the player's preferences service, and so by each of its stores (the device, the cloud saves).
	/// </summary>
	public class GameDataStore
	{
		private readonly PlayerPrefsManager m_prefs;
		private readonly string m_key;

		public int Slot { get; private set; }

		public GameData Data { get; private set; }

		/// <summary>
		/// When the slot was last saved (UTC).
		/// </summary>
		public DateTime LastModified { get; private set; }

		public GameDataStore(int slot)
		{
			Slot = slot;
			m_prefs = SingletonManager.Get<PlayerPrefsManager>();
			m_key = "GameData.Slot" + slot;
			string data = m_prefs.GetString(m_key);
			// An empty string means the slot was never saved or was deleted; text that parses to
			// null also starts a new game.
			Data = (data.Length > 0 ? JSONSerialiserAlternative.Parse<GameData>(data) : null) ?? new GameData();
			string saved = m_prefs.GetString(m_key + ".Saved");
			// Read with RoundtripKind so the "o" text written by Save comes back as UTC; MinValue
			// marks a slot with no save.
			LastModified = saved.Length > 0 ? DateTime.Parse(saved, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
		}

		public void Save()
		{
			LastModified = DateTime.UtcNow;
			m_prefs.SetString(m_key, JSONSerialiserAlternative.AsString(Data));
			m_prefs.SetString(m_key + ".Saved", LastModified.ToString("o", CultureInfo.InvariantCulture));
			m_prefs.Save();
		}

		/// <summary>
		/// Empties the slot: it holds a new game.
		/// </summary>
		public void Delete()
		{
			Data = new GameData();
			LastModified = DateTime.MinValue;
			// Empty strings rather than removed keys, which the constructor reads as an empty
			// slot.
			m_prefs.SetString(m_key, string.Empty);
			m_prefs.SetString(m_key + ".Saved", string.Empty);
			m_prefs.Save();
		}
	}
}
