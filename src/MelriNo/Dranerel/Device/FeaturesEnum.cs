/*
 * Flags that can be combined, each feature owning one bit from 0x01 to 0x200000. Two members are
 * marked Obsolete only as warnings, and the last three names are aliases for existing bits, so
 * they add none.
 */
using System;

namespace MelriNo.Dranerel.Device
{
[Flags]
public enum FeaturesEnum
{
	None=0x00,
	Texts=0x01,
	Dialogs=0x02,
	MinMaxReset=0x04,
	LogFiles=0x08,

    [Obsolete("Stellt Abwärtskompatibilität sicher.", false)]
	HMG3000Compatible=0x10,

    [Obsolete("Stellt Abwärtskompatibilität sicher.", false)]
    SevenSegmentMode=0x20,
	ConfigGroups=0x40,
	Commands=0x80,
	PassThroughMode=0x100,
	ConfigFiles=0x200,
	Constellation=0x400,
	TextMail=0x800,
	ExtendedFeatures=0x1000,
	InputValues=0x2000,
	ReservedBit14=0x4000,
	ReservedBit15=0x8000,
	Time=0x10000,
	Progress=0x20000,
	DeleteAllFiles=0x40000,
	LongChannelNames=0x80000,
	FirmwareUpdate=0x100000,
	CmProgram=0x200000,

	SectionForms=Dialogs,
	Command=Commands,
	MeasuredValueManipulation=MinMaxReset
}
}
