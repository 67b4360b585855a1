/*
 * Single-bit file types that can be combined as flags.
 */
using System;

namespace MelriNo.Dranerel.Device
{
[Flags]
public enum FileTypesEnum
{
	None=0x0,
	Recording=0x1,
	Configuration=0x2,
	Hmg3SetupFile=0x4
}
}
