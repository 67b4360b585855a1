/*
 * Instance codes 0x00, 0x07 and 0x04, each with a Description string named after the member.
 */
using System.ComponentModel;

namespace MelriNo.Dranerel.Device.ZbeP1
{
public enum InstanceEnum
{
	[Description("InstanceEnum_Unknown")]
	Unknown=0x00,

	[Description("InstanceEnum_Reserved")]
	Reserverd=0x07,

	[Description("InstanceEnum_Application")]
	Application=0x04
}
}
