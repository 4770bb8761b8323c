namespace CrimeLab
{
	/// <summary>
	/// How a lab chat call starts: the player dials out, the call is already in progress (no caller-ID flow),
	/// or it comes in (the player picks up).
	/// </summary>
	public enum LabChatCallDirection
	{
		Dialing,
		AlreadyInProgress,
		Incoming,
	}
}
