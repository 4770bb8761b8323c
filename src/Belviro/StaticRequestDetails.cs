using System.Security.Authentication;
using Belviro.Network;

namespace Belviro
{
	/// <summary>
	/// Where one of the game's servers is and how to reach it, as the build's settings name it.
	/// </summary>
	public class StaticRequestDetails
	{
		public Protocol Protocol;
		public string ServerName;
		public string ApiVersion;
		public string GameVersion;
		public SslProtocols ServerProtocol;
	}
}
