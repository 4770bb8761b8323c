using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Authentication;
using Belviro.Network;

namespace Belviro.Core
{
	/// <summary>
	/// The network service: whether the network can be used, where the game's servers are (from the build's settings),
	/// the time for requests' headers, and news of the connection coming and going.
	/// </summary>
	public class SetupNetworking : SingletonBehaviour
	{
		private static readonly Dictionary<Servers, StaticRequestDetails> s_serverDetails = new Dictionary<Servers, StaticRequestDetails>();

		public delegate void ConnectionStateChangedHandler(bool hasConnection);

		public event ConnectionStateChangedHandler OnConnectionStateChanged;

		public static bool IsNetworkReady
		{
			get { return SingletonManager.IsReady<SetupNetworking>(); }
		}

		/// <summary>
		/// The player's country, for the servers' territory rules. No server here locates the player, so it is the device's region.
		/// </summary>
		public static string CountryCodeFromServer
		{
			get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; }
		}

		public static string ServerTimeFormattedForHttpHeader
		{
			get { return DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// The server's details from the settings, or null if they name none for it. First asked on the main thread, then
		/// kept for the worker threads.
		/// </summary>
		public static StaticRequestDetails GetServerDetails(Servers server)
		{
			lock (s_serverDetails)
			{
				StaticRequestDetails details;
				if (!s_serverDetails.TryGetValue(server, out details))
				{
					ApplicationSettings settings = SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings;
					ApplicationSettings.ServerSettings found = settings.servers.FirstOrDefault(s => s.server == server);
					if (found != null)
					{
						details = new StaticRequestDetails
						{
							Protocol = found.protocol,
							ServerName = found.serverName,
							ApiVersion = found.apiVersion,
							GameVersion = settings.bundleVersion,
							ServerProtocol = found.protocol == Protocol.https ? SslProtocols.Tls12 : SslProtocols.None,
						};
					}
					s_serverDetails[server] = details;
				}
				return details;
			}
		}
	}
}
