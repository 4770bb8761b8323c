namespace Belviro
{
	/// <summary>
	/// The texture set the build was made with: standard or high definition.
	/// </summary>
	public enum Resolution
	{
		SD,
		HD,
	}
}
