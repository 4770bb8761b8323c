namespace Belviro
{
	/// <summary>
	/// The kind of provisioning profile the build was signed with.
	/// </summary>
	public enum ProfileType
	{
		None,
		Development,
		AdHoc,
		Enterprise,
		AppStore,
	}
}
