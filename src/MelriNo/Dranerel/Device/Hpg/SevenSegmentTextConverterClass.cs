/*
 * Maps seven-segment abbreviations shown by the device to readable texts using a fixed table. Each
 * row pairs an exact abbreviation with a delegate that reads its text from Texts, so the text is
 * fetched when a conversion runs, not when the table is built. ConvertText scans the rows in order
 * and returns the text of the first matching row. When nothing matches, it returns the input
 * unchanged. MenuEntryClass.ToString uses it to turn an entry's encoded text into a display
 * string.
 */
using System.Linq;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class SevenSegmentTextConverterClass
	{
		/// <summary>
		/// Lets each row defer reading its text until the conversion runs.
		/// </summary>
		private delegate string DynamicString();
		/// <summary>
		/// A table row: the abbreviation to match and the delegate that yields its readable text.
		/// </summary>
		private struct SevenSegmentConverterStruct
		{
			public readonly string SevenSegmentText;
			public readonly DynamicString DynamicText;

			/// <summary>
			/// Both fields are readonly, so a row is fixed once the table is built.
			/// </summary>
			public SevenSegmentConverterStruct(string sevenSegmentText, DynamicString dynamicText)
			{
				SevenSegmentText = sevenSegmentText;
				DynamicText = dynamicText;
			}

		}
		/// <summary>
		/// This table is used for conversion from seven segment text to normal text.
		/// </summary>
		static readonly SevenSegmentConverterStruct[] convertTable = new SevenSegmentConverterStruct[]
		{
			new SevenSegmentConverterStruct("---", () => Texts.SevenSegmentHyphens),
			new SevenSegmentConverterStruct("a", () => Texts.Acl),
			new SevenSegmentConverterStruct("CALi", () => Texts.SevenSegmentCali),
			new SevenSegmentConverterStruct("i", () => Texts.Current),
			new SevenSegmentConverterStruct("dr1", () => Texts.SevenSegmentDr1),
			new SevenSegmentConverterStruct("dr2", () => Texts.SevenSegmentDr2),
			new SevenSegmentConverterStruct("dS1", () => Texts.SevenSegmentDs1),
			new SevenSegmentConverterStruct("dS2", () => Texts.SevenSegmentDs2),
			new SevenSegmentConverterStruct("EdS", () => Texts.SevenSegmentEds),
			new SevenSegmentConverterStruct("EF", () => Texts.SevenSegmentEf),
			new SevenSegmentConverterStruct("ENS", () => Texts.SevenSegmentEns),
			new SevenSegmentConverterStruct("Er10", () => Texts.SevenSegmentEr10),
			new SevenSegmentConverterStruct("Er12", () => Texts.SevenSegmentEr12),
			new SevenSegmentConverterStruct("Er21", () => Texts.SevenSegmentEr21),
			new SevenSegmentConverterStruct("Err", () => Texts.SevenSegmentErr),
			new SevenSegmentConverterStruct("ETS", () => Texts.SevenSegmentEts),
			new SevenSegmentConverterStruct("FH1", () => Texts.SevenSegmentFh1),
			new SevenSegmentConverterStruct("FH2", () => Texts.SevenSegmentFh2),
			new SevenSegmentConverterStruct("FL1", () => Texts.SevenSegmentFl1),
			new SevenSegmentConverterStruct("FL2", () => Texts.SevenSegmentFl2),
			new SevenSegmentConverterStruct("Fnc", () => Texts.SevenSegmentFnc),
			new SevenSegmentConverterStruct("Fno", () => Texts.SevenSegmentFno),
			new SevenSegmentConverterStruct("FrEE", () => Texts.SevenSegmentFree),
			new SevenSegmentConverterStruct("Hi", () => Texts.SevenSegmentHi),
			new SevenSegmentConverterStruct("Hi.L", () => Texts.SevenSegmentHiL),
			new SevenSegmentConverterStruct("Hi.P", () => Texts.SevenSegmentHiP),
			new SevenSegmentConverterStruct("Hi.T", () => Texts.SevenSegmentHiT),
			new SevenSegmentConverterStruct("Hnc", () => Texts.SevenSegmentHnc),
			new SevenSegmentConverterStruct("Hno", () => Texts.SevenSegmentHno),
			new SevenSegmentConverterStruct("Niv", () => Texts.Level),
			new SevenSegmentConverterStruct("Lo", () => Texts.SevenSegmentLo),
			new SevenSegmentConverterStruct("Loc", () => Texts.SevenSegmentLoc),
			new SevenSegmentConverterStruct("Lo.L", () => Texts.SevenSegmentLoL),
			new SevenSegmentConverterStruct("Lo.P", () => Texts.SevenSegmentLoP),
			new SevenSegmentConverterStruct("Lo.T", () => Texts.SevenSegmentLoT),
			new SevenSegmentConverterStruct("Med", () => Texts.Medium),
			new SevenSegmentConverterStruct("nEw", () => Texts.SevenSegmentNew),
			new SevenSegmentConverterStruct("no", () => Texts.SevenSegmentNo),
			new SevenSegmentConverterStruct("Ofs", () => Texts.Offset),
			new SevenSegmentConverterStruct("o", () => Texts.Oil),
			new SevenSegmentConverterStruct("ou1", () => Texts.SevenSegmentOu1),
			new SevenSegmentConverterStruct("ou2", () => Texts.SevenSegmentOu2),
			new SevenSegmentConverterStruct("Pres", () => Texts.SevenSegmentPres),
			new SevenSegmentConverterStruct("PrG", () => Texts.SevenSegmentPrg),
			new SevenSegmentConverterStruct("rES", () => Texts.SevenSegmentRes),
			new SevenSegmentConverterStruct("rP1", () => Texts.SevenSegmentRp1),
			new SevenSegmentConverterStruct("rP2", () => Texts.SevenSegmentRp2),
			new SevenSegmentConverterStruct("Rs.HL", () => Texts.SevenSegmentRsHl),
			new SevenSegmentConverterStruct("SELd", () => Texts.SevenSegmentSeld),
			new SevenSegmentConverterStruct("SP1", () => Texts.Sp1),
			new SevenSegmentConverterStruct("SP2", () => Texts.Sp2),
			new SevenSegmentConverterStruct("Src1", () => Texts.SevenSegmentSrc1),
			new SevenSegmentConverterStruct("Src2", () => Texts.SevenSegmentSrc2),
			new SevenSegmentConverterStruct("Temp", () => Texts.SevenSegmentTemp),
			new SevenSegmentConverterStruct("uni", () => Texts.SevenSegmentUni),
			new SevenSegmentConverterStruct("uni.L", () => Texts.SevenSegmentUniL),
			new SevenSegmentConverterStruct("uni.P", () => Texts.SevenSegmentUniP),
			new SevenSegmentConverterStruct("uni.T", () => Texts.SevenSegmentUniT),
			new SevenSegmentConverterStruct("YES", () => Texts.SevenSegmentYes),
			new SevenSegmentConverterStruct("VEr", () => Texts.SevenSegmentVers),
			new SevenSegmentConverterStruct("VErS", () => Texts.SevenSegmentVers),
			new SevenSegmentConverterStruct("u", () => Texts.Voltage),
		};

		/// <summary>
		/// Matching is on the whole string and is case-sensitive: "YES" matches its row, while
		/// "yes" or "YES " fall through unchanged. No prefix matching happens, so "Lo.T" matches
		/// only its own row and never the "Lo" row.
		/// </summary>
		public static string ConvertText(string sevenSegmentText)
		{
			// Starts as the input, so an unknown abbreviation comes back as it was. A null input
			// equals no row and returns null.
			string convertedText = sevenSegmentText;
			// Rows are tried in table order. Since only whole strings match, the order matters
			// only when two rows share the same abbreviation.
			for (int i = 0; i < convertTable.Length; i++)
			{
				if (sevenSegmentText == convertTable[i].SevenSegmentText)
				{
					// The delegate runs on each call, so the current value in Texts is returned
					// every time.
					convertedText = convertTable[i].DynamicText();
					// Stops at the first match. "VEr" and "VErS" are separate rows that give the
					// same text.
					break;
				}
			}
			// Returns either the readable text of the matched row or the unchanged input.
			return convertedText;
		}
	}
}
