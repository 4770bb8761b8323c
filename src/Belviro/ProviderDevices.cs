namespace Belviro
{
	/// <summary>
	/// The Android device families, each with its own store and services.
	/// </summary>
	public enum ProviderDevices
	{
		None,
		Google,
		Amazon,
	}
}
