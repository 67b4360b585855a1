namespace MelriNo
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Net;

    /// <summary>
    /// extensionmethods for parsing functionalities
    /// culture-dependent string-values are parsed with invariant number-format
    /// </summary>
    public static class ParseExtensions
    {
        #region helper functions

        /// <summary>
        /// fixes the format for decimal separators according to current culture-settings
        /// </summary>
        /// <param name="s">string to be modified</param>
        private static string FixDecimalSeparator(string s)
        {
            // Null is passed through unchanged, so the later Parse or TryParse call decides how
            // null is handled.
            if (s == null)
            {
                return s;
            }

            // get decimal separator
            string ownSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

            // Both '.' and ',' become the current culture's decimal separator, so neither can
            // serve as a thousands separator. With a "." culture, "3,25" becomes "3.25" and
            // "1,000" is read as 1.
            if (ownSeparator != ".")
            {
                // replace all "." with ownSeparator
                s = s.Replace(".", ownSeparator);
            }

            if (ownSeparator != ",")
            {
                // replace all "," with ownSeparator
                s = s.Replace(",", ownSeparator);
            }

            return s;
        }

        /// <summary>
        /// removes a leading "hex prefix" and returns the number style accordingly
        /// </summary>
        /// <param name="s">string</param>
        /// <returns>numberstyle</returns>
        private static NumberStyles FixHexPrefix(ref string s)
        {
            NumberStyles result = NumberStyles.Integer;
            // A null s stays null and keeps the Integer style.
            if (s != null)
            {
                // Trimmed first, so " 0x1F" also counts as prefixed, and the trimmed string goes
                // back through ref either way. "0x" alone is too short and stays, then fails as
                // Integer.
                s = s.Trim();

                // check minimum length
                if (s.Length > 2)
                {
                    // check for numeral prefix
                    if (s[0] == '0')
                    {
                        // check for hex prefix
                        if (s[1] == 'x' || s[1] == 'X')
                        {
                            s = s.Substring(2);
                            // "0x1F" becomes "1F" with HexNumber, giving 31. HexNumber allows no
                            // sign, and "-0x1F" is not seen as prefixed (s[0] is '-'), so it fails
                            // as Integer.
                            result = NumberStyles.HexNumber;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// fixes the format for decimal separators in date/time strings according to current culture-settings
        /// </summary>
        /// <param name="s">string to be modified</param>
        private static string FixDecimalSeparatorInDateTime(string s)
        {
            if (s == null)
            {
                return s;
            }

            // The trimmed string is returned even when no separator is replaced.
            s = s.Trim();

            // go from end to front
            for (int index = s.Length - 1; index > 0; index--)
            {
                // go until first non-digit
                if (!char.IsDigit(s, index))
                {
                    // get decimal separator
                    string separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                    int length = separator.Length;

                    // only of decimal separator encountered
                    if (s.Substring(index, length) == separator)
                    {
                        // remove decimal separator
                        s = s.Remove(index, length);

                        // insert dot
                        s = s.Insert(index, ".");
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            return s;
        }

        #endregion

        #region parse bool functions

        /// <summary>
        /// parses a bool from a string with current culture format
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <returns>result value</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static bool ParseBoolean(this string s)
        {
            bool result;
            // A value that is neither a built-in word nor a match gives FormatException. Null
            // throws from Trim before that.
            if (!s.TryParseBoolean(out result))
            {
                throw new FormatException("Invalid boolean value");
            }

            return result;
        }

        /// <summary>
        /// parses a bool from a string with given format
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <param name="format">boolean format string</param>
        /// <returns>result value</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        /// <remarks>
        /// boolean format string consists of two substrings separated by ','
        /// the first substring defines the representation for true, the second substring the representation for false
        /// Example: "yes,no"
        /// </remarks>
        public static bool ParseBoolean(this string s, string format)
        {
            format = format.Trim();
            int index;

            // seek comma, minimum one character and one comma
            index = format.IndexOf(",");
            // The format is validated before the value is parsed, so a bad format throws even when
            // s holds a built-in word such as "true".
            if (index < 1 || index > (format.Length - 2))
            {
                throw new FormatException("invalid boolean format string");
            }

            bool result;
            if (!s.TryParseBoolean(out result, format))
            {
                throw new FormatException("Invalid boolean value");
            }

            return result;
        }

        /// <summary>
        /// parses a bool from a string with current culture format
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <param name="value">result value</param>
        /// <returns>true for success</returns>
        public static bool TryParseBoolean(this string s, out bool value)
        {
            bool success = true;

            // A null s throws NullReferenceException from Trim rather than returning false.
            // ToLowerInvariant makes the words case-insensitive: " TRUE " and "Yes" are accepted.
            s = s.Trim().ToLowerInvariant();

            // zero is false
            if (s == "0")
            {
                value = false;
            }

            // one is true
            else if (s == "1")
            {
                value = true;
            }

            // try "true/false"
            else if (s == "false")
            {
                value = false;
            }
            else if (s == "true")
            {
                value = true;
            }

            // try "f/t"
            else if (s == "f")
            {
                value = false;
            }
            else if (s == "t")
            {
                value = true;
            }

            // try "no/yes"
            else if (s == "no")
            {
                value = false;
            }
            else if (s == "yes")
            {
                value = true;
            }

            // unknown
            else
            {
                // Unknown text returns false with value false, so callers must check the return
                // value before using value.
                value = false;
                success = false;
            }

            return success;
        }

        /// <summary>
        /// parses a bool from a string with given format
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <param name="value">result value</param>
        /// <param name="format">boolean format string</param>
        /// <returns>true for success</returns>
        /// <remarks>
        /// boolean format string consists of two substrings separated by ','
        /// the first substring defines the representation for true, the second substring the representation for false
        /// Example: "yes,no"
        /// </remarks>
        public static bool TryParseBoolean(this string s, out bool value, string format)
        {
            // The built-in words are tried before the format. With format "no,yes", "no" still
            // gives false and "yes" gives true, because the built-in match wins.
            bool success = s.TryParseBoolean(out value);

            if (!success)
            {
                // An invalid format is ignored here, so only the built-in result counts and
                // nothing is thrown.
                s = s.Trim().ToLowerInvariant();
                format = format.Trim().ToLowerInvariant();
                int index;

                // seek comma, minimum one character and one comma
                index = format.IndexOf(",");
                // The first comma must have at least one character on each side. For "yes,no" the
                // index is 3 and the length 6, so 3 <= 4 passes; ",no" and "yes," fail.
                if (index >= 1 && index <= (format.Length - 2))
                {
                    // check for true format
                    if (s == format.Substring(0, index).Trim().ToLower())
                    {
                        value = true;
                        success = true;
                    }
                    else if (s == format.Substring(index + 1).Trim().ToLower())
                    {
                        // check for false format
                        value = false;
                        success = true;
                    }
                }
            }

            return success;
        }

        #endregion

        #region parse integer functions

        /// <summary>
        /// converts a string to a sbyte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static sbyte ParseSByte(this string s)
        {
            return s.ParseSByte(false);
        }

        /// <summary>
        /// converts a string to a sbyte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static sbyte ParseSByte(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // asHex forces hex even without a prefix: "10" gives 16 instead of 10. HexNumber reads
            // the digits as the bit pattern, so "FF" gives -1 for sbyte and "80" gives -128.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return sbyte.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to a sbyte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseSByte(this string s, out sbyte value)
        {
            return s.TryParseSByte(out value, false);
        }

        /// <summary>
        /// converts a string to a sbyte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseSByte(this string s, out sbyte value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // A null s stays null, and sbyte.TryParse then returns false with value 0. Parse
            // variants throw ArgumentNullException instead.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return sbyte.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a byte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static byte ParseByte(this string s)
        {
            return s.ParseByte(false);
        }

        /// <summary>
        /// converts a string to a byte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static byte ParseByte(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // With asHex, "FF" gives 255 and "100" overflows. A "0x" prefix is stripped whether or
            // not asHex is set.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return byte.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to a byte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseByte(this string s, out byte value)
        {
            return s.TryParseByte(out value, false);
        }

        /// <summary>
        /// converts a string to a byte
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseByte(this string s, out byte value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return byte.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a short
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static short ParseInt16(this string s)
        {
            return s.ParseInt16(false);
        }

        /// <summary>
        /// converts a string to a short
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static short ParseInt16(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // With HexNumber, "8000" gives -32768 and "FFFF" gives -1, since hex digits are taken
            // as the 16-bit pattern.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return short.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an short
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt16(this string s, out short value)
        {
            return s.TryParseInt16(out value, false);
        }

        /// <summary>
        /// converts a string to a short
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt16(this string s, out short value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return short.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a ushort
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static ushort ParseUInt16(this string s)
        {
            return s.ParseUInt16(false);
        }

        /// <summary>
        /// converts a string to a ushort
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static ushort ParseUInt16(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return ushort.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an ushort
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt16(this string s, out ushort value)
        {
            return s.TryParseUInt16(out value, false);
        }

        /// <summary>
        /// converts a string to a ushort
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt16(this string s, out ushort value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return ushort.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to an int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static int ParseInt32(this string s)
        {
            return s.ParseInt32(false);
        }

        /// <summary>
        /// converts a string to a int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static int ParseInt32(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // With HexNumber, "FFFFFFFF" gives -1 for int. Without asHex, "FFFFFFFF" fails, while
            // "0xFFFFFFFF" still parses as hex through the prefix.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return int.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt32(this string s, out int value)
        {
            return s.TryParseInt32(out value, false);
        }

        /// <summary>
        /// converts a string to a int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt32(this string s, out int value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // Same rules as the Parse variant. Failure, including null or overflow, returns false
            // with value 0.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return int.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a uint
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static uint ParseUInt32(this string s)
        {
            return s.ParseUInt32(false);
        }

        /// <summary>
        /// converts a string to a uint
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static uint ParseUInt32(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // With HexNumber, "FFFFFFFF" gives 4294967295 for uint. A leading '-' is rejected in
            // hex mode.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return uint.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt32(this string s, out uint value)
        {
            return s.TryParseUInt32(out value, false);
        }

        /// <summary>
        /// converts a string to an int
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt32(this string s, out uint value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return uint.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a long
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static long ParseInt64(this string s)
        {
            return s.ParseInt64(false);
        }

        /// <summary>
        /// converts a string to a long
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static long ParseInt64(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            // With HexNumber, "FFFFFFFFFFFFFFFF" gives -1 for long, as with the shorter signed
            // types.
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return long.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an long
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt64(this string s, out long value)
        {
            return s.TryParseInt64(out value, false);
        }

        /// <summary>
        /// converts a string to an long
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseInt64(this string s, out long value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return long.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// converts a string to a ulong
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static ulong ParseUInt64(this string s)
        {
            return s.ParseUInt64(false);
        }

        /// <summary>
        /// converts a string to a ulong
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static ulong ParseUInt64(this string s, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return ulong.Parse(s, numberStyle);
        }

        /// <summary>
        /// converts a string to an ulong
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt64(this string s, out ulong value)
        {
            return s.TryParseUInt64(out value, false);
        }

        /// <summary>
        /// converts a string to an ulong
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <param name="asHex">optional flag for no number style</param>
        /// <returns>true on success</returns>
        public static ResultClass TryParseUInt64(this string s, out ulong value, bool asHex)
        {
            // modify string and get number style
            NumberStyles numberStyle = FixHexPrefix(ref s);
            if (asHex)
            {
                numberStyle = NumberStyles.HexNumber;
            }

            // do conversion
            return ulong.TryParse(s, numberStyle, CultureInfo.CurrentCulture, out value);
        }

        #endregion

        #region parse floating point functions

        /// <summary>
        /// converts a string to a float
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        /// <remarks>
        /// supports text "INF" for inifnity and "-INF" for -inifnity as well as normal conversion
        /// </remarks>
        public static float ParseSingle(this string s)
        {
            // fix decimal separator
            s = FixDecimalSeparator(s);

            // The INF texts are matched exactly after separator normalisation: case-sensitive and
            // untrimmed. So "inf" or " INF" are handed to Single.Parse.
            float result;

            // test text representations
            if (s == "-INF")
            {
                result = Single.NegativeInfinity;
            }
            else if (s == "INF")
            {
                result = Single.PositiveInfinity;
            }
            else
            {
                // do conversion
                result = Single.Parse(s);

                // test for -0
                if (result == 0 && s[0] == '-')
                {
                    // The sign of a zero result is taken from the leading '-', so "-0" and "-0.0"
                    // always yield negative zero. Single.Parse has already thrown for empty input,
                    // so s[0] is read only for a non-empty string.
                    result = -0.0f;
                }
            }

            return result;
        }

        /// <summary>
        /// converts a string to a float
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        /// <remarks>
        /// supports text "INF" for inifnity and "-INF" for -inifnity as well as normal conversion
        /// </remarks>
        public static bool TryParseSingle(this string s, out float value)
        {
            // The out value must be assigned on every path. TryParse overwrites it, and stays 0 on
            // failure.
            value = 0;
            bool success = true;

            // fix decimal separator
            s = FixDecimalSeparator(s);

            // test text representations
            if (s == "-INF")
            {
                value = Single.NegativeInfinity;
            }
            else if (s == "INF")
            {
                value = Single.PositiveInfinity;
            }
            else
            {
                // do conversion
                success = Single.TryParse(s, out value);

                // if sucess, test for -0
                if (success && value == 0 && s[0] == '-')
                {
                    value = -0.0f;
                }
            }

            return success;
        }

        /// <summary>
        /// converts a string to a double
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        /// <remarks>
        /// supports text "INF" for inifnity and "-INF" for -inifnity as well as normal conversion
        /// </remarks>
        public static double ParseDouble(this string s)
        {
            // fix decimal separator
            s = FixDecimalSeparator(s);

            double result;

            // test text representations
            if (s == "-INF")
            {
                result = Double.NegativeInfinity;
            }
            else if (s == "INF")
            {
                result = Double.PositiveInfinity;
            }
            else
            {
                // do conversion
                result = Double.Parse(s);

                // test for -0
                if (result == 0 && s[0] == '-')
                {
                    // Same sign rule as ParseSingle: a zero parsed from text starting with '-'
                    // becomes negative zero.
                    result = -0.0d;
                }
            }

            return result;
        }

        /// <summary>
        /// converts a string to a double
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        /// <remarks>
        /// supports text "INF" for inifnity and "-INF" for -inifnity as well as normal conversion
        /// </remarks>
        public static bool TryParseDouble(this string s, out double value)
        {
            value = 0;
            bool success = true;

            // fix decimal separator
            s = FixDecimalSeparator(s);

            // test text representations
            if (s == "-INF")
            {
                value = Double.NegativeInfinity;
            }
            else if (s == "INF")
            {
                value = Double.PositiveInfinity;
            }
            else
            {
                // do conversion
                success = Double.TryParse(s, out value);

                // if success, test for -0
                if (success && value == 0 && s[0] == '-')
                {
                    value = -0.0d;
                }
            }

            return success;
        }

        /// <summary>
        /// converts a string to a decimal
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <returns>result value, 0 on error</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static decimal ParseDecimal(this string s)
        {
            // normalize decimal separator
            s = FixDecimalSeparator(s);

            // do conversion
            return Decimal.Parse(s);
        }

        /// <summary>
        /// converts a string to a decimal
        /// </summary>
        /// <param name="s">data string to convert, may be null</param>
        /// <param name="value">conversion result</param>
        /// <returns>true on success</returns>
        public static bool TryParseDecimal(this string s, out decimal value)
        {
            // No INF handling here. Only the separator normalisation applies, so "1,5" and "1.5"
            // give the same decimal.
            value = 0;

            // normalize decimal separator
            s = FixDecimalSeparator(s);

            // do conversion
            return Decimal.TryParse(s, out value);
        }

        #endregion

        #region parse timespan

        /// <summary>
        /// parses a time span string
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <returns>time span in seconds</returns>
        public static double ParseTimeSpan(this string s)
        {
            // Checked here so that null gives ArgumentNullException. TryParseTimeSpan on its own
            // returns false for null.
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            double result;
            if (!s.TryParseTimeSpan(out result))
            {
                throw new FormatException(s + "is an invalid time span format.");
            }

            return result;
        }

        /// <summary>
        /// tries to parse a time span string
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <param name="value">time span in seconds</param>
        /// <returns>true on success</returns>
        /// <remarks>
        /// Time span strings are in in the form of "[-][1 d][ 2 h][ 3 m][ 4 s] [5 ms]".
        /// All parts are optional but must be in the given sequence.
        /// </remarks>
        public static bool TryParseTimeSpan(this string s, out double value)
        {
            value = 0;
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            // to lower case
            s = s.ToLower();
            s = s.Trim();

            bool isNegative = false;
            bool isOk = true;

            // seek leading "minus"
            int index = s.IndexOf('-');

            // if there is a "minus", it can only be on first position
            if (index > 0)
            {
                isOk = false;
            }
            else
            {
                // accept leading minus and remove
                if (index == 0)
                {
                    s = s.Remove(0, 1);
                    isNegative = true;
                }

                // parse all number columns
                double d, h, m, seconds, msecs;
                s = s.ParseTimeSpanPart("d", out d, ref isOk);
                s = s.ParseTimeSpanPart("h", out h, ref isOk);
                // Units are tried in this fixed order, each on what the previous step left. "2 h 1
                // d" fails because the search for "d" leaves "2 h 1 " as its number.
                s = s.ParseTimeSpanPart("m", out m, ref isOk);
                s = s.ParseTimeSpanPart("s", out seconds, ref isOk);
                s = s.ParseTimeSpanPart("ms", out msecs, ref isOk);

                // everything ok, and string must be empty now
                if (isOk)
                {
                    // Text left after the last unit, such as a number with no unit or an unknown
                    // unit, makes the whole string invalid.
                    if (s.Trim() != string.Empty)
                    {
                        isOk = false;
                    }
                    else
                    {
                        // Negation is applied to the encoded total. "-1 d 2 h" negates the whole
                        // span, not just the days.
                        value = ValueUtilities.EncodeTimeSpan(d, h, m, seconds, msecs);
                        if (isNegative)
                        {
                            value = -value;
                        }
                    }
                }
            }

            return isOk;
        }

        /// <summary>
        /// parses the leading number of a time span string that is followed by the given unit
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <param name="unit">unit text</param>
        /// <param name="value">parsed number, 0 if the unit is not present</param>
        /// <param name="ok">set to false if the number is invalid</param>
        /// <returns>remaining string</returns>
        private static string ParseTimeSpanPart(this string s, string unit, out double value, ref bool ok)
        {
            string result = s;
            value = 0;

            // seek unit
            int index = s.IndexOf(unit);
            int end = index + unit.Length;
            bool notFound = false;

            // A unit at position 0 has no number in front and counts as absent. It stays in the
            // string, so the final emptiness check rejects input such as "h".
            if (index <= 0)
            {
                notFound = true;
            }
            else
            {
                // unit must not be part of a longer word
                if (char.IsLetter(s, index - 1))
                {
                    notFound = true;
                }

                if (end < s.Length && char.IsLetter(s, end))
                {
                    notFound = true;
                }
            }

            if (!notFound)
            {
                // parse number in front of unit and remove both
                if (double.TryParse(s.Substring(0, index), out value))
                {
                    result = s.Remove(0, end);
                }
                else
                {
                    // ok is only ever set to false here, never back to true. The later units are
                    // still searched on the unchanged string.
                    ok = false;
                }
            }

            return result;
        }

        #endregion

        #region parse DateTime functions

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <returns>converted DateTime</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseDateTime(this string s)
        {
            return s.ParseDateTime(false);
        }

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="asXml">use xml format</param>
        /// <returns>converted DateTime</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseDateTime(this string s, bool asXml)
        {
            DateTime result;
            if (asXml)
            {
                // Local mode returns local time, converting a value given in UTC. Any exception
                // from XmlConvert, including for null, propagates to the caller.
                result = XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Local);
            }
            else
            {
                s = FixDecimalSeparatorInDateTime(s);
                // NoCurrentDateDefault gives time-only input day 0 instead of today's date. That
                // is what lets the check below detect a missing date: "12:30" becomes day 0 at
                // 12:30 and is rejected.
                result = DateTime.Parse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault);
            }

            // everything ok, check for at least a date part
            if (result.Ticks / TimeSpan.TicksPerDay == 0)
            {
                throw new FormatException("date settings missing");
            }

            return result;
        }

        /// <summary>
        /// parses a date/time string with given format
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <param name="format">date/time format</param>
        /// <returns>parsed date/time</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseDateTime(this string s, string format)
        {
            // TimeOfDay evaluates to 0 if missing, so it is no error
            DateTime result = DateTime.ParseExact(s, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite);

            // check for at least a date part
            if (result.Ticks / TimeSpan.TicksPerDay == 0)
            {
                throw new FormatException("date settings missing");
            }

            return result;
        }

        /// <summary>
        /// parses a date/time string with given format
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <param name="format">date/time formats</param>
        /// <returns>parsed date/time</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseDateTime(this string s, string[] format)
        {
            // try only with array this works better then passing to ParseDateTime(s ,format)
            DateTime result = DateTime.ParseExact(s, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite);

            // everything ok, check for at least a date part
            if (result.Ticks / TimeSpan.TicksPerDay == 0)
            {
                throw new FormatException("date settings missing");
            }

            return result;
        }

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <returns>true on success</returns>
        public static bool TryParseDateTime(this string s, out DateTime value)
        {
            return s.TryParseDateTime(out value, false);
        }

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <param name="asXml">use xml format</param>
        /// <returns>true on success</returns>
        public static bool TryParseDateTime(this string s, out DateTime value, bool asXml)
        {
            bool success = true;
            // Ticks 0 is the value left on every failed parse.
            value = new DateTime(0);

            if (asXml)
            {
                try
                {
                    // The XML parse and its own missing-date check both surface as exceptions, and
                    // all of them turn into false here.
                    value = s.ParseDateTime(true);
                }
                catch
                {
                    success = false;
                }
            }
            else
            {
                s = FixDecimalSeparatorInDateTime(s);

                // check individual parts, TimeOfDay makes no sense is missing (it's just 0)
                success = DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault, out value);
            }

            if (!success)
            {
                value = new DateTime(0);
            }
            else if (value.Ticks / TimeSpan.TicksPerDay == 0)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <param name="format">date/time format</param>
        /// <returns>true on success</returns>
        public static bool TryParseDateTime(this string s, out DateTime value, string format)
        {
            // Invariant culture is used here, unlike the culture-dependent overloads. White space
            // is allowed only at the ends.
            bool success = DateTime.TryParseExact(s, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite, out value);

            if (!success)
            {
                value = new DateTime(0);
            }
            else if (value.Ticks / TimeSpan.TicksPerDay == 0)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// converts a string to a DateTime
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <param name="format">date/time formats</param>
        /// <returns>true on success</returns>
        public static bool TryParseDateTime(this string s, out DateTime value, string[] format)
        {
            // TryParseExact succeeds if any one of the formats matches the whole string.
            bool success = DateTime.TryParseExact(s, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite, out value);

            if (!success)
            {
                value = new DateTime(0);
            }
            else if (value.Ticks / TimeSpan.TicksPerDay == 0)
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// converts a string to a date-DateTime (with a zero time-part)
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <returns>converted DateTime</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseDate(this string s)
        {
            s = FixDecimalSeparatorInDateTime(s);

            DateTime result = DateTime.Parse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault);

            // check remaining time
            if ((result.Ticks % TimeSpan.TicksPerDay) != 0)
            {
                throw new FormatException("time settings not allowed");
            }

            // check for at least a date part
            if (result.Ticks / TimeSpan.TicksPerDay == 0)
            {
                throw new FormatException("date settings missing");
            }

            return result;
        }

        /// <summary>
        /// converts a string to a date-DateTime (with a zero time-part)
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <returns>true on success</returns>
        public static bool TryParseDate(this string s, out DateTime value)
        {
            s = FixDecimalSeparatorInDateTime(s);

            // check individual parts, TimeOfDay makes no sense if missing (it's just 0), so no style is needed
            bool success = DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault, out value);

            if (success)
            {
                // check remaining time
                if ((value.Ticks % TimeSpan.TicksPerDay) != 0)
                {
                    success = false;
                }

                // check for at least a date part
                if (value.Ticks / TimeSpan.TicksPerDay == 0)
                {
                    success = false;
                }
            }
            else
            {
                value = new DateTime(0);
            }

            return success;
        }

        /// <summary>
        /// converts a string to a time-DateTime (ignoring date part)
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <returns>converted DateTime</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static DateTime ParseTime(this string s)
        {
            s = FixDecimalSeparatorInDateTime(s);

            DateTime result = DateTime.Parse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault);

            // remove date part
            if ((result.Ticks / TimeSpan.TicksPerDay) != 0)
            {
                throw new FormatException("date settings not allowed");
            }

            return result;
        }

        /// <summary>
        /// converts a string to a time-DateTime (ignoring date part)
        /// </summary>
        /// <param name="s">string to convert, may be null</param>
        /// <param name="value">converted DateTime</param>
        /// <returns>true on success</returns>
        public static bool TryParseTime(this string s, out DateTime value)
        {
            s = FixDecimalSeparatorInDateTime(s);

            // check individual parts, TimeOfDay makes no sense if missing (it's just 0), so no style is needed
            bool success = DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.NoCurrentDateDefault, out value);

            if (success)
            {
                // remove date part
                if ((value.Ticks / TimeSpan.TicksPerDay) != 0)
                {
                    success = false;
                }
            }
            else
            {
                value = new DateTime(0);
            }

            return success;
        }

        /// <summary>
        /// parses a string for color definitions
        /// </summary>
        /// <param name="s">string to evaluate</param>
        /// <returns>result color</returns>
        public static uint ParseColor(this string s)
        {
            // Null gives ArgumentNullException. Any other rejected text gives FormatException.
            if (s == null)
            {
                throw new ArgumentNullException("s");
            }

            uint value;
            if (!s.TryParseColor(out value))
            {
                throw new FormatException(s + " is an invalid color format.");
            }

            return value;
        }

        /// <summary>
        /// tries to parse a string for color definitions
        /// </summary>
        /// <param name="s">string to evaluate</param>
        /// <param name="value">result color</param>
        /// <returns>true on success</returns>
        public static bool TryParseColor(this string s, out uint value)
        {
            value = 0;
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            bool isOk = false;

            // remove leading and trailing white space
            s = s.Trim();

            // explizit hex format?
            if (s.Length == 7 && s[0] == '#')
            {
                // skip #
                s = s.Substring(1);

                // force hex
                isOk = s.TryParseUInt32(out value, true);
            }

            return isOk;
        }

        #endregion

        #region parse ip

        /// <summary>
        /// to convert a string to an IPAddress with tag "IP-V4".
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <returns>result IP-V4 address</returns>
        /// <exception cref="throws FormatException on error">
        /// </exception>
        public static IPAddress ParseIpV4Address(this string s)
        {
            IPAddress address = IPAddress.Parse(s);
            // An IPv6 address has 16 bytes and is rejected here, while IPv4 addresses with 4 bytes
            // pass.
            if (address.GetAddressBytes().Length > 4)
            {
                throw new FormatException("Not IPv4 format");
            }

            return address;
        }

        /// <summary>
        /// to convert a string to an IPAddress with tag "IP-V4"
        /// </summary>
        /// <param name="s">data string to convert</param>
        /// <param name="value">converted result</param>
        /// <returns>true on success</returns>
        public static bool TryParseIpV4Address(this string s, out IPAddress value)
        {
            bool success = IPAddress.TryParse(s, out value);

            // TryParse leaves value null on failure, so the null test guards GetAddressBytes. For
            // an IPv6 address, value keeps the parsed address but false is returned.
            if (value != null && value.GetAddressBytes().Length > 4)
            {
                success = false;
            }

            return success;
        }

        #endregion
    }
}
