namespace MelriNo
{
    using System;

    /// <summary>
    /// class for parsing of strings
    /// </summary>
    public class StringParserClass
    {
        #region members

        /// <summary>
        /// string to process
        /// </summary>
        private string text;

        /// <summary>
        /// cursor for the top of the string
        /// </summary>
        private int cursor;

        #endregion

        #region methods

        /// <summary>
        /// Initializes a new instance of the StringParserClass class.
        /// </summary>
        /// <param name="text">text to parse</param>
        public StringParserClass(string text)
        {
            // text must not be null: every read method uses text.Length. The cursor starts at 0.
            this.text = text;
        }

        /// <summary>
        /// skips whitespace characters from the top of the string
        /// </summary>
        public void SkipWhiteSpace()
        {
            while (cursor < text.Length)
            {
                if (!char.IsWhiteSpace(text[cursor]))
                {
                    break;
                }

                cursor++;
            }
        }

        /// <summary>
        /// gets the next substring of the string, delimited by whitespace characters
        /// </summary>
        /// <returns>string</returns>
        public string GetNextSubstring()
        {
            // remove leading whitespace
            this.SkipWhiteSpace();

            // start of word
            int top = cursor;

            // letter counter
            int count = 0;

            // loop
            while (cursor < text.Length)
            {
                // At end of text the loop never runs and an empty string is returned, never null.
                if (!char.IsWhiteSpace(text[cursor]))
                {
                    // accept character
                    cursor++;
                    count++;
                }
                else
                {
                    // accept whitespace and terminate
                    cursor++;
                    // Only the one delimiting whitespace character is consumed. Any further run is
                    // skipped by the next call's SkipWhiteSpace, so "ab  cd" yields "ab" and then
                    // "cd".
                    break;
                }
            }

            // return extracted string
            return text.Substring(top, count);
        }

        /// <summary>
        /// gets the next substring of the string, delimited by delimiter characters
        /// </summary>
        /// <param name="delimiters">delimiting characters</param>
        /// <returns>substring</returns>
        public string GetNextSubstring(char[] delimiters)
        {
            char matched;
            return this.GetNextSubstring(delimiters, out matched);
        }

        /// <summary>
        /// gets the next substring of the string, delimited by delimiter characters
        /// </summary>
        /// <param name="delimiters">delimiting characters</param>
        /// <param name="matched">character which is matched</param>
        /// <returns>substring</returns>
        public string GetNextSubstring(char[] delimiters, out char matched)
        {
            // shim for call by reference value
            matched = '\0';

            // start of word
            int top = cursor;

            // letter counter
            int count = 0;

            // loop
            while (cursor < text.Length)
            {
                // check match
                int index = Array.IndexOf(delimiters, text[cursor]);
                // Unlike the parameterless overload, leading whitespace is not skipped, and a
                // delimiter at the cursor gives an empty string. For "a,b;c" with ',' and ';' the
                // calls return "a" (matched ','), "b" (';') and "c" ('\0').
                if (index >= 0)
                {
                    // accept delimiter and terminate
                    matched = delimiters[index];
                    cursor++;
                    break;
                }

                // accept letter
                cursor++;
                count++;
                continue;
            }

            // return extracted string
            return text.Substring(top, count);
        }

        /// <summary>
        /// gets the next substring of the string, delimited by one delimiter character
        /// </summary>
        /// <param name="delimiter">delimiting character</param>
        /// <returns>substring</returns>
        public string GetNextSubstring(char delimiter)
        {
            // start of word
            int top = cursor;

            // letter counter
            int count = 0;

            // loop
            while (cursor < text.Length)
            {
                // check match
                if (text[cursor] == delimiter)
                {
                    // accept delimiter and terminate
                    cursor++;
                    // Leading whitespace is kept here too. The delimiter is consumed but not
                    // returned, and text without one yields the rest of the text.
                    break;
                }

                // accept letter
                cursor++;
                count++;
                continue;
            }

            // return extracted string
            return text.Substring(top, count);
        }

