namespace Belviro.Social.Facebook
{
	/// <summary>
	/// Which friends the app request dialog offers: all, those who play, or those who don't yet.
	/// </summary>
	public enum RequestFilters
	{
		All,
		AppUsers,
		AppNonUsers,
	}
}
