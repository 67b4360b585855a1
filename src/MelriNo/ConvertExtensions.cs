using System;

namespace MelriNo
{
	/// <summary>
	/// Converting Integer values into double or decimals
	/// </summary>
	public static class ConvertExtensions
	{
		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this sbyte value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this byte value, int decimals = 0)
		{
			// Only this overload lets decimals default to 0.
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this short value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this ushort value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this int value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this uint value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this long value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into double values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static double ToDouble(this ulong value, int decimals)
		{
			return value / ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this sbyte value, int decimals)
		{
			// Both operands are converted to decimal first, so the division runs in decimal
			// arithmetic rather than in double.
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this byte value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this short value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this ushort value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this int value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this uint value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this long value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts integer values into decimal values
		/// </summary>
		/// <param name="value">Integer to scaling</param>
		/// <param name="decimals">number of decimals</param>
		public static decimal ToDecimal(this ulong value, int decimals)
		{
			return (decimal)value / (decimal)ValueUtilities.GetDecimalFactor(decimals);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static sbyte ToSByte(this double value, int decimals, bool withSaturation)
		{
			sbyte result;
			// Works in two stages. ToInt64 scales, rounds and limits to the long range, and the
			// checks below narrow to sbyte. With saturation an out-of-range result clamps to
			// sbyte.MinValue or MaxValue; otherwise OverflowException reports the unscaled input.
			long val = ToInt64(value, decimals, withSaturation);

			if (val > sbyte.MaxValue)
			{
				if (withSaturation)
				{
					result = sbyte.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < sbyte.MinValue)
			{
				if (withSaturation)
				{
					result = sbyte.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (sbyte)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static byte ToByte(this double value, int decimals, bool withSaturation)
		{
			byte result;
			// Goes through ToUInt64, so negative inputs are already clamped to 0 or rejected
			// there; only the upper bound is checked here.
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > byte.MaxValue)
			{
				if (withSaturation)
				{
					result = byte.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (byte)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static short ToInt16(this double value, int decimals, bool withSaturation)
		{
			short result;
			// Same two-stage narrowing as ToSByte, with the short range.
			long val = ToInt64(value, decimals, withSaturation);

			if (val > short.MaxValue)
			{
				if (withSaturation)
				{
					result = short.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < short.MinValue)
			{
				if (withSaturation)
				{
					result = short.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (short)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ushort ToUInt16(this double value, int decimals, bool withSaturation)
		{
			ushort result;
			// Unsigned targets go through ToUInt64, so only the upper bound needs checking.
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > ushort.MaxValue)
			{
				if (withSaturation)
				{
					result = ushort.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (ushort)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static int ToInt32(this double value, int decimals, bool withSaturation)
		{
			int result;
			long val = ToInt64(value, decimals, withSaturation);

			if (val > int.MaxValue)
			{
				if (withSaturation)
				{
					result = int.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < int.MinValue)
			{
				if (withSaturation)
				{
					result = int.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (int)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static uint ToUInt32(this double value, int decimals, bool withSaturation)
		{
			uint result;
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > uint.MaxValue)
			{
				if (withSaturation)
				{
					result = uint.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (uint)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into long values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static long ToInt64(this double value, int decimals, bool withSaturation)
		{
			// Works on the magnitude and restores the sign at the end, so rounding is symmetric.
			// If the factor is 1, both 2.5 and -2.5 round to magnitude 2, giving 2 and -2.
			bool negativeFlag = (value < 0.0);
			if (negativeFlag)
			{
				value = -value;
			}

			long result;
			ulong val = ToUInt64(value, decimals, withSaturation);

			// A magnitude above long.MaxValue saturates to long.MaxValue. For a negative input
			// that becomes -long.MaxValue, which is long.MinValue + 1.
			if (val > long.MaxValue)
			{
				if (withSaturation)
				{
					result = long.MaxValue;
				}
				else
				{
					// value holds the magnitude here, so the message shows it without the sign.
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (long)val;
			}

			if (negativeFlag)
			{
				// Cannot overflow, since result is at most long.MaxValue at this point.
				result = -result;
			}
			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into ulong values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ulong ToUInt64(this double value, int decimals, bool withSaturation)
		{
			ulong result;
			double factor = ValueUtilities.GetDecimalFactor(decimals);
			// Scales before rounding. Math.Round(double) rounds halves to even: 0.5 gives 0, and
			// both 1.5 and 2.5 give 2.
			value = Math.Round(value * factor);

			// A negative scaled value is clamped to 0 or rejected. A small negative input that
			// rounds to -0.0 fails this test and converts to 0.
			if (value < 0.0)
			{
				if (withSaturation)
				{
					result = 0;
				}
				else
				{
					// value now holds the scaled, rounded number, so the message shows that rather
					// than the caller's input.
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				try
				{
					result = (ulong)value;
				}
				catch
				{
					if (withSaturation)
					{
						result = 0;
					}
					else
					{
						throw new OverflowException("Overflow: " + value.ToString());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static sbyte ToSByte(this float value, int decimals, bool withSaturation)
		{
			// float widens to double without loss, so each float overload gives the same result as
			// the double overload for the stored value.
			return ToSByte((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static byte ToByte(this float value, int decimals, bool withSaturation)
		{
			return ToByte((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static short ToInt16(this float value, int decimals, bool withSaturation)
		{
			return ToInt16((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ushort ToUInt16(this float value, int decimals, bool withSaturation)
		{
			return ToUInt16((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static int ToInt32(this float value, int decimals, bool withSaturation)
		{
			return ToInt32((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static uint ToUInt32(this float value, int decimals, bool withSaturation)
		{
			return ToUInt32((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into long values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static long ToInt64(this float value, int decimals, bool withSaturation)
		{
			return ToInt64((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into ulong values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ulong ToUInt64(this float value, int decimals, bool withSaturation)
		{
			return ToUInt64((double)value, decimals, withSaturation);
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static sbyte ToSByte(this decimal value, int decimals, bool withSaturation)
		{
			sbyte result;
			// Same two stages as the double overload, but scaling and rounding run in decimal
			// arithmetic.
			long val = ToInt64(value, decimals, withSaturation);

			if (val > sbyte.MaxValue)
			{
				if (withSaturation)
				{
					result = sbyte.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < sbyte.MinValue)
			{
				if (withSaturation)
				{
					result = sbyte.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (sbyte)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static byte ToByte(this decimal value, int decimals, bool withSaturation)
		{
			byte result;
			// Negative inputs are handled by ToUInt64 before this upper-bound check.
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > byte.MaxValue)
			{
				if (withSaturation)
				{
					result = byte.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (byte)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static short ToInt16(this decimal value, int decimals, bool withSaturation)
		{
			short result;
			long val = ToInt64(value, decimals, withSaturation);

			if (val > short.MaxValue)
			{
				if (withSaturation)
				{
					result = short.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < short.MinValue)
			{
				if (withSaturation)
				{
					result = short.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (short)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ushort ToUInt16(this decimal value, int decimals, bool withSaturation)
		{
			ushort result;
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > ushort.MaxValue)
			{
				if (withSaturation)
				{
					result = ushort.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (ushort)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static int ToInt32(this decimal value, int decimals, bool withSaturation)
		{
			int result;
			long val = ToInt64(value, decimals, withSaturation);

			if (val > int.MaxValue)
			{
				if (withSaturation)
				{
					result = int.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else if (val < int.MinValue)
			{
				if (withSaturation)
				{
					result = int.MinValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (int)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static uint ToUInt32(this decimal value, int decimals, bool withSaturation)
		{
			uint result;
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > uint.MaxValue)
			{
				if (withSaturation)
				{
					result = uint.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (uint)val;
			}

			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into long values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static long ToInt64(this decimal value, int decimals, bool withSaturation)
		{
			bool negativeFlag = value < 0;
			if (negativeFlag)
			{
				// Negating a decimal is exact, so the magnitude is kept without rounding.
				value = -value;
			}

			long result;
			ulong val = ToUInt64(value, decimals, withSaturation);

			if (val > long.MaxValue)
			{
				if (withSaturation)
				{
					result = long.MaxValue;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				result = (long)val;
			}

			if (negativeFlag)
			{
				// Cannot overflow, since result is at most long.MaxValue at this point.
				result = -result;
			}
			return result;
		}

		/// <summary>
		/// Scales and converts decimal values into ulong values
		/// </summary>
		/// <param name="value">Decimal to scaling</param>
		/// <param name="decimals">number of decimals</param>
		/// <param name="withSaturation">indicates with / without overflow exceptions</param>
		public static ulong ToUInt64(this decimal value, int decimals, bool withSaturation)
		{
			ulong result;
			// The factor is converted to decimal, so the product and its rounding are computed in
			// decimal. Math.Round(decimal) also rounds halves to even.
			decimal factor = (decimal)ValueUtilities.GetDecimalFactor(decimals);
			value = Math.Round(value * factor);

			if (value < 0.0M)
			{
				if (withSaturation)
				{
					result = 0;
				}
				else
				{
					throw new OverflowException("Overflow: " + value.ToString());
				}
			}
			else
			{
				try
				{
					// An explicit decimal-to-ulong conversion throws OverflowException above
					// ulong.MaxValue in any context. With saturation the result is then
					// ulong.MaxValue.
					result = (ulong)value;
				}
				catch
				{
					if (withSaturation)
					{
						result = ulong.MaxValue;
					}
					else
					{
						throw new OverflowException("Overflow: " + value.ToString());
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Converts Integer values into DateTime values
		/// </summary>
		/// <param name="value">Value to transform</param>
		public static DateTime ToDateTime(this int value)
		{
			// In the default unchecked context the cast keeps the low 32 bits, so -1 becomes
			// uint.MaxValue and maps to the zero-tick date.
			return ToDateTime((uint)value);
		}

		/// <summary>
		/// Converts Integer values into DateTime values
		/// </summary>
		/// <param name="value">Value to transform</param>
		public static DateTime ToDateTime(this long value)
		{
			// Only the low 32 bits are kept, so 4294967296 becomes 0 and maps to the zero-tick
			// date.
			return ToDateTime((uint)value);
		}

		/// <summary>
		/// Converts Integer values into DateTime values
		/// </summary>
		/// <param name="value">Value to transform</param>
		public static DateTime ToDateTime(this ulong value)
		{
			return ToDateTime((uint)value);
		}

		/// <summary>
		/// Converts Integer values into DateTime values
		/// </summary>
		/// <param name="value">Value to transform</param>
		public static DateTime ToDateTime(this uint value)
		{
			DateTime dateTime;

			// Both 0 and uint.MaxValue mean no time and map to a DateTime with zero ticks,
			// DateTime.MinValue.
			if ((value == 0) || (value == uint.MaxValue))
			{
				dateTime = new DateTime(0);
			}
			else
			{
				// The value counts seconds from the ValueUtilities.TicksUntil2000 base. uint times
				// a long tick count is computed in long; even uint.MaxValue * TicksPerSecond,
				// about 4.3e16, stays far below long.MaxValue. Example: 3600 is one hour after the
				// base.
				dateTime = new DateTime(ValueUtilities.TicksUntil2000 + (value * TimeSpan.TicksPerSecond));
				// A result at or beyond TicksUntil2100 throws, even though the input is a valid
				// uint.
				if (dateTime.Ticks >= ValueUtilities.TicksUntil2100)
				{
					throw new ArgumentOutOfRangeException("value", value, "Value not in 21th century");
				}
			}

			return dateTime;
		}

		/// <summary>
		/// Converts DateTime values into integer values
		/// </summary>
		/// <param name="value">Value to transform</param>
		public static uint ToUInt32(this DateTime value)
		{
			uint seconds;

			// Zero ticks maps back to 0, mirroring ToDateTime.
			if (value.Ticks == 0)
			{
				seconds = 0;
			}
			else
			{
				long ticks = value.Ticks;
				// A value shorter than one day is taken as a plain duration and converted without
				// subtracting the base: 90 seconds' worth of ticks gives 90. A longer value must
				// lie from TicksUntil2000 inclusive to TicksUntil2100 exclusive and is counted
				// from TicksUntil2000.
				if (ticks >= TimeSpan.TicksPerDay)
				{
					if ((ticks < ValueUtilities.TicksUntil2000) || (ticks >= ValueUtilities.TicksUntil2100))
					{
						throw new ArgumentOutOfRangeException("value", value, "Value not in 21th century");
					}
					ticks -= ValueUtilities.TicksUntil2000;
				}

				// Integer division drops any ticks below a whole second.
				seconds = (uint)(ticks / TimeSpan.TicksPerSecond);
			}

			return seconds;
		}

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static sbyte ToSByte(this double value, int decimals = 0) { return ToSByte(value, decimals, true); }

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static byte ToByte(this double value, int decimals = 0) { return ToByte(value, decimals, true); }

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static short ToInt16(this double value, int decimals = 0) { return ToInt16(value, decimals, true); }

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static ushort ToUInt16(this double value, int decimals = 0) { return ToUInt16(value, decimals, true); }

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static int ToInt32(this double value, int decimals = 0) { return ToInt32(value, decimals, true); }

		/// <summary>
		/// Scales and converts decimal values into integer values, with saturation
		/// </summary>
		public static uint ToUInt32(this double value, int decimals = 0) { return ToUInt32(value, decimals, true); }

		/// <summary>
		/// Seconds from start to end
		/// </summary>
		public static double GetTimeSpan(this DateTime start, DateTime end)
		{
			// Negative when end is before start.
			return (end - start).TotalSeconds;
		}
	}
}
