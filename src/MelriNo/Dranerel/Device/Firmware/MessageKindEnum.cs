/*
 * Three message kinds, with None as the zero default.
 */
namespace MelriNo.Dranerel.Device.Firmware
{
	public enum MessageKindEnum
	{
		None=0,
		Info=1,
		Warning=2
	}
}
