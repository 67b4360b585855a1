/*
 * Mode codes 0x00 to 0x03, each with a Description string named after the enum and member.
 */
using System.ComponentModel;

namespace MelriNo.Dranerel.Device.ZbeP1
{
public enum ModeEnum
{
	[Description("ModeEnum_Reserved")]
	Reserved=0x00,

	[Description("ModeEnum_EventSingleShot")]
	EventSingleShot=0x01,

	[Description("ModeEnum_EventDisappears")]
	EventDisappears=0x02,

	[Description("ModeEnum_EventAppears")]
	EventAppears=0x03
}
}
