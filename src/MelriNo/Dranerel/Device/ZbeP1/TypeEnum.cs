/*
 * Type codes 0x00 to 0x03 with Description strings named after each member; 0x00 is Reserved.
 */
using System.ComponentModel;

namespace MelriNo.Dranerel.Device.ZbeP1
{
public enum TypeEnum
{
	[Description("TypeEnum_Reserved")]
	Reserved=0x00,

	[Description("TypeEnum_Notification")]
	Notification=0x01,

	[Description("TypeEnum_Warning")]
	Warning=0x02,

	[Description("TypeEnum_Error")]
	Error=0x03
}
}
