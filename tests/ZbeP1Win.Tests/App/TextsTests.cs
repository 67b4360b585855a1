/*
 * Loads the program's resource texts through reflection: Texts finds a generated resource class by
 * name in the assembly of PathClass and reads its non-public static ResourceManager. Placeholders
 * turns a text into its sorted, distinct format indices, so each German text can be checked to use
 * the same indices as its English text.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace ZbeP1Win.Tests.App
{
	public class TextsTests
	{
		private static ResourceManager Texts(string className)
		{
			System.Type type = typeof(MelriNo.Io.PathClass).Assembly.GetType(className);
			return (ResourceManager)type.GetProperty("ResourceManager", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		}

		private static int[] Placeholders(string text)
		{
			// For "{1:N2} of {0} and {1}" the result is [0, 1]; Distinct and the ordering make
			// repetition and order in a translation irrelevant.
			return Regex.Matches(text, @"\{(\d+)[^}]*\}").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).Distinct().OrderBy(i => i).ToArray();
		}

		[Fact]
		public void ApplicationTextsLoadInEnglishAndGerman()
		{
			ResourceManager texts = Texts("MelriNo.ZbeP1Win.Texts");

			Assert.Equal("Connect", texts.GetString("Connect", CultureInfo.GetCultureInfo("en-US")));
			Assert.Equal("Verbindung herstellen", texts.GetString("Connect", CultureInfo.GetCultureInfo("de-DE")));
			Assert.NotNull(Texts("MelriNo.ZbeP1Win.Jobs.Texts").GetString("Section"));
			Assert.NotNull(Texts("MelriNo.ZbeP1Win.Jobs.LorsaRo.Texts").GetString("StartReceiveRam"));
		}

		[Fact]
		public void GermanTextsHaveTheKeysAndPlaceholdersOfTheEnglishOnes()
		{
			ResourceManager texts = Texts("MelriNo.ZbeP1Win.Texts");
			// tryParents is false, so the German set holds only the German entries and a missing
			// key gives null instead of the English fallback.
			ResourceSet english = texts.GetResourceSet(CultureInfo.InvariantCulture, true, false);
			ResourceSet german = texts.GetResourceSet(CultureInfo.GetCultureInfo("de"), true, false);

			foreach (DictionaryEntry entry in english)
			{
				string key = (string)entry.Key;
				string germanText = german.GetString(key);
				Assert.True(germanText != null, key);
				Assert.True(Placeholders((string)entry.Value).SequenceEqual(Placeholders(germanText)), key);
			}
		}
	}
}
