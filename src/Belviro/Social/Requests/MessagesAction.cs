namespace Belviro.Social.Requests
{
	/// <summary>
	/// What a call to the messages server does, as its address numbers it: get the player's messages, send messages, or delete them.
	/// </summary>
	public enum MessagesAction
	{
		Get,
		Send,
		Delete,
	}
}
