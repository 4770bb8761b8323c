namespace Belviro.PlayerPrefs
{
	/// <summary>
	/// The player's saved preferences, kept by every provider and read from the first.
	/// </summary>
	public interface IPlayerPrefsManager
	{
	}
}
