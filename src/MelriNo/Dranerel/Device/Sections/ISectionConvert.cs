/*
 * Plugin contract for converting one SectionManagerClass configuration into another:
 * GetAvailableConvertions lists From and To pairs of 16-bit group numbers, and Convert applies one
 * pair and returns a ResultClass.
 */
using System;
using System.Collections.Generic;

using MelriNo.Plugin;
using MelriNo.Dranerel.Device.Sections;

namespace MelriNo.Dranerel.Device.Sections
{
[PluginInterface("Section Converter Plugin")]
public interface ISectionConvert: IPlugin
{
    IList<GroupConvertionStruct> GetAvailableConvertions();

    ResultClass Convert(SectionManagerClass fromConfiguration, SectionManagerClass toConfiguration, GroupConvertionStruct convertion);
}

public struct GroupConvertionStruct
{
    public ushort From;

    public ushort To;
}
}
