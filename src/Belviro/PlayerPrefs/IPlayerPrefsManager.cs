namespace Belviro.PlayerPrefs
{
	/// <summary>
	/// The player's saved preferences, kept by every provider and read from the first.
	/// </summary>
	public interface IPlayerPrefsManager
	{
		void Load();
		void Save();
		void DeleteAll();
		bool HasKey(string key);
		string GetString(string key);
		void SetString(string key, string stringValue);
		int GetInt(string key);
		void SetInt(string key, int intValue);
	}
}
