using Belviro.Core;
using Belviro.Localisation;

namespace Belviro
{
	/// <summary>
	/// The old static way to localised text: the localisation service's text for the key, or null when it has none.
	/// </summary>
	public static class EZi18n
	{
		public static string Get(string key)
		{
			var localisation = SingletonManager.Get<LocalisationBehaviour>();
			return localisation != null ? localisation.GetText(key) : null;
		}
	}
}
