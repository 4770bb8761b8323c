namespace CrimeLab
{
	/// <summary>
	/// Runs a reaction without waiting for it: on the reaction itself, so it goes on after the caller is gone.
	/// </summary>
	public static class AsyncReaction
	{
		public static void Run(Reaction reaction)
		{
			ReactionDriver.Fire(reaction, reaction);
		}
	}
}
