using System;
using System.Collections.Generic;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// The languages of the device and a text cache for each of them.
	/// </summary>
	public class TextManagerClass
	{
		private List<string> languageNames = new List<string>();
		private List<TextsClass> languageTexts = new List<TextsClass>();
		private int currentLanguageIndex;

		/// <summary>
		/// Creates a manager with one unnamed language.
		/// </summary>
		public TextManagerClass()
		{
			// An empty string still yields one unnamed language with its own cache, so
			// CurrentTexts always has an entry to return.
			ParseLanguageString("");
		}

		/// <summary>Index of the language texts are read in</summary>
		public int CurrentLanguageIndex
		{
			get { return currentLanguageIndex; }
			// Out-of-range values fall back to 0 rather than throwing, so the index always points
			// into languageTexts.
			set { currentLanguageIndex = value >= 0 && value < languageTexts.Count ? value : 0; }
		}

		/// <summary>Texts of the current language</summary>
		public TextsClass CurrentTexts
		{
			get { return languageTexts[currentLanguageIndex]; }
		}

		/// <summary>
		/// Names of the languages.
		/// </summary>
		public string[] GetLanguageNames()
		{
			return languageNames.ToArray();
		}

		/// <summary>
		/// Sets the languages from the device's language text: names separated by ',' or ';'. Clears the texts.
		/// </summary>
		public void ParseLanguageString(string languages)
		{
			languageNames.Clear();
			foreach (string name in languages.Split(new char[] { ',', ';' }))
			{
				if (name.Trim() != "")
				{
					languageNames.Add(name.Trim());
				}
			}
			// Keeps at least one language, e.g. for ",;" or "  ", so the list is never empty.
			if (languageNames.Count == 0)
			{
				languageNames.Add("");
			}

			languageTexts.Clear();
			foreach (string name in languageNames)
			{
				languageTexts.Add(new TextsClass());
			}
			// Passing the old index through the setter re-checks it against the new count, e.g.
			// index 2 with two languages becomes 0.
			CurrentLanguageIndex = currentLanguageIndex;
		}

		/// <summary>
		/// Reads the languages and their texts following the TextSection element of a configuration XML:
		/// &lt;Language Name=".."&gt;&lt;Text Id=".."&gt;text&lt;/Text&gt;..&lt;/Language&gt;..&lt;/TextSection&gt;
		/// </summary>
		public void ReadFromXml(CommonXmlReaderClass reader)
		{
			List<string> names = new List<string>();
			List<TextsClass> texts = new List<TextsClass>();
			while (true)
			{
				string element = reader.ReadElement();
				if (element == "\\TextSection")
				{
					break;
				}
				if (element == "Language")
				{
					names.Add(reader.ReadStringAttribute("Name", ""));
					texts.Add(new TextsClass());
				}
				else if (element == "Text" && texts.Count > 0)
				{
					// The cast keeps only the low 16 bits, e.g. Id 65537 becomes 1.
					ushort id = (ushort)reader.ReadIntAttribute("Id");
					texts[texts.Count - 1].SetText(id, reader.ReadStringContent());
				}
			}

			// A section with no Language element leaves the current languages and texts unchanged.
			if (texts.Count > 0)
			{
				languageNames = names;
				languageTexts = texts;
				CurrentLanguageIndex = currentLanguageIndex;
			}
		}

		/// <summary>
		/// Gets the text id from a text of the form "#id" the device sends in place of a text.
		/// </summary>
		public static bool TryParseId(string text, out ushort id)
		{
			id = 0;
			// "#" alone or "#70000" fail and leave id at 0.
			return text.StartsWith("#") && ushort.TryParse(text.Substring(1), out id);
		}
	}
}
