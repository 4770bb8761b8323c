namespace Belviro.Social.Requests
{
	/// <summary>
	/// The kind of a social message between players.
	/// </summary>
	public enum SocialRequestType
	{
		None,
		Challenge,
		Gift,
		PostShare,
	}
}
