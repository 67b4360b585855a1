using System;
using System.Linq;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class SevenSegmentUnitTextConverterClass
	{
		/// <summary>
		/// This table is used for conversion from seven segment text to normal text.
		/// </summary>
		static readonly string[,] convertTable = new string[,]
		{
            /* Unit measurement */
            { "bar", "bar" },
            { "psi", "psi" },
            { "mpa", "MPa" },

            /* Temperature */
            { "c", "°C" },
            { "f", "°F" },

            /* Distance*/
            { "cm", "cm" },
            { "in", "inch" },

			/* Volume */
			{ "l/m", "l/min" },
			{ "ug/m", "USG/min" },
		};

		public static string ConvertText(string sevenSegmentText)
		{
			string convertedText = sevenSegmentText;
			// Length of a two-dimensional array counts every cell, so halving it gives the row
			// count (18 cells, 9 rows).
			for (int i = 0; i < convertTable.Length / 2; i++)
			{
				// The input is lowercased, so "MPA" and "mpa" both match and every key in the
				// table must be lowercase. A null input throws here.
				if (sevenSegmentText.ToLower() == convertTable[i, 0])
				{
					convertedText = convertTable[i, 1];
					break;
				}
			}
			return convertedText;
		}
	}
}
