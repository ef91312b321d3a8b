// Stand-in for the toolkit's localization. The locale tables are not in the repository, so a message
// reads as its key and a formatted one as its key followed by its arguments.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PPTech
{
	public class LoadLocalesEventArgs : EventArgs
	{
		/// <summary>Locale to table name; handlers remove the locales they do not allow.</summary>
		public readonly Dictionary<SystemLanguage, string> locales;

		public LoadLocalesEventArgs(Dictionary<SystemLanguage, string> locales)
		{
			this.locales = locales;
		}
	}

	public static class Localization
	{
		/// <summary>Raised by Initialize with the locale list, before the locale is chosen.</summary>
		public static event EventHandler<LoadLocalesEventArgs> LoadLanguages;

		public static SystemLanguage currentLocale { get; private set; } = SystemLanguage.English;

		/// <summary>The locales kept by the last Initialize.</summary>
		public static Dictionary<SystemLanguage, string> locales { get; private set; }

		/// <summary>
		/// Offers every language as a locale, lets LoadLanguages handlers remove some, then picks
		/// English if it is kept, else the first one left.
		/// </summary>
		public static void Initialize()
		{
			var list = new Dictionary<SystemLanguage, string>();
			foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
			{
				list[language] = language.ToString();
			}
			if (LoadLanguages != null)
			{
				LoadLanguages(null, new LoadLocalesEventArgs(list));
			}
			locales = list;
			currentLocale = SystemLanguage.English;
			if (!list.ContainsKey(currentLocale))
			{
				foreach (SystemLanguage language in list.Keys)
				{
					currentLocale = language;
					break;
				}
			}
		}

		public static string GetMessage(string key)
		{
			return key;
		}

		public static string GetMessageFormat(string key, params object[] args)
		{
			return key + " " + string.Join(" ", args);
		}
	}
}
