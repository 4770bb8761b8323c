// SKELETON(framework): the old static localisation entry point: Get returns the localised text of a key from the LocalisationBehaviour service, or null when the key is missing.
namespace Belviro
{
	public static class EZi18n
	{
		public static string Get(string key)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
