/*
 * Extension methods that turn booleans, integers, floating values, second counts, dates, colors
 * and packed state codes into display strings. A composite Format(string, params object[]) parses
 * "{index,width:spec}" placeholders and passes each argument to the matching typed method. Most
 * typed overloads only convert their argument and forward it to one main implementation per type.
 * The numeric, time-span and date helpers share a 0..99 limit on places or decimals, and the
 * time-span and date helpers return Texts.UnknownFormat for enum values they do not handle.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using Texts = MelriNo.Io.Texts;

namespace MelriNo
{
  //----------------------------------------------------------------
  public static class FormatExtensions
  {


    #region -------------------- to string - bool ------------------
    //-------------------------------------------
    public static string Format(this bool value)
    {
      // Yields "1" or "0" rather than "True" or "False".
      if (value)
        return ("1");
      else
        return ("0");
    }
    //-------------------------------------------
    public static string Format(this bool value, string format)
    {
      // format holds the false text, a comma, then the true text. For "off,on" the comma is at
      // index 3, which passes the check, and true returns "on". The comma needs at least one
      // character on each side. Only the first comma splits, so "a,b,c" returns "b,c" for true.
      int index;

      format = format.Trim();

      // check leftside part
      index = format.IndexOf(",");
      if (index < 1 || index > format.Length - 2)
        throw new FormatException("invalid boolean format string");

      if (value)
        return (format.Substring(index + 1));
      else
        return (format.Substring(0, index));
    }
    #endregion


    #region --------------- to string - (U)Int8 --------------------
    //--------------------------------------------
    public static string Format(this sbyte value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this sbyte value, bool asHex)
    {
      // X2 prints the byte in two's complement, so (sbyte)-1 gives "FF".
      if (asHex)
        return (value.ToString("X2"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this sbyte value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this sbyte value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      // places becomes the minimum digit count. 255 with places 4 and asHex gives "00FF", 7 with
      // places 3 gives "007", and places 0 adds no padding.
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    //--------------------------------------------
    public static string Format(this byte value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this byte value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X2"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this byte value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this byte value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    #endregion
    #region --------------- to string - (U)Int16 -------------------
    //--------------------------------------------
    public static string Format(this short value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this short value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X4"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this short value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this short value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    //--------------------------------------------
    public static string Format(this ushort value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this ushort value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X4"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this ushort value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this ushort value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    #endregion
    #region --------------- to string - (U)Int32 -------------------
    //--------------------------------------------
    public static string Format(this int value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this int value, bool asHex)
    {
      // X8 pads to the full 32-bit width, so 255 gives "000000FF".
      if (asHex)
        return (value.ToString("X8"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this int value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this int value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    //--------------------------------------------
    public static string Format(this uint value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this uint value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X8"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this uint value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this uint value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    #endregion
    #region --------------- to string - (U)Int64 -------------------
    //--------------------------------------------
    public static string Format(this long value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this long value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X16"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this long value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this long value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    //--------------------------------------------
    public static string Format(this ulong value)
    {
      return (value.ToString());
    }
    //--------------------------------------------
    public static string Format(this ulong value, bool asHex)
    {
      if (asHex)
        return (value.ToString("X16"));
      else
        return (value.ToString());
    }
    //------------------------------------------
    public static string Format(this ulong value, int places)
    {
      return (Format(value, places, false));
    }
    //------------------------------------------
    public static string Format(this ulong value, int places, bool asHex)
    {
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");
      return (value.ToString((asHex ? "X" : "D") + places.ToString()));
    }
    #endregion


    #region --------------- to string - Float ----------------------
    //--------------------------------------------------
    private static string GetFloatFormatString(
      this double value,
      FloatFormatEnum format, int places)
    {
      // Builds the .NET numeric format string used by the float, double and decimal overloads. An
      // enum value not handled in the switch leaves the string empty, which ToString treats like
      // "G".
      string strFormat = string.Empty;

      // check parameter
      if (places < 0 || places > 99)
        throw new ArgumentOutOfRangeException("places", (object)places, "Places < 0 or > 99");

      switch (format)
      {
        case FloatFormatEnum.FixDecimals:
          strFormat = "F" + places.ToString();
          break;
        case FloatFormatEnum.MaxDecimals:
          // log10 here is the count of integer digits, so places caps the digits after the point
          // and G drops trailing zeros. For 123.456 with places 2 there are 3 integer digits,
          // giving "G5" and "123.46". Math.Max keeps the precision at 1 or more for small values
          // such as 0.0001, which would otherwise get zero or a negative count.
          int log10 = value == 0 ? 0 : (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
          strFormat = "G" + Math.Max(1, places + log10).ToString();
          break;
        case FloatFormatEnum.Significants:
          // This is a truncating cast, not Floor. When the integer part has more digits than
          // places, the precision is raised so the integer part is not rounded away. 12345.6 with
          // places 3 gives log10 4 and "G5", printing "12346"; 12.345 with places 3 keeps "G3" and
          // prints "12.3".
          log10 = (int)Math.Log10(Math.Abs(value));
          if (log10 >= places)
            strFormat = "G" + (log10 + 1).ToString();
          else
            strFormat = "G" + places.ToString();
          break;
        case FloatFormatEnum.Scientific:
          // Lowercase e gives a lowercase exponent of at least three digits, so 1234.5 with places
          // 2 prints "1.23e+003".
          strFormat = "e" + places.ToString();
          break;
        case FloatFormatEnum.Auto:
          strFormat = "G" + places.ToString();
          break;
      }

      return (strFormat);
    }
    //----------------------------------------
    public static string Format(
      this float value)
    {
      // Uses the current culture's default formatting.
      return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this float value,
      bool asXml)
    {
      // XmlConvert writes a form that does not depend on culture, while ToString follows the
      // current culture.
      if (asXml)
        return (XmlConvert.ToString(value));
      else
        return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this float value,
      int fixDecimals)
    {
      return (Format(value, FloatFormatEnum.FixDecimals, fixDecimals));
    }
    //----------------------------------------
    public static string Format(
      this float value,
      FloatFormatEnum format, int places)
    {
      string strFormat;

      // build format string
      strFormat = GetFloatFormatString(value, format, places);

      // The float is widened to double only to build the format string; the float value itself is
      // what gets formatted.
      return (value.ToString(strFormat));
    }
    //----------------------------------------
    public static string Format(
      this double value)
    {
      return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this double value,
      bool asXml)
    {
      if (asXml)
        return (XmlConvert.ToString(value));
      else
        return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this double value,
      int fixDecimals)
    {
      return (Format(value, FloatFormatEnum.FixDecimals, fixDecimals));
    }
    //----------------------------------------
    public static string Format(
      this double value,
      FloatFormatEnum format, int places)
    {
      string strFormat;

      // build format string
      strFormat = GetFloatFormatString(value, format, places);

      return (value.ToString(strFormat));
    }
    //----------------------------------------
    public static string Format(
      this decimal value)
    {
      return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this decimal value,
      bool asXml)
    {
      if (asXml)
        return (XmlConvert.ToString(value));
      else
        return (value.ToString());
    }
    //----------------------------------------
    public static string Format(
      this decimal value,
      int fixDecimals)
    {
      return (Format(value, FloatFormatEnum.FixDecimals, fixDecimals));
    }
    //----------------------------------------
    public static string Format(
      this decimal value,
      FloatFormatEnum format, int places)
    {
      string strFormat;

      // build format string
      strFormat = GetFloatFormatString((double)value, format, places);

      // The decimal is cast to double only to size the format string; the decimal value itself
      // keeps its full precision when printed.
      return (value.ToString(strFormat));
    }
    #endregion
    #region --------------- to string - TimeSpan -------------------
    //----------------------------------------
    public static string FormatTimeSpan(this float value)
    {
      // Zero decimals, with the unit layout chosen from the size of the value.
      return (FormatTimeSpan((double)value, 0));
    }
    //----------------------------------------
    public static string FormatTimeSpan(this float value, int fixDecimals)
    {
      return (FormatTimeSpan((double)value, fixDecimals));
    }
    //----------------------------------------
    public static string FormatTimeSpan(
      this float value,
      TimeSpanFormatEnum format, int fixDecimals)
    {
      return (FormatTimeSpan((double)value, format, fixDecimals));
    }
    //----------------------------------------
    public static string FormatTimeSpan(this double value)
    {
      return (FormatTimeSpan(value, 0));
    }
    //----------------------------------------
    public static string FormatTimeSpan(this double value, int fixDecimals)
    {
      TimeSpanFormatEnum format;

      // Picks the largest unit the value reaches: 90000 selects days, 3725 hours and 90 minutes.
      // Negative values fail every test and print as plain seconds, so -120 gives "-120s".
      if (value >= 24 * 60 * 60)
        format = TimeSpanFormatEnum.DaysHoursMinutesSeconds;
      else if (value >= 60 * 60)
        format = TimeSpanFormatEnum.HoursMinutesSeconds;
      else if (value >= 60)
        format = TimeSpanFormatEnum.MinutesSeconds;
      else
        format = TimeSpanFormatEnum.Seconds;

      return (FormatTimeSpan(value, format, fixDecimals));
    }


    //----------------------------------------
    public static string FormatTimeSpan(
      this double value, 
      TimeSpanFormatEnum format, 
      int fixDecimals)
    {
      string valueS;
      int minutes, hours, days;
      string strFormat;
      string txtDecimals;

      // check parameter
      if (fixDecimals < 0 || fixDecimals > 99)
        throw new ArgumentOutOfRangeException("fixDecimals",
          (object)fixDecimals, "fixDecimals < 0 or > 99");

      // evaluate sign
      if (value < 0)
      {
        // The sign is removed and printed separately so that the integer divisions below work on a
        // positive number of seconds.
        value = -value;
        valueS = "-";
      }
      else
        valueS = "";

      // The cast truncates the seconds before dividing, so whole minutes, hours and days are
      // rounded down. 3725.5 gives 62 minutes, 1 hour and 0 days.
      minutes = (int)value / 60;
      hours = minutes / 60;
      days = hours / 24;

      // special format string
      txtDecimals = "";
      // Builds a custom numeric suffix such as ".000" for three decimals. In custom formats the
      // '.' stands for the culture's decimal separator.
      if (fixDecimals > 0)
      {
        txtDecimals += ".";
        for (int i = 0; i < fixDecimals; i++)
          txtDecimals += "0";
      }

      // Stays Texts.UnknownFormat for any enum value the switch does not handle.
      strFormat = Texts.UnknownFormat;
      switch (format)
      {
        case TimeSpanFormatEnum.Millis:
          // Single-unit layouts scale the whole value, so 1.5 seconds with one decimal prints
          // "1500.0ms".
          strFormat = string.Format(valueS + "{0:0" + txtDecimals + "}ms", value * 1000);
          break;
        case TimeSpanFormatEnum.Seconds:
          strFormat = string.Format(valueS + "{0:0" + txtDecimals + "}s", value);
          break;
        case TimeSpanFormatEnum.Minutes:
          strFormat = string.Format(valueS + "{0:0" + txtDecimals + "}m", value / 60);
          break;
        case TimeSpanFormatEnum.MinutesSeconds:
          // Prints the seconds left after whole minutes, padded to two integer digits, so 125
          // gives "2m 05s".
          strFormat = string.Format(valueS + "{0}m {1:00" + txtDecimals + "}s",
            minutes, value - minutes * 60);
          break;
        case TimeSpanFormatEnum.Hours:
          strFormat = string.Format(valueS + "{0:0" + txtDecimals + "}h", value / (60 * 60));
          break;
        case TimeSpanFormatEnum.HoursMinutes:
          strFormat = string.Format(valueS + "{0}h {1:00" + txtDecimals + "}m",
            hours, value / 60 - hours * 60);
          break;
        case TimeSpanFormatEnum.HoursMinutesSeconds:
          // Example: 3725.5 with one decimal gives hours 1, minutes % 60 = 2 and 3725.5 - 62*60 =
          // 5.5, printing "1h 02m 05.5s".
          strFormat = string.Format(valueS + "{0}h {1:00}m {2:00" + txtDecimals + "}s",
            hours, minutes % 60, value - minutes * 60);
          break;
        case TimeSpanFormatEnum.Days:
          strFormat = string.Format(valueS + "{0:0" + txtDecimals + "}d", value / (24 * 60 * 60));
          break;
        case TimeSpanFormatEnum.DaysHours:
          strFormat = string.Format(valueS + "{0}d {1:00" + txtDecimals + "}h",
            days, value / (60 * 60) - (days * 24));
          break;
        case TimeSpanFormatEnum.DaysHoursMinutes:
          // Higher units are whole numbers taken modulo the next unit, and only the last unit
          // keeps fractions. 90061 seconds with two decimals gives days 1, hours 25 % 24 = 1 and
          // 1501.02 - 1500 minutes, printing "1d 01h 01.02m".
          strFormat = string.Format(valueS + "{0}d {1:00}h {2:00" + txtDecimals + "}m",
            days, hours % 24, value / 60 - hours * 60);
          break;
        case TimeSpanFormatEnum.DaysHoursMinutesSeconds:
          // this format could get to long for maximal fixDecimals parameter
          strFormat = string.Format(valueS + "{0}d {1:00}h {2:00}m ",
            days, hours % 24, minutes % 60);
          // The seconds, with their decimals, are appended in a second call using the same
          // two-digit padding as the other multi-unit layouts.
          strFormat += string.Format("{0:00" + txtDecimals + "}s", value - minutes * 60);
          break;
      }

      return (strFormat);
    }
    #endregion


    #region ---------------- to string - DateTime ------------------
    //----------------------------------------
    public static string Format(this DateTime value)
    {
      // Date and time with whole seconds, both in the current culture.
      return (Format(value, DateTimeFormatEnum.DateTime, 0));
    }
    //----------------------------------------
    public static string Format(this DateTime value, bool asXml)
    {
      if (asXml)
        return (XmlConvert.ToString(value, XmlDateTimeSerializationMode.Local));
      else
        return (Format(value, DateTimeFormatEnum.DateTime, 0));
    }
    //----------------------------------------
    public static string Format(this DateTime value, string format)
    {
      // Uses the invariant culture, unlike the other DateTime overloads, which follow the current
      // culture.
      return (value.ToString(format, DateTimeFormatInfo.InvariantInfo));
    }
    //----------------------------------------
    public static string FormatDate(this DateTime value)
    {
      return (Format(value, DateTimeFormatEnum.Date, 0));
    }
    //----------------------------------------
    public static string FormatTime(this DateTime value)
    {
      return (Format(value, DateTimeFormatEnum.Time, 0));
    }


    //-------------------------------------------
    public static string Format(
      this DateTime value, 
      DateTimeFormatEnum format, 
      int fixDecimals)
    {
      // The argument check runs first, so a bad fixDecimals throws even for an empty DateTime. A
      // value of zero ticks, the default DateTime, then prints "---" instead of a date.
      string strFormat;
      string txtDecimals;

      // check parameter
      if (fixDecimals < 0 || fixDecimals > 99)
        throw new ArgumentOutOfRangeException("fixDecimals",
          (object)fixDecimals, "fixDecimals < 0 or > 99");

      // no data
      if (value.Ticks == 0)
        return ("---");



      // HH gives a 24-hour clock. Each decimal adds an f digit of fractional seconds after the
      // current culture's decimal separator, so two decimals print like "13:05:09.25".
      string txtTime = "HH:mm:ss";

      if (fixDecimals > 0)
      {
        txtTime += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        for (int i = 0; i < fixDecimals; i++)
          txtTime += "f";
      }

      switch (format)
      {
        case DateTimeFormatEnum.Date:
          // "d" is the current culture's short date pattern.
          strFormat = value.ToString("d");
          break;
        case DateTimeFormatEnum.Time:
          strFormat = value.ToString(txtTime);
          break;
        case DateTimeFormatEnum.DateTime:
          strFormat = value.ToString("d") + " " + value.ToString(txtTime);
          break;
        default:
          // Any other enum value returns Texts.UnknownFormat.
          strFormat = Texts.UnknownFormat;
          break;
      }

      return (strFormat);
    }
    #endregion


    #region ---------------- to string - IPAddress -----------------
    //----------------------------------------
    public static string Format(this System.Net.IPAddress value)
    {
      // Plain ToString of the address.
      return (value.ToString());
    }
    #endregion


    #region ---------------- to string - color ---------------------
    //----------------------------------------
    public static string FormatColor(this int value)
    {
      // The cast keeps the bit pattern, so -1 prints "#FFFFFF".
      return (FormatColor((uint)value));
    }
    //----------------------------------------
    public static string FormatColor(this uint value)
    {
      // Only the low 24 bits are used and the top byte is dropped, so 0x12ABCDEF gives "#ABCDEF".
      value &= 0x00FFFFFF;

      return ("#" + value.ToString("X6"));
    }
    #endregion


    #region ---------------- to string - state ---------------------
    //--------------------------------------------
    public static string FormatStateCode(this uint stateCode, uint stateKey)
    {
      // Cast to ushort
      return (FormatStateCode((ushort)(stateCode & 0x0000FFFF), stateKey));
    }
    //--------------------------------------------
    public static string FormatStateCode(this int stateCode, uint stateKey)
    {
      // Cast to ushort
      return (FormatStateCode((ushort)(stateCode & 0x0000FFFF), stateKey));
    }
    //--------------------------------------------
    public static string FormatStateCode(this ushort stateCode, uint stateKey)
    {
      // Bit 15 of stateCode is not part of the value: if it is set it adds a "* " prefix and is
      // cleared. A stateKey of 0 prints the rest as a plain decimal. Otherwise bits 16-19 of
      // stateKey give how many low bits of stateCode to show, and each set bit below 16 in
      // stateKey marks the lowest bit of a block. Bits are read from high to low, and each block
      // prints as a decimal, joined with '-'.
      uint bitsInBlock, numOfBitsInOneBlock, value;
      string result = "";

      // Bit Modified?
      if (BitCoding.Get(stateCode, 15))
      {
        result = "* ";
        stateCode = BitCoding.Set(stateCode, 15, false);
      }

      if (stateKey == 0x00)
        return result + stateCode.Format();

      // Get Number of bits in one Block (0 Value = Max = 15)
      numOfBitsInOneBlock = (stateKey >> 16) & 0x0000000F;
      // A count of zero means 15, the most bits a code can carry once bit 15 is removed.
      if ((numOfBitsInOneBlock > 15) || (numOfBitsInOneBlock == 0x00))
        numOfBitsInOneBlock = 15;

      value = 0x00;
      bitsInBlock = 0x00;
      // State Code
      for (int i = (int)numOfBitsInOneBlock - 1; i >= 0; i--)
      {
        // Appends bit i as the new lowest bit of the current block's value.
        value = value << 1;
        if (BitCoding.Get(stateCode, i))
          value |= 0x00000001;

        // Block Convert and Format
        bitsInBlock++;
        // Bit 0 always closes the last block, even when the key leaves it clear. Example: key
        // 0x00060008 uses 6 bits with a break after bit 3, so code 45 (binary 101101) splits into
        // 101 and 101 and prints "5-5".
        if (BitCoding.Get(stateKey, i) || (i == 0))
        {
          // Delimiter
          if (result != "")
            result += "-";

          // A single block that covers all bits prints without padding. Otherwise the digit count
          // fits the largest value of that many bits: up to 3 bits (at most 7) get one digit, up
          // to 6 bits (at most 63) get two.
          if (bitsInBlock == numOfBitsInOneBlock)
            result += string.Format("{0}", value);
          else if (bitsInBlock <= 3)
            result += string.Format("{0:0}", value);
          else if (bitsInBlock <= 6)
            result += string.Format("{0:00}", value);
          else if (bitsInBlock <= 9)
            result += string.Format("{0:000}", value);
          else if (bitsInBlock <= 13)
            result += string.Format("{0:0000}", value);
          else
            result += string.Format("{0:00000}", value);

          // Resets the value and bit count for the next block.
          value = 0x00;
          bitsInBlock = 0x00;
        }
      }

      return result;
    }
    #endregion


    #region ---------------- format combined -----------------------
    //-----------------------------------------
    public static string Format(
      this string format,
      object arg0)
    {
      // The fixed-count overloads only wrap their arguments in an array for the params version.
      return (Format(format, new object[] { arg0 }));
    }
    //-----------------------------------------
    public static string Format(
      this string format,
      object arg0, object arg1)
    {
      return (Format(format, new object[] { arg0, arg1 }));
    }
    //-----------------------------------------
    public static string Format(
      this string format,
      object arg0, object arg1, object arg2)
    {
      return (Format(format, new object[] { arg0, arg1, arg2 }));
    }
    //-----------------------------------------
    public static string Format(
      this string format,
      object arg0, object arg1, object arg2, object arg3)
    {
      return (Format(format, new object[] { arg0, arg1, arg2, arg3 }));
    }
    //-----------------------------------------
    public static string Format(
      this string format,
      object arg0, object arg1, object arg2, object arg3, object arg4)
    {
      return (Format(format, new object[] { arg0, arg1, arg2, arg3, arg4 }));
    }
    //-----------------------------------------
    public static string Format(this string format, params object[] args)
    {
      #region -------------- format description ---------------
      // description
      //
      // Format placeholder format with the following syntax
      //
      // "{" index [ "," width ] [ ":" format [ places ] ] "}"
      //
      // index  : argument index starting a 0
      // width  : (optional) fixed width for the complete resulting string
      // format : an optional type specific format string D|X|F|S|DT|T|TS|C
      //    D   : if character, date or timespan, then only shortest type otherwise Int32
      //    X   : if byte, UInt16, UInt32 then type of same length otherwise Int32
      //    F   : if character, then shortest type, if integer then Int32 and if float then double
      //    S   : uses ToString
      //    DT  : Date and time as string
      //    T   : Time as string
      //    TS  : TimeSpan as string
      //    C   : Color as string
      // places : (optional) a number between 0 and 99 of fix (F) or hex (X) digits
      //
      // All format and places specifications except D|X|F|S|DT|T|TS|C are ignored
      // and thus resulting in string output.
      // Format descriptors are exclusive.
      //
      // Special character encodings:
      //   {{ encodes a { character
      //   }} encodes a } character
      //--------------------------------------------------
      #endregion

      if (format == null)
        throw new ArgumentNullException("format");
      if (args == null)
        throw new ArgumentNullException("args");

      // convert masked characters
      format = format.Replace("&", "&7E;");
      // '&' is masked first, so input text that already reads "&7B;" is not turned into a brace at
      // the end. The doubled braces then become tokens that contain no brace for the parser to
      // stop at.
      format = format.Replace("{{", "&7B;");
      format = format.Replace("}}", "&7D;");

      StringParserClass parser = new StringParserClass(format);
      // The capacity is only an estimate, the format length plus 8 characters per argument; the
      // builder grows beyond it as needed.
      StringBuilder builder = new StringBuilder(format.Length + args.Length * 8);

      // format iteration
      while (true)
      {
        char delimiterChar;
        string valueS;

        // get value as string
        valueS = parser.GetNextSubstring(new char[] { '{' }, out delimiterChar);

        // append value to result string
        builder.Append(valueS);

        // no more to format
        if (delimiterChar != '{')
          break;

        // default values
        int width = 0;
        // Defaults: no width, places 0, and an empty specifier, which means plain ToString.
        int index = 0;
        int places = 0;
        string specifier = "";

        // evaluate index
        valueS = parser.GetNextSubstring(new char[] { ',', ':', '}' }, out delimiterChar);
        // "{}" and "{,5}" fail here because the index text is empty.
        if (valueS.Length == 0)
          throw new FormatException("{ with no content");

        if (!valueS.TryParseInt32(out index))
          throw new FormatException("index missing");

        // The index must address an existing argument, so "{2}" with two arguments throws.
        if (index < 0 || index >= args.Length)
          throw new FormatException("index not in args");

        // evaluate width
        if (delimiterChar == ',')
        {
          // The sign of the width sets alignment: negative pads on the right, positive on the
          // left, applied after formatting.
          valueS = parser.GetNextSubstring(new char[] { ':', '}' }, out delimiterChar);
          if (valueS.Length == 0)
            throw new FormatException("missing width entry");

          // A width beyond plus or minus one million throws FormatException.
          if (!valueS.TryParseInt32(out width))
            throw new FormatException("invalid width entry");

          // arbitrary limit of 6 decimal places
          if (width < -1000000 || width > 1000000)
            throw new FormatException("width to long");
        }

        // evaluate specifier and places
        if (delimiterChar == ':')
        {
          // Everything up to the closing brace is the spec, such as "X4", "DT3" or "TS".
          valueS = parser.GetNextSubstring('}');
          if (valueS.Length == 0)
            throw new FormatException("missing format entry");
          if (valueS.Length > 1)
          {
            // A digit in the second position means a one-letter specifier followed by places: "X4"
            // gives X and 4, "F12" gives F and 12. Otherwise the first two characters form the
            // specifier and any rest is places: "DT3" gives DT and 3, "TS" gives TS with places 0.
            if (char.IsDigit(valueS, 1))
            {
              specifier = valueS.Substring(0, 1);
              // places is passed on here without a range check; the typed methods throw
              // ArgumentOutOfRangeException outside 0..99.
              if (!valueS.Substring(1).TryParseInt32(out places))
                throw new FormatException("invalid places entry");
            }
            else
            {
              specifier = valueS.Substring(0, 2);
              if (valueS.Length > 2 && !valueS.Substring(2).TryParseInt32(out places))
                throw new FormatException("invalid places entry");
            }
          }
          else
          {
            // A single character such as "D" or "C" is the whole specifier, with places 0.
            specifier = valueS;
          }
        }

        // get string for this value
        object arg = args[index];
        // Any specifier outside the ones tested below throws FormatException rather than printing
        // the value.
        if (specifier == "")
        {
          // An empty specifier uses ToString. A null argument throws NullReferenceException here
          // and for "S".
          valueS = arg.ToString();
        }
        else if (specifier == "D")
        {
          // A DateTime prints its date part. A ulong keeps its own type, so values above
          // long.MaxValue fit. Every other argument goes through Convert.ToInt64, so 7 with "D3"
          // prints "007".
          if (arg is DateTime)
            valueS = Convert.ToDateTime(arg).Format(DateTimeFormatEnum.Date, places);
          else if (arg is ulong)
            valueS = Convert.ToUInt64(arg).Format(places);
          else
            valueS = Convert.ToInt64(arg).Format(places);
        }
        else if (specifier == "X")
        {
          // Signed types keep their own width, so negatives print in two's complement: int -1 with
          // "X" gives "FFFFFFFF". Everything else goes through Convert.ToUInt64, which throws
          // OverflowException for negative values. With places 0 no padding is added, so byte 10
          // with "X" prints "A".
          if (arg is sbyte)
            valueS = Convert.ToSByte(arg).Format(places, true);
          else if (arg is short)
            valueS = Convert.ToInt16(arg).Format(places, true);
          else if (arg is int)
            valueS = Convert.ToInt32(arg).Format(places, true);
          else if (arg is long)
            valueS = Convert.ToInt64(arg).Format(places, true);
          else
            valueS = Convert.ToUInt64(arg).Format(places, true);
        }
        else if (specifier == "F")
        {
          // A decimal keeps its precision; any other value becomes a double. Both print with
          // places fixed decimals, so 3.14159 with "F2" gives "3.14" in cultures that use '.'.
          if (arg is decimal)
            valueS = Convert.ToDecimal(arg).Format(places);
          else
            valueS = Convert.ToDouble(arg).Format(places);
        }
        else if (specifier == "S")
        {
          valueS = arg.ToString();
        }
        else if (specifier == "DT")
        {
          // places is the count of fractional-second digits after the time.
          valueS = Convert.ToDateTime(arg).Format(DateTimeFormatEnum.DateTime, places);
        }
        else if (specifier == "T")
        {
          valueS = Convert.ToDateTime(arg).Format(DateTimeFormatEnum.Time, places);
        }
        else if (specifier == "TS")
        {
          // The argument is a number of seconds, and the unit layout is chosen from its size, so
          // 3725 with "TS" prints "1h 02m 05s".
          valueS = Convert.ToDouble(arg).FormatTimeSpan(places);
        }
        else if (specifier == "C")
        {
          // Convert.ToUInt32 throws OverflowException for negative numbers, unlike
          // FormatColor(int), which keeps the bit pattern.
          valueS = Convert.ToUInt32(arg).FormatColor();
        }
        else
          throw new FormatException("unknown format descriptor");

        // pad value
        if (Math.Abs(width) - valueS.Length > 0)
        {
          // Width counts the whole field: "{0,-5}" with "ab" gives "ab   " and "{0,5}" gives "
          // ab". Longer values are never cut.
          if (width < 0)
            valueS = valueS.PadRight(-width);
          else
            valueS = valueS.PadLeft(width);
        }

        // build string
        builder.Append(valueS);
      }

      // demask characters
      builder.Replace("&7B;", "{");
      builder.Replace("&7D;", "}");
      // '&' is restored last. An input "&7B;" was masked to "&7E;7B;", which contains no "&7B;",
      // so it becomes "&7B;" again only here. These replacements run over the whole result,
      // formatted argument text included.
      builder.Replace("&7E;", "&");

      return (builder.ToString());
    }
    #endregion

  }
}
