using Belviro.Core;
using UnityEngine;

namespace Belviro.Localisation
{
	/// <summary>
	/// On a UILabel: shows the localised text of its key, formatted with its replacements; set either, or change the locale,
	/// and the text is shown again.
	/// </summary>
	public class NGUILocaliser : MonoBehaviour
	{
		[SerializeField]
		private string m_key;
		private object[] m_replacements = new object[0];
		private LocalisationBehaviour m_localisation;

		public static NGUILocaliser Get(UILabel label)
		{
			var localiser = label.GetComponent<NGUILocaliser>();
			return localiser != null ? localiser : label.gameObject.AddComponent<NGUILocaliser>();
		}

		private void OnEnable()
		{
			m_localisation = SingletonManager.Get<LocalisationBehaviour>();
			if (m_localisation != null)
			{
				m_localisation.LocaleChanged += Apply;
			}
			Apply();
		}

		private void OnDisable()
		{
			if (m_localisation != null)
			{
				m_localisation.LocaleChanged -= Apply;
			}
		}

		public void SetNamedTextKey(string key)
		{
			m_key = key;
			Apply();
		}

		public void SetStringFormatReplacements(params object[] replacements)
		{
			m_replacements = replacements;
			Apply();
		}

		private void Apply()
		{
			var localisation = SingletonManager.Get<LocalisationBehaviour>();
			if (string.IsNullOrEmpty(m_key) || localisation == null)
			{
				return;
			}
			string text = localisation.GetText(m_key) ?? m_key;
			GetComponent<UILabel>().text = m_replacements.Length > 0 ? string.Format(text, m_replacements) : text;
		}
	}
}
