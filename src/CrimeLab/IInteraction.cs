namespace CrimeLab
{
	/// <summary>
	/// An interaction that can be switched off and on.
	/// </summary>
	public interface IInteraction
	{
		bool CanInteract { get; set; }
	}
}
