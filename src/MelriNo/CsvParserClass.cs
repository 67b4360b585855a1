using System;

namespace MelriNo
{
	/// <summary>
	/// Extracting (semikolon) seperated values (also called CSV).
	/// </summary>
	public static class CsvParserClass
	{
		/// <summary>
		/// Count values (Splitted with general delimiter "Semikolon")
		/// </summary>
		public static int CountCsvValues(char delimiter, string csvString)
		{
			// Trimming before the split means surrounding blanks never create extra parts. An
			// empty or all-blank string still counts as one value.
			return csvString.Trim().Split(delimiter.ToString().ToCharArray(), StringSplitOptions.None).Length;
		}

		/// <summary>
		/// Returns part of a (Semikolon) seperated value string
		/// </summary>
		/// <param name="delimiter">Several delimiters</param>
		/// <param name="csvString"></param>
		/// <param name="index">number of position to extract</param>
		/// <returns>value string</returns>
		public static string GetCsvPart(char delimiter, string csvString, int index)
		{
			string[] parts = csvString.Trim().Split(delimiter.ToString().ToCharArray(), StringSplitOptions.None);

			if (index >= parts.Length)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			// Each value is trimmed as well, so "a ; b" with ';' gives "b" for index 1.
			return parts[index].Trim();
		}
	}
}
