namespace Belviro.Network
{
	/// <summary>
	/// The HTTP method of a call to a server.
	/// </summary>
	public enum HttpVerb
	{
		GET,
		POST,
	}
}
