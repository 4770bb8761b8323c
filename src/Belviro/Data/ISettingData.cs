namespace Belviro.Data
{
	/// <summary>
	/// The game's tuning values.
	/// </summary>
	public interface ISettingData
	{
		float SplashMinimumWaitTimeInSeconds { get; }
		bool UseTwitterFriends { get; }
	}
}