        /// <summary>
        /// gets the next hexadecimal part of a string
        /// </summary>
        /// <param name="count">number of characters</param>
        /// <returns>hexadecimal digits as unsigned int</returns>
        public uint GetNextHexPart(int count)
        {
            // count must not be negative. Exactly count characters are read, and no whitespace is
            // skipped.
            if (cursor + count <= text.Length)
            {
                string substring = text.Substring(cursor, count);
                // The cursor moves before parsing, so the characters are consumed even if parsing
                // fails.
                cursor += count;
                return substring.ParseUInt32(true);
            }

            // Running short moves the cursor to the end, so later reads see end of data instead of
            // the leftover characters.
            cursor = text.Length;
            throw new FormatException("EndOfData reached");
        }

        /// <summary>
        /// tries to get the next hexadecimal part of a string
        /// </summary>
        /// <param name="count">number of characters</param>
        /// <param name="result">hexadecimal digits as unsigned int</param>
        /// <returns>true on success</returns>
        public bool TryNextHexPart(int count, out uint result)
        {
            result = 0;
            if (cursor + count <= text.Length)
            {
                string substring = text.Substring(cursor, count);
                // As in GetNextHexPart, the cursor advances before parsing, so a false result can
                // still consume count characters.
                cursor += count;
                return substring.TryParseUInt32(out result, true);
            }

            // Same end-of-data handling as GetNextHexPart, with result left at 0.
            cursor = text.Length;
            return false;
        }

        /// <summary>
        /// gets the next character of the string
        /// </summary>
        /// <returns>character, zero on failure</returns>
        public char GetNextChar()
        {
            // '\0' marks end of text, and a '\0' inside the text looks the same to callers.
            if (cursor >= text.Length)
            {
                return '\0';
            }

            char result = text[cursor];
            cursor++;
            return result;
        }

        /// <summary>
        /// gets the next character of the string, skipping whitespace
        /// </summary>
        /// <returns>character, zero on failure</returns>
        public char GetNextTrueChar()
        {
            // remove leading whitespace
            this.SkipWhiteSpace();

            // get next char
            return this.GetNextChar();
        }

        /// <summary>
        /// gets the remaining text of the string
        /// </summary>
        /// <returns>string</returns>
        public string GetRemainingText()
        {
            // The cursor does not move. At end of text this returns an empty string.
            return text.Substring(cursor);
        }

        /// <summary>
        /// gets the next line of the text
        /// </summary>
        /// <returns>string</returns>
        public string GetNextLine()
        {
            // null means no text is left, while an empty string is an empty line.
            string result = null;
            if (cursor < text.Length)
            {
                // Only "\r\n" ends a line. A lone '\n' or '\r' stays inside the returned line.
                int pos = text.IndexOf("\r\n", cursor);
                if (pos < 0)
                {
                    result = text.Substring(cursor);
                    cursor = text.Length;
                }
                else
                {
                    result = text.Substring(cursor, pos - cursor);
                    // Skips both characters of "\r\n". For "a\r\nb" this gives "a" with the cursor
                    // at 3, then "b", then null. A trailing "\r\n" adds no final empty line.
                    cursor = pos + 2;
                }
            }

            return result;
        }

        /// <summary>
        /// gets the next line of the text, skipping empty lines
        /// </summary>
        /// <returns>string</returns>
        public string GetNextLineContent()
        {
            string result;

            do
            {
                // get next line
                result = this.GetNextLine();

                // break on no more data
                if (result == null)
                {
                    break;
                }

                // remove whitespace arround
                result = result.Trim();
            }
            while (result == string.Empty);

            // Returns a trimmed line, or null once the text is used up. Lines holding only
            // whitespace are skipped.
            return result;
        }

        #endregion
    }
}
