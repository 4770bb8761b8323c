namespace Belviro
{
	/// <summary>
	/// The build profile the game was made with.
	/// </summary>
	public enum ProfileFriendlyName
	{
		None,
		DEV,
		Debug,
		Engineering,
		STAGING,
		Enterprise,
		Release,
		v_Release,
		Delivery,
		LiveProduction,
	}
}
