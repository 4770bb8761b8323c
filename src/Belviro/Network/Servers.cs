namespace Belviro.Network
{
	/// <summary>
	/// The game's servers: Impala keeps the cloud saves, Kepler the messages between players.
	/// </summary>
	public enum Servers
	{
		None,
		Impala,
		Kepler,
	}
}
