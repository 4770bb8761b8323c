// SKELETON(framework): the localisation service: loads the string table of the current locale and returns the text for a key (null or empty when the key is missing).
using Belviro.Core;

namespace Belviro.Localisation
{
	public class LocalisationBehaviour : SingletonBehaviour
	{
		public string GetText(string key)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
