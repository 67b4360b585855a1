/*
 * Keeps the list of manual entries and raises ListChanged after an entry is added or removed and
 * after a full load. Entries are built through ManualEntryDataClass and only kept when their
 * conversion succeeded. The list is saved and loaded either as XML with a version check or in the
 * "ManualData" settings section. In that section each entry's keys are prefixed with its list
 * index.
 */
using System;
using System.ComponentModel;
using MelriNo.Io;

namespace MelriNo.Dranerel.Connection
{
    public class ManualEntryHandlerClass
    {
        const int VNumber=1;

        /// <summary>
        /// BindingList, so that bound controls see individual changes while ListChanged reports the
        /// overall update.
        /// </summary>
        public BindingList<ManualEntryDataClass> CommandListEntries;

    public event EventHandler ListChanged;

    protected virtual void OnListChanged()
    {
        if(ListChanged!=null)
            {
            ListChanged(this, EventArgs.Empty);
            }
        }

    public ManualEntryHandlerClass()
    {
        CommandListEntries=new BindingList<ManualEntryDataClass>();
        }

    /// <summary>
    /// An entry whose number or data fails to convert is not added; the caller gets the failing
    /// result instead.
    /// </summary>
    public ResultClass AddListItem(char address,
        string number, string dataString, bool asHex, string description)
    {
        ManualEntryDataClass m=new ManualEntryDataClass(
            address,
            number,
            dataString,
            asHex,
            description);

        if(m.ConversionSuccessful)
            {
            CommandListEntries.Add(m);
            OnListChanged();
            }

        return m.ConversionSuccessful;
        }

    public void WriteToXml(XmlWriterClass writer)
    {
        writer.WriteStartElement("ManualDataList");

        writer.WriteInt32Attribute("Version", VNumber);
        // Count tells ReadFromXml how many entry elements to read.
        writer.WriteInt32Attribute("Count", CommandListEntries.Count);

        for(int i=0; i<CommandListEntries.Count; i++)
            {
            CommandListEntries[i].WriteToXml(writer);
            }

        writer.WriteEndElement();
        }

    public void ReadFromXml(XmlReaderClass reader)
    {
        reader.ReadStartElement("ManualDataList");

        // Throws before the list is cleared, so the current entries survive a version mismatch.
        if(reader.ReadInt32Attribute("Version")!=VNumber)
            throw new UserException(Texts.ManualEntryVersionError);

        int n=reader.ReadInt32Attribute("Count");

        CommandListEntries.Clear();

        for(int i=0; i<n; i++)
            {
            ManualEntryDataClass m=new ManualEntryDataClass();

            m.ReadFromXml(reader);
            // Entries that fail conversion are dropped silently, so the loaded count can be lower
            // than Count.
            if(m.ConversionSuccessful) CommandListEntries.Add(m);
            }
        OnListChanged();
        }

    public void WriteToApplicationSettings()
    {
        ApplicationSettings.Ini.SelectSection("ManualData");

        ApplicationSettings.Ini.WriteInt32("Count", CommandListEntries.Count);

        for(int i=0; i<CommandListEntries.Count; i++)
            {
            // The loop index is the key prefix that ReadFromApplicationSettings uses to find each
            // entry again.
            CommandListEntries[i].WriteToApplicationSettings(i.ToString());
            }
        }

    public void ReadFromApplicationSettings()
    {
        CommandListEntries.Clear();

        ApplicationSettings.Ini.SelectSection("ManualData");

        int n=ApplicationSettings.Ini.ReadInt32("Count", 0);
        for(int i=0; i<n; i++)
            {
            ManualEntryDataClass m=new ManualEntryDataClass();

            m.ReadFromApplicationSettings(i.ToString());
            if(m.ConversionSuccessful) CommandListEntries.Add(m);
            }
        OnListChanged();
        }

    public void RemoveEntry(int index)
    {
        // An index outside the list throws ArgumentOutOfRangeException, and no event is raised
        // then.
        CommandListEntries.RemoveAt(index);

        OnListChanged();
        }
    }
}
