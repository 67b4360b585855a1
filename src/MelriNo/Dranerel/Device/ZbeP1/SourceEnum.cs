/*
 * Two source codes, 0x00 and 0x01, each with a Description string.
 */
using System.ComponentModel;

namespace MelriNo.Dranerel.Device.ZbeP1
{
public enum SourceEnum
{
	[Description("SourceEnum_DeviceApplication")]
	DeviceApplication=0x00,

	[Description("SourceEnum_MasterApplication")]
	MasterApplication=0x01
}
}
