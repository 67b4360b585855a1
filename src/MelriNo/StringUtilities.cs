namespace MelriNo
{
    using System;

    /// <summary>
    /// MISC functions for string manipulation
    /// </summary>
    public static class StringUtilities
    {
        #region misc functions

        /// <summary>
        /// Creates a " caption [unit]" text. If unit is empty, "caption" is returned.
        /// </summary>
        /// <param name="caption">caption text</param>
        /// <param name="unit">unit text</param>
        /// <returns>resulting text</returns>
        public static string CaptionAndUnit(string caption, string unit)
        {
            if (caption == null)
            {
                throw new ArgumentNullException("caption");
            }

            string result = caption;

            // A null or empty unit leaves the caption unchanged: ("Speed", "km/h") gives "Speed
            // [km/h]", and ("Speed", "") gives "Speed".
            if (!string.IsNullOrEmpty(unit))
            {
                result = result + " [" + unit + "]";
            }

            return result;
        }

        /// <summary>
        /// changes all special characters to their HTML-Equivalent
        /// </summary>
        /// <param name="value">text to encode</param>
        /// <returns>encoded text</returns>
        public static string EncodeHtml(this string value)
        {
            // '&' must be replaced first, or the ampersands of the entities added later would be
            // encoded again, turning "<" into "&amp;lt;". A null value throws
            // NullReferenceException.
            return value.Replace("&", "&amp;")
                        .Replace("<", "&lt;")
                        .Replace(">", "&gt;")
                        .Replace("\"", "&quot;")
                        .Replace("'", "&apos;");
        }

        /// <summary>
        /// changes all special HTML-characters to their normal equivalent
        /// </summary>
        /// <param name="value">text to decode</param>
        /// <returns>decoded text</returns>
        public static string DecodeHtml(this string value)
        {
            // "&nbsp;" becomes a plain space, which EncodeHtml does not turn back into an entity.
            return value.Replace("&amp;", "&")
                        .Replace("&lt;", "<")
                        .Replace("&gt;", ">")
                        .Replace("&quot;", "\"")
                        .Replace("&apos;", "'")
                        .Replace("&nbsp;", " ");
        }

        #endregion
    }
}
