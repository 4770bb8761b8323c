// SKELETON(labchat): runs a reaction fire-and-forget (starts its React() on some runner that outlives the caller), as a lab chat message's event does.
namespace CrimeLab
{
	public static class AsyncReaction
	{
		public static void Run(Reaction reaction)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
