namespace Belviro
{
	/// <summary>
	/// Which builds a profile rule applies to: debug builds, release builds or both.
	/// </summary>
	public enum BuildDebugInfoType
	{
		Debug,
		Release,
		Any,
	}
}
