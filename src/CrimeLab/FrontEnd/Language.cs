/*
 * Exposes a locale chosen in the inspector as a read-only property.
 */
using UnityEngine;

namespace CrimeLab.FrontEnd
{
	public class Language : MonoBehaviour
	{
		[SerializeField] private CrimeLab.i18n.Locale	m_locale;
		public CrimeLab.i18n.Locale Locale
		{
			get { return m_locale; }
		}
	}
}
