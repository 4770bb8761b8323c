using System;

namespace Belviro.Network
{
	/// <summary>
	/// What every call to the game's servers tells them: the envelope's version, the call's id (echoed back), the session,
	/// the device and the game's version.
	/// </summary>
	[Serializable]
	public class BasicRequestContent
	{
		public string VersionNumber;
		public string RequestId;
		public string SessionId;
		public string DeviceId;
		public string GameVersion;
	}
}
