using System.Collections.Generic;
using System.Security.Authentication;

namespace Belviro.Network
{
	/// <summary>
	/// How one call to a server is made: its body's form, extra headers, compression and certificate checks.
	/// </summary>
	public class RequestDetails
	{
		public ContentType ContentType;
		public bool SendClientCertificate;
		public bool Compress;
		public bool Encrypt;
		public ValidateServerCertificate ValidateServerCertificate;
		public SslProtocols SslProtocol;
		public Dictionary<string, string> Headers;
	}
}
