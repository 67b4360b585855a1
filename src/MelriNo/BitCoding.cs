/*
 * Reads and writes bit fields inside byte, ushort, uint and ulong values, and single bits inside a
 * uint array that is treated as one long bit string. Each Set returns a value in which only the
 * addressed bits have changed. Each method first checks the offset and width against the type's
 * bit size through CheckParameter, which throws ArgumentOutOfRangeException. Masks come from
 * GetBitMask, which builds count low-order one bits as a ulong that callers narrow to their own
 * type.
 */
using System;

namespace MelriNo
{
  public static class BitCoding
  {
    /// <summary>
    /// Bit sizes of the four value types. CheckParameter uses them as the exclusive upper limit for
    /// offset plus count.
    /// </summary>
    private static byte MaxOffset8Bit = 8;
    private static byte MaxOffset16Bit = 16;
    private static byte MaxOffset32Bit = 32;
    private static byte MaxOffset64Bit = 64;

    #region ------------- byte ---------------------------------
    //--------------------------------------------
    public static byte Set(
      byte bitCodedValue,
      int bitOffset, int bitCount, byte value)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset8Bit);

      // Clears the field first so that old bits cannot survive the OR below. Example Set(0xFF, 2,
      // 3, 5): mask 0x07 shifted by 2 is 0x1C, so 0xFF becomes 0xE3; value 5 shifted by 2 is 0x14,
      // and the result is 0xF7.
      bitCodedValue &= (byte)(~(GetBitMask(bitCount) << bitOffset));   // delete old bits
      // High bits of value beyond bitCount are dropped so they cannot spill into neighbouring
      // fields. Value 13 with bitCount 3 is stored as 5.
      value &= (byte)GetBitMask(bitCount);
      bitCodedValue |= (byte)(value << bitOffset); // set new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static byte Set(byte bitCodedValue, int bitOffset, bool value)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset8Bit);

      // The offset is limited to 0..7, so the shifted int always fits in a byte after the cast.
      if (value)
        bitCodedValue |= (byte)(1 << bitOffset);  // set new bits
      else
        bitCodedValue &= (byte)~(1 << bitOffset); // delete new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static bool Get(byte bitCodedValue, int bitOffset)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset8Bit);

