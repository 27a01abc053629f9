using System;
using System.Collections.Generic;

namespace LanvoRix
{
	/// <summary>
	/// A language by its code, with the name the localization table gives its column.
	/// </summary>
	public class Language
	{
		private static readonly Dictionary<string, string> names = new Dictionary<string, string> { { "en", "English" }, { "nl", "Dutch" }, { "de", "German" }, { "fr", "French" } };

		public string Code { get; private set; }

		public string Name { get; private set; }

		/// <summary>
		/// Null for a code the game does not know.
		/// </summary>
		public static Language Get(string code)
		{
			string name;
			return code != null && names.TryGetValue(code, out name) ? new Language { Code = code, Name = name } : null;
		}
	}

	public class GameInterface : Singleton<GameInterface>
	{
		/// <summary>
		/// Only languages the localization table has can be chosen.
		/// </summary>
		public bool IsLanguageAllowed(string code)
		{
			Language language = Language.Get(code);
			return language != null && Array.IndexOf(Localization.knownLanguages, language.Name) >= 0;
		}
	}
}
