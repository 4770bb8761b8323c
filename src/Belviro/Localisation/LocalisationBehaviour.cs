using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Belviro.Core;
using UnityEngine;

namespace Belviro.Localisation
{
	/// <summary>
	/// The localisation service: the string table of the current locale, shipped beside the game as Localisation/Strings.{locale}.json.
	/// The locale the player chooses is kept in the player prefs.
	/// </summary>
	public class LocalisationBehaviour : SingletonBehaviour
	{
		private const string c_localeKey = "Locale";

		[SerializeField]
		private string m_locale = "en";

		private Dictionary<string, string> m_strings = new Dictionary<string, string>();

		/// <summary>
		/// Raised when the locale changes, once its strings are loaded.
		/// </summary>
		public event Action LocaleChanged;

		public string CurrentLocaleString
		{
			get { return m_locale; }
		}

		public override IEnumerator CoroutineInitialise()
		{
			Load(PlayerPrefs.GetString(c_localeKey, m_locale));
			IsReady = true;
			yield break;
		}

		public void SetLocale(string locale)
		{
			Load(locale);
			PlayerPrefs.SetString(c_localeKey, locale);
			PlayerPrefs.Save();

			if (LocaleChanged != null)
			{
				LocaleChanged();
			}
		}

		private void Load(string locale)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Localisation", "Strings." + locale + ".json");
			m_strings = JSONSerialiserAlternative.Parse<Dictionary<string, string>>(File.ReadAllText(path));
			m_locale = locale;
			Logging.Log("LocalisationBehaviour: " + m_strings.Count + " strings for " + locale);
		}

		/// <summary>
		/// The text for the key in the current locale, or null when the table has no such key.
		/// </summary>
		public string GetText(string key)
		{
			string text;
			return key != null && m_strings.TryGetValue(key, out text) ? text : null;
		}

		public string GetFormattedText(string key, params object[] args)
		{
			string text = GetText(key);
			return text == null ? null : string.Format(text, args);
		}
	}
}
