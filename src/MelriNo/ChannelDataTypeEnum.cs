/*
 * Element types for channel data, named after the .NET numeric types.
 */
namespace MelriNo {
	public enum ChannelDataTypeEnum {
		SByte,
		Int16,
		Int32,
		Int64,
		Single,
		Double
	}
}
