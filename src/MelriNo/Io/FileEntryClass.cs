using System;
using System.Text.RegularExpressions;

namespace MelriNo.Io
{
	/// <summary>
	/// Contains data of a file item.
	/// </summary>
	public class FileEntryClass
	{
		public object Tag
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int Number
		{
			get;
			set;
		}

		public DateTime Timestamp
		{
			get;
			set;
		}

		#region placeholder constants
		public const string
			NamePlaceHolder = "%name",	// original name
			DatePlaceHolder = "%date",
			TimePlaceHolder = "%time",
			SequencePlaceHolder = "%sequence",
			NumberPlaceHolder = "%number";
		#endregion
		
		#region helper
		/// <summary>
		/// Looks for %placeholder:places in the format string and returns the number of places.
		/// </summary>
		/// <param name="format"> A format string.</param>
		/// <param name="placeHolder"> The place holder to search for.</param>
		/// <param name="defaultPlaces"> The default value if %placeholder:places not found.</param>
		/// <returns>The integer value after %placeholder:</returns>
		private int GetPlaces(string format, string placeHolder, int defaultPlaces)
		{
			int places = defaultPlaces;
			int endPos= 0;

			// extract %nummer
			if(format.Contains(placeHolder))
			{
				// if there is a place holder -> search for format string
				// example: sequence:2, tiefe:15
				if(format.Length > (format.IndexOf(placeHolder) + placeHolder.Length + 1))
				{
					endPos = format.IndexOf(placeHolder);
					endPos = endPos + placeHolder.Length; 

					if (format.Substring(endPos, 1) == ":")
						places = ExtractIntFromFormat(format, endPos + 1, defaultPlaces);
				}
			}

			// #### max. 99 places ####
			if (places > 99)
				places = 99;

			return places;
		}

		private int GetStartNumer(string format, string placeHolder, int defaultNumber)
		{
			int number = defaultNumber;
			int endPos = 0;

			// extract %somename
			if(format.Contains(placeHolder))
			{
				// if there is a place holder -> search for format string
				// example: somename:4:2343
				if(format.Length > (format.IndexOf(placeHolder) + placeHolder.Length + 1))
				{
					endPos = format.IndexOf(placeHolder);
					endPos = endPos + placeHolder.Length;

					if (format.Substring(endPos, 1) == ":")
					{
						// Skips the first colon (the places) and reads the start value after the
						// second: "%sequence:4:2343" gives 2343.
						endPos = format.IndexOf(':', endPos + 1);
						if (endPos != -1)
							number = ExtractIntFromFormat(format, endPos + 1, defaultNumber);
					}
				}
			}
			return number;
		}

		private int ExtractIntFromFormat(string format, int startpos, int defaultValue)
		{
			int intValue = defaultValue;

			int charCount = 0;
			int temp;

			// Grows the substring one character at a time while it still parses, so parsing stops
			// at the first character that breaks it: "12x" at the start position gives 12.
			while (startpos + charCount + 1 <= format.Length && ParseExtensions.TryParseInt32(format.Substring(startpos, charCount + 1), out temp))
				charCount++;
			
			// No parsable leading character leaves the default.
			if (charCount > 0)
				intValue = ParseExtensions.ParseInt32(format.Substring(startpos, charCount));

			return intValue;
		}
		#endregion helper

		/// <summary>
		/// Returns a new filename of the specified string given the placeholders
		/// %sequence, %number, %date, %time and %name.
		/// Strings like %sequence:places:start, %sequence:places, %number:places also possible.
		/// </summary>
		/// <param name="sequenceNr">A sequencenumber of the selected file.</param>
		/// <param name="format">A format string.</param>
		/// <returns>A new filename.</returns>
		public string GetNewFileName(int sequenceNr, string format)
		{
			string result = "";

			result = format;

			// Alternatives are tried left to right and the optional groups are greedy, so
			// "%sequence:3:10" matches whole rather than as bare "%sequence".
			Regex test = new Regex("%sequence((:\\d+)?:\\d+)?|%number(:\\d+)?|%name|%date|%time");

			foreach(Match item in test.Matches(format))
			{
				if(item.Value.Contains(SequencePlaceHolder))
				{
					int places = GetPlaces(item.Value, SequencePlaceHolder, 1);
					int number = GetStartNumer(item.Value, SequencePlaceHolder, 0);

					// Replace hits every copy of the match, so a repeated placeholder is handled
					// by its first match. Example: sequenceNr 4 with "%sequence:3:10" yields 14
					// formatted with 3 places.
					result = result.Replace(item.Value, (sequenceNr + number).Format(places));
				}
				else if(item.Value.Contains(NumberPlaceHolder))
				{
					// A Number of -1 leaves "%number" in the result unchanged.
					if(this.Number != -1)
					{
						int places = GetPlaces(item.Value, NumberPlaceHolder, 1);
						
						result = result.Replace(item.Value, this.Number.Format(places));
					}
				}
				else if(item.Value.Contains(NamePlaceHolder))
					result = result.Replace(NamePlaceHolder, this.Name); // Datensatz
				else if(item.Value.Contains(DatePlaceHolder))
					result = result.Replace(DatePlaceHolder, String.Format("{0}-{1}-{2}", 
						this.Timestamp.Year, this.Timestamp.Month.Format(2), this.Timestamp.Day.Format(2)));	// Date
				else if(item.Value.Contains(TimePlaceHolder))
					result = result.Replace(TimePlaceHolder, this.Timestamp.Hour.Format(2) + this.Timestamp.Minute.Format(2) + this.Timestamp.Second.Format(2)); // time
			}
			return result;
		}

		public override string ToString()
		{
			return String.Format("{0}-{1:d5}  {2}", Name, Number, Timestamp.Format());
		}
	}
}
