namespace Belviro.Network
{
	/// <summary>
	/// The form of a call's body.
	/// </summary>
	public enum ContentType
	{
		JSON,
	}
}
