using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Belviro.Core;
using UnityEngine;

namespace Belviro.Localisation
{
	using PlayerPrefs = UnityEngine.PlayerPrefs;

	/// <summary>
	/// The localisation service: the string table of the current locale, shipped beside the game as Localisation/Strings.{locale}.json,
	/// over the default locale's table for the texts not translated yet. The locale the player chooses is kept in the player prefs.
	/// </summary>
	public class LocalisationBehaviour : SingletonBehaviour
	{
		private const string c_localeKey = "Locale";
		private const string c_defaultLocale = "en";

		[SerializeField]
		private string m_locale = c_defaultLocale;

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
			m_strings = Table(c_defaultLocale);
			foreach (var text in Table(locale))
			{
				m_strings[text.Key] = text.Value;
			}
			m_locale = locale;
			Logging.Log("LocalisationBehaviour: " + m_strings.Count + " strings for " + locale);
		}

		private static Dictionary<string, string> Table(string locale)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Localisation", "Strings." + locale + ".json");
			return JSONSerialiserAlternative.Parse<Dictionary<string, string>>(File.ReadAllText(path));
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
