/*
 * Parsed list of languages, each with a revision number and a file given by name and url.
 */
using System.Collections.Generic;

namespace QuaroNor.Parse {
	public class LanguageResponse{
		public List<Language> result;

		public class Language{
			public int revision;
			public string languageCode;
			public string languageName;
			public LanguageFile file;
		}

		public class LanguageFile{
			public string name;
			public string url;
		}
	}
}
