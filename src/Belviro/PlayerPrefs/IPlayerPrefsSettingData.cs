namespace Belviro.PlayerPrefs
{
	/// <summary>
	/// The cloud save's tuning values.
	/// </summary>
	public interface IPlayerPrefsSettingData
	{
		float SaveWaitIntervalBetweenSyncInSeconds { get; }
		bool IsCloudSaveEnabled { get; }
	}
}
