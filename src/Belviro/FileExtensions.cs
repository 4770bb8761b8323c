/*
 * Reads a whole file into a byte array through File.ReadAllBytes.
 */
using System.IO;

namespace Belviro
{
	/// <summary>
	/// File helpers.
	/// </summary>
	public static class FileExtensions
	{
		public static byte[] ReadAllBytes(string path)
		{
			return File.ReadAllBytes(path);
		}
	}
}
