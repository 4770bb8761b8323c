namespace Belviro.Network
{
	/// <summary>
	/// Whether a call checks the server's certificate.
	/// </summary>
	public enum ValidateServerCertificate
	{
		None,
		Check,
	}
}
