/*
 * Checks text typed by the user and returns either a successful ResultClass (the implicit
 * conversion from true) or one holding a message formatted from Texts. The numeric checks parse
 * the text first and report a parse failure before any range test. They then pass an inclusive
 * range test to CheckRange, which builds the out-of-range message from the bounds it is given.
 */
using System;
using System.Globalization;
using System.IO;
using Texts = MelriNo.Io.Texts;

namespace MelriNo
{
	/// <summary>
	/// Checks user input; each check returns success or the message to show beside the input.
	/// </summary>
	public static class Validator
	{
		public static ResultClass ValidateFloatInput(string input, double min, double max)
		{
			double value;
			if (!input.TryParseDouble(out value))
				return new ResultClass(string.Format(Texts.ValidatorNoNumber, input));
			// Bounds are inclusive: with min 0 and max 10, both "0" and "10" pass.
			return CheckRange(value >= min && value <= max, min, max);
		}

		public static ResultClass ValidateIntegerInput(string input, decimal min, decimal max)
		{
			long value;
			if (!input.TryParseInt64(out value))
				return new ResultClass(string.Format(Texts.ValidatorNoNumber, input));
			// The long is compared with the decimal bounds, so no bound is rounded.
			return CheckRange(value >= min && value <= max, min, max);
		}

		public static ResultClass ValidateHexInput(string input, int digits)
		{
			// Null is treated as empty text, which then fails the parse. A leading "0x" or "0X" is
			// optional.
			string text = (input ?? string.Empty).Trim();
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				text = text.Substring(2);
			ulong value;
			if (!ulong.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
				return new ResultClass(string.Format(Texts.ValidatorNoHexNumber, input));
			// The digit count is checked after parsing and includes leading zeros. Example:
			// "0x0012" with 2 digits leaves "0012", which is 4 characters and is rejected.
			if (text.Length > digits)
				return new ResultClass(string.Format(Texts.ValidatorTooManyDigits, digits));
			return true;
		}

		public static ResultClass ValidateHexInput(string input, long min, long max)
		{
			// The 16-digit check fails on null or non-hex text, so past it the input is non-null
			// and parses as hex.
			ResultClass result = ValidateHexInput(input, 16);
			if (!result)
				return result;
			long value = (long)(input.Trim().ParseUInt64(true));
			// The bounds are shown in hex: min 0 and max 255 give "0x0" and "0xFF" in the message.
			return CheckRange(value >= min && value <= max, "0x" + min.ToString("X"), "0x" + max.ToString("X"));
		}

		/// <summary>
		/// checks the number of characters, a maximum of 0 means no limit
		/// </summary>
		public static ResultClass ValidateInputLength(string input, int min, int max)
		{
			// Null counts as length 0, so it fails whenever min is above 0.
			int length = (input ?? string.Empty).Length;
			if (length < min)
				return new ResultClass(string.Format(Texts.ValidatorTooShort, min));
			if (max > 0 && length > max)
				return new ResultClass(string.Format(Texts.ValidatorTooLong, max));
			return true;
		}

		public static ResultClass ValidateBusAddress(string input)
		{
			return ValidateBusAddress(input, true);
		}

		/// <summary>
		/// a bus address is one printable character; '*' addresses every device
		/// </summary>
		public static ResultClass ValidateBusAddress(string input, bool allowBroadcast)
		{
			// Accepts a single character from '!' to '~'; space, control characters and anything
			// above '~' are rejected.
			if (input == null || input.Length != 1 || input[0] <= ' ' || input[0] > '~' || (!allowBroadcast && input[0] == '*'))
				return new ResultClass(Texts.ValidatorInvalidBusAddress);
			return true;
		}

		/// <summary>
		/// a name is not empty and holds only letters, digits, '_', '-', '.' and inner spaces
		/// </summary>
		public static ResultClass ValidateName(string input)
		{
			// Leading or trailing spaces make the name invalid, while spaces inside it are
			// allowed. Null and empty names are rejected.
			bool valid = !string.IsNullOrEmpty(input) && input.Trim() == input;
			foreach (char c in input ?? string.Empty)
				valid &= char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' || c == ' ';
			return valid ? (ResultClass)true : new ResultClass(string.Format(Texts.ValidatorInvalidName, input));
		}

		public static ResultClass ValidateFileName(string input)
		{
			if (string.IsNullOrEmpty(input) || input.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return new ResultClass(string.Format(Texts.ValidatorInvalidFileName, input));
			return true;
		}

		public static ResultClass ValidateTimeInput(string input)
		{
			DateTime value;
			// Only whether the text parses is checked; the parsed value is thrown away.
			return input.TryParseTime(out value) ? (ResultClass)true : new ResultClass(string.Format(Texts.ValidatorInvalidTime, input));
		}

		public static ResultClass ValidateDateInput(string input)
		{
			DateTime value;
			return input.TryParseDate(out value) ? (ResultClass)true : new ResultClass(string.Format(Texts.ValidatorInvalidDate, input));
		}

		public static ResultClass ValidateDateTimeInput(string input)
		{
			DateTime value;
			return input.TryParseDateTime(out value) ? (ResultClass)true : new ResultClass(string.Format(Texts.ValidatorInvalidDateTime, input));
		}

		private static ResultClass CheckRange(bool inRange, object min, object max)
		{
			// min and max are objects, so each caller chooses how the bounds appear in the
			// message.
			return inRange ? (ResultClass)true : new ResultClass(string.Format(Texts.ValidatorOutOfRange, min, max));
		}
	}
}
