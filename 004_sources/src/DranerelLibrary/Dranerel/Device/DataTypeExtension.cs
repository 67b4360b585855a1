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
  }
}
