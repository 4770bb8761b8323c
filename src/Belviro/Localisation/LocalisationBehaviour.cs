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
	/// </summary>
	public class LocalisationBehaviour : SingletonBehaviour
	{
		[SerializeField]
		private string m_locale = "en";

		private Dictionary<string, string> m_strings = new Dictionary<string, string>();

		public override IEnumerator CoroutineInitialise()
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Localisation", "Strings." + m_locale + ".json");
			m_strings = JSONSerialiserAlternative.Parse<Dictionary<string, string>>(File.ReadAllText(path));
			Logging.Log("LocalisationBehaviour: " + m_strings.Count + " strings for " + m_locale);
			IsReady = true;
			yield break;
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
