namespace Belviro.Network
{
	/// <summary>
	/// The game's servers: Impala keeps the cloud saves.
	/// </summary>
	public enum Servers
	{
		None,
		Impala,
	}
}
