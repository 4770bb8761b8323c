namespace Belviro.Core
{
	/// <summary>
	/// The network service: whether the network can be used, and news of the connection coming and going.
	/// </summary>
	public class SetupNetworking : SingletonBehaviour
	{
		public delegate void ConnectionStateChangedHandler(bool hasConnection);

		public event ConnectionStateChangedHandler OnConnectionStateChanged;

		public static bool IsNetworkReady
		{
			get { return SingletonManager.IsReady<SetupNetworking>(); }
		}
	}
}
