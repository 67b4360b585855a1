/*
 * Converts byte ranges to Base64 text and back, and can swap the two characters that stand for
 * values 62 and 63 for another pair chosen by Base64Enum. Setting Modification refreshes that
 * pair. Encode and Decode share one StringBuilder per instance and clear it at the start of each
 * call.
 */
using System;
using System.Text;

namespace MelriNo
{
  //===============================================
  public class Base64Class
  {
    //-------------------------------------------
    public Base64Class()
    {
    }
    //-------------------------------------------
    public Base64Class(Base64Enum modification)
    {
      // Assigns through the property so SetChars runs. The parameterless constructor skips this,
      // so char62 and char63 stay '\0' until Modification is assigned.
      Modification = modification;
    }
    public Base64Enum Modification
    {
      get { return modification; }
      set { modification = value; SetChars(); }
    }
    //-------------------------------------------
    private void SetChars()
    {
      // Base64Enum.None and any value not listed here fall back to the standard '+' and '/'.
      switch (modification)
      {
        case Base64Enum.DotMinus:
          char62 = '.';
          char63 = '-';
          break;
        case Base64Enum.DotUnderscore:
          char62 = '.';
          char63 = '_';
          break;
        case Base64Enum.ExclamationMarkMinus:
          char62 = '!';
          char63 = '-';
          break;
        case Base64Enum.MinusUnderscore:
          char62 = '-';
          char63 = '_';
          break;
        case Base64Enum.PlusMinus:
          char62 = '+';
          char63 = '-';
          break;
        case Base64Enum.UnderscoreColon:
          char62 = '_';
          char63 = ':';
          break;
        case Base64Enum.UnderscoreMinus:
          char62 = '_';
          char63 = '-';
          break;
        case Base64Enum.None:
        default:
          char62 = '+';
          char63 = '/';
          break;
      }
    }
    //-------------------------------------------
    public string Encode(
      byte[] data, int offset, int count)
    {
      builder.Length = 0;
      builder.Append(Convert.ToBase64String(data, offset, count));
      // Only the two alphabet characters are swapped and '=' padding is kept. With PlusMinus, for
      // example, every "/" in the standard output becomes "-" and '+' stays '+'.
      if (modification != Base64Enum.None)
      {
        builder.Replace('+', char62);
        builder.Replace('/', char63);
      }

      return (builder.ToString());
    }
    //-------------------------------------------
    public byte[] Decode(string base64)
    {
      builder.Length = 0;
      builder.Append(base64);
      if (modification != Base64Enum.None)
      {
        // Reverses the mapping done by Encode. The two replacements cannot interfere with each
        // other, because no case maps char62 to '/' or char63 to '+'.
        builder.Replace(char62, '+');
        builder.Replace(char63, '/');
      }

      // Convert.FromBase64String throws FormatException if the text is still not valid Base64
      // after the mapping, for example when it was encoded with a different modification.
      return (Convert.FromBase64String(builder.ToString()));
    }


    Base64Enum modification;
    char char62;
    char char63;
    StringBuilder builder = new StringBuilder();

  }
}
