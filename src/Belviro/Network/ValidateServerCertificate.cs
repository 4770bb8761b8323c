namespace Belviro.Network
{
	/// <summary>
	/// Whether a call (over https) also holds the server to the settings' SSL protocol; its certificate is always checked.
	/// </summary>
	public enum ValidateServerCertificate
	{
		/// <summary>
		/// None leaves the handler's default SSL protocols in place.
		/// </summary>
		None,
		Check,
	}
}
