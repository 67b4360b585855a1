using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Dranerel.Device;

namespace MelriNo
{
  /// <summary>
  ///   Extensions for <see cref="ChannelDataTypeEnum"/>
  /// </summary>
  public static class DataTypeExtension
  {
    /// <summary>
    ///   Gets the bytecount of a <see cref="ChannelDataTypeEnum"/> value
    /// </summary>
    /// <param name="dataType">The <see cref="ChannelDataTypeEnum"/> value</param>
    public static int Size(this ChannelDataTypeEnum dataType)
    {
      // Types not listed in the switch keep 0, so callers get a size of 0 for them.
      var s = 0;

      //width in byte of the given data type
      switch (dataType)
      {
        case ChannelDataTypeEnum.SByte: s = 1; break;
        case ChannelDataTypeEnum.Int16: s = 2; break;
        case ChannelDataTypeEnum.Int32: s = 4; break;
        case ChannelDataTypeEnum.Int64: s = 8; break;
        case ChannelDataTypeEnum.Single: s = 4; break;
        case ChannelDataTypeEnum.Double: s = 8; break;
      }

      return s;
    }

    /// <summary>
    ///   Gets the bytecount of the value of a <see cref="DialogElementEnum"/> number type, 0 for other types
    /// </summary>
    /// <param name="dataType">The <see cref="DialogElementEnum"/> value</param>
    public static int GetDataSize(this DialogElementEnum dataType)
    {
      switch (dataType)
      {
        // Signed and unsigned variants of the same width share one size.
        case DialogElementEnum.Int8: case DialogElementEnum.Uint8: return 1;
        case DialogElementEnum.Int16: case DialogElementEnum.Uint16: return 2;
        case DialogElementEnum.Int32: case DialogElementEnum.Uint32: case DialogElementEnum.Float32: return 4;
        case DialogElementEnum.Float64: return 8;
      }

      return 0;
    }

    /// <summary>
    ///   Gets the names of the features set in a <see cref="FeaturesEnum"/> value
    /// </summary>
    /// <param name="features">The <see cref="FeaturesEnum"/> value</param>
    public static IEnumerable<string> Format(this FeaturesEnum features)
    {
      // None is excluded because (features & None) == None holds for any value. Distinct drops
      // repeated names when several enum members share one value. A defined combined member is
      // listed as well when all its bits are set.
      return Enum.GetValues(typeof(FeaturesEnum)).Cast<FeaturesEnum>()
        .Where(feature => feature != FeaturesEnum.None && (features & feature) == feature)
        .Select(feature => feature.ToString()).Distinct();
    }
  }
}
