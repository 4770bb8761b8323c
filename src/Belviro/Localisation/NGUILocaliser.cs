// SKELETON(framework): on a UILabel: sets the label's text to the localised text of its key, formatted with the replacements, re-applied on every call; Get gets or adds it.
using UnityEngine;

namespace Belviro.Localisation
{
	public class NGUILocaliser : MonoBehaviour
	{
		public static NGUILocaliser Get(UILabel label)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void SetNamedTextKey(string key)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void SetStringFormatReplacements(params object[] replacements)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
