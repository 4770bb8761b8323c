using System;
using System.Security.Cryptography;
using System.Text;

namespace Belviro.Core.Crypto
{
	/// <summary>
	/// Salted hashes, as lower-case hex, for values that must not be sent in the clear.
	/// </summary>
	public static class Hash
	{
		public enum Algorithm
		{
			MD5,
			SHA256,
		}

		public static string ComputeHash(string text, Algorithm algorithm, string salt)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(salt + text);
			byte[] hash = algorithm == Algorithm.MD5 ? MD5.HashData(bytes) : SHA256.HashData(bytes);
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}
}
