using CrimeLab.FrontEnd;

namespace CrimeLab.Frontend
{
	/// <summary>
	/// The credits screen: the front end opens it as a menu screen (closed with its close button); the end credits scene
	/// holds one and leaves with the back button on the same object.
	/// </summary>
	public class Credits : MenuScreenLogic
	{
	}
}
