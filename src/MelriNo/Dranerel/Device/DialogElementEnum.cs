/*
 * Dialog element kinds with explicit codes 0 to 21; Float32, DateTime and Float64 come last as 19
 * to 21.
 */
using System;

namespace MelriNo.Dranerel.Device
{
public enum DialogElementEnum
{
	Label=0,
	Link=1,
	Divider=2,

	String=3,

	Password=4,

	Int8=5,
	Int16=6,
	Int32=7,

	Uint8=8,
	Uint16=9,
	Uint32=10,

	Date=11,
	Time=12,

	Bool=13,

	List=14,
	ListItem=15,

	Commit=16,

	Timer=17,

	FlashMask=18,

	Float32 = 19,

	DateTime = 20,

	Float64 = 21
}
}
