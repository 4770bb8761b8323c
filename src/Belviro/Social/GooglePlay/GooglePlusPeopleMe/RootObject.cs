namespace Belviro.Social.GooglePlay.GooglePlusPeopleMe
{
	/// <summary>
	/// Google+ people.get for the player.
	/// </summary>
	public class RootObject
	{
		public Image image { get; set; }
	}
}
