namespace Belviro.Network
{
	/// <summary>
	/// The scheme of a server's addresses, as written in them.
	/// </summary>
	public enum Protocol
	{
		http,
		https,
	}
}