      // Shift binds tighter than &, so this tests only the bit at bitOffset.
      return ((GetBitMask(1) << bitOffset & bitCodedValue) != 0);
    }
    //--------------------------------------------
    public static byte Get(byte bitCodedValue, int bitOffset, int bitCount)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset8Bit);

      // Shifts the field down to bit 0 and masks off the bits above it. Get(0xF7, 2, 3) returns 5.
      return ((byte)(((byte)(bitCodedValue >> bitOffset)) & (byte)GetBitMask(bitCount)));
    }
    #endregion
    #region ------------- ushort -------------------------------
    //--------------------------------------------
    public static ushort Set(
      ushort bitCodedValue,
      int bitOffset, int bitCount, ushort value)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset16Bit);

      bitCodedValue &= (ushort)(~(GetBitMask(bitCount) << bitOffset)); // delete old bits
      value &= (ushort)GetBitMask(bitCount);
      bitCodedValue |= (ushort)(value << bitOffset);   // set new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static ushort Set(ushort bitCodedValue, int bitOffset, bool value)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset16Bit);

      if (value)
        bitCodedValue |= (ushort)(1 << bitOffset);  // set new bits
      else
        bitCodedValue &= (ushort)~(1 << bitOffset); // delete new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static bool Get(ushort bitCodedValue, int bitOffset)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset16Bit);

      return ((GetBitMask(1) << bitOffset & bitCodedValue) != 0);
    }
    //--------------------------------------------
    public static ushort Get(ushort bitCodedValue, int bitOffset, int bitCount)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset16Bit);

      return ((ushort)(((ushort)(bitCodedValue >> bitOffset)) & (ushort)GetBitMask(bitCount)));
    }
    #endregion
    #region ------------- uint ---------------------------------
    //--------------------------------------------
    public static uint Set(
      uint bitCodedValue,
      int bitOffset, int bitCount, uint value)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset32Bit);

      bitCodedValue &= (uint)(~(GetBitMask(bitCount) << bitOffset));   // delete old bits
      value &= (uint)GetBitMask(bitCount);
      // The operands already have type uint here, so no cast back is needed, unlike the byte and
      // ushort versions, where int arithmetic forces casts.
      bitCodedValue |= value << bitOffset;   // set new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static uint Set(uint bitCodedValue, int bitOffset, bool value)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset32Bit);

      if (value)
        bitCodedValue |= (uint)(1 << bitOffset);  // set new bits
      else
        bitCodedValue &= ~(uint)(1 << bitOffset);  // delete new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static bool Get(uint bitCodedValue, int bitOffset)
    {
      // check parameter
      CheckParameter(bitOffset, MaxOffset32Bit);

      return ((GetBitMask(1) << bitOffset & bitCodedValue) != 0);
    }
    //--------------------------------------------
    public static uint Get(uint bitCodedValue, int bitOffset, int bitCount)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset32Bit);

      return ((bitCodedValue >> bitOffset) & (uint)GetBitMask(bitCount));
    }
    #endregion
    #region ------------- ulong --------------------------------
    //--------------------------------------------
    public static ulong Set(
      ulong bitCodedValue,
      int bitOffset, int bitCount, ulong value)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset64Bit);

      bitCodedValue &= ~(GetBitMask(bitCount) << bitOffset);  // delete old bits
      value &= GetBitMask(bitCount);
      bitCodedValue |= value << bitOffset;   // set new bits

      return (bitCodedValue);
    }
    //--------------------------------------------
    public static ulong Get(ulong bitCodedValue, int bitOffset, int bitCount)
    {
      // check parameter
      CheckParameter(bitOffset, bitCount, MaxOffset64Bit);

      return ((bitCodedValue >> bitOffset) & GetBitMask(bitCount));
    }
    #endregion
    #region ------------- uint[] -------------------------------
    //--------------------------------------------
    public static uint[] Set(uint[] field, int bitNumber, bool value)
    {
      // The array is changed in place, and the same instance is returned.
      int iField;
      int iBit;

      // check parameter
      CheckParameter(bitNumber, 1, field.Length * 32);

      // calc uint and bit number
      iField = bitNumber / 32;
      // The check above limits bitNumber to 0..field.Length*32-1. Bit 37, for example, maps to
      // field[1], bit 5.
      iBit = bitNumber % 32;

      // Delegates to the single-bit uint Set, which checks iBit against 32 again.
      field[iField] = Set(field[iField], iBit, value);

      return (field);
    }
    //--------------------------------------------
    public static bool Get(uint[] field, int bitNumber)
    {
      int iField;
      int iBit;

      // check parameter
      CheckParameter(bitNumber, 1, field.Length * 32);

      // calc uint and bit number
      iField = bitNumber / 32;
      iBit = bitNumber % 32;


      // Uses the same word and bit split as Set, then reads the bit through the uint Get.
      return (Get(field[iField], iBit));
    }
    #endregion
    #region -------------- check methods -----------------------
    //--------------------------------------------
    private static ulong GetBitMask(int count)
    {
      // Shifting all ones left by count and then inverting leaves count low one bits. Count 3
      // gives 0x7.
      return (~(ulong.MaxValue << count));
    }
    //--------------------------------------------
    private static void CheckParameter(
      int bitOffset, int bitCount, int MaxBits)
    {
      // Offset plus width must not exceed the type's bit size. In a byte, offset 6 with width 3 is
      // rejected and offset 5 with width 3 passes. The sum is tested first, so a negative offset
      // combined with a large count may be reported by this first check.
      if ((bitOffset + bitCount) > MaxBits)
        throw new ArgumentOutOfRangeException(
          "(bitOffset + bitCount) > MaxBitOffset");

      if (bitOffset < 0)
        throw new ArgumentOutOfRangeException(
          "bitOffset < 0)");

      // A width under 1 is rejected, so a field of zero bits is never accepted.
      if (bitCount < 1)
        throw new ArgumentOutOfRangeException(
          "bitCount < 1)");
    }
    //--------------------------------------------
    private static void CheckParameter(int bitOffset, byte MaxBits)
    {
      // Valid single-bit offsets run from 0 to MaxBits - 1, so offset 8 is rejected for a byte.
      if (bitOffset > (MaxBits - 1))
        throw new ArgumentOutOfRangeException(
          "bitOffset > MaxBits - 1");

      if (bitOffset < 0)
        throw new ArgumentOutOfRangeException(
          "bitOffset < 0)");
    }
    #endregion

  }
}
