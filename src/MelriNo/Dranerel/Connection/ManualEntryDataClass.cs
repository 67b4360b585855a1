/*
 * Holds one manually entered command (an address character, a number byte and a data string with
 * its bytes) and turns the text fields into bytes. The constructor, ReadFromXml and
 * ReadFromApplicationSettings all fill the same fields and then call ConvertData. ConvertData
 * parses NumberAsString into Number and DataString into DataList, as hex pairs or space-separated
 * decimals depending on AsHex. The outcome is stored in ConversionSuccessful.
 * GetPropertiesAsStringArray and ToString render the result, while the XML and settings writers
 * store Number, not NumberAsString.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MelriNo.Io;

namespace MelriNo.Dranerel.Connection
{
    public class ManualEntryDataClass
    {
        public char Address { get; private set; }
        public byte Number { get; private set; }
        public string NumberAsString { get; private set; }
        public string DataString { get; private set; }
        public string Description { get; private set; }
        public bool AsHex { get; private set; }
        /// <summary>
        /// Outcome of the last ConvertData run; the handler keeps only entries where this tests
        /// true.
        /// </summary>
        public ResultClass ConversionSuccessful { get; private set; }

    public ManualEntryDataClass(char address, string number, string dataString, bool asHex, string description)
    {
        Address=address;
        NumberAsString=number;
        DataString=dataString;
        AsHex=asHex;
        Description=description;

        ConversionSuccessful=ConvertData();
        }

    /// <summary>
    /// Leaves every property unset, so one of the ReadFrom methods must be called before the entry
    /// is used.
    /// </summary>
    public ManualEntryDataClass()
    {
        }

    public string[] GetPropertiesAsStringArray()
    {
        // Five columns: address, number, raw data text, number format, description.
        string[] lvi=new string[5];

        lvi[0]=Address.ToString();
        lvi[1]=Number.Format();
        lvi[2]=DataString;

        string s="";
        // The format column stays empty when the data string yielded no bytes.
        if(DataList.Count>0)
        {
            if(AsHex) s=Texts.Hex; else s=Texts.Dez;
            }
        else
        {
            s="";
            }

        lvi[3]=s;
        lvi[4]=Description;

        return lvi;
        }

    /// <summary>
    /// The data conversion runs even when the number fails to parse, so DataList is still filled. A
    /// number failure then wins over the data result, and Number keeps its previous value.
    /// </summary>
    ResultClass ConvertData()
    {
        ResultClass result,numberResult;
        byte b;

        if((numberResult=NumberAsString.TryParseByte(out b)))
        {
            Number=b;
            }

        if(AsHex) result=ConvertHexData();else result=ConvertDezData();

        if(numberResult) return result;
        return numberResult;
        }

    ResultClass ConvertHexData()
    {
        ResultClass result=new ResultClass();
        string s,p;

        p=DataString;
        DataList.Clear();

        // All spaces are removed first, so "0x1A 2B" becomes "0x1A2B". It is then read as the
        // pairs "0x" (skipped), "1A" and "2B", giving the bytes 0x1A and 0x2B.
        p=p.Trim();
        p=p.Replace(" ","");

        byte b=0;

        while(p!="")
            {
            if(p.Length>=2)
                {
                s=p.Substring(0,2);
                p=p.Substring(2,p.Length-2);

                // The "0x" prefix is recognised only when it lines up with an even character
                // position.
                if(s=="0x") continue;

                if((result=s.TryParseByte(out b,true)))
                    {
                    DataList.Add(b);
                    continue;
                    }
                // Stops at the first pair that fails to parse; bytes added before it stay in
                // DataList.
                return result;
                }
            else
                {
                // An odd character is left over, for example the "F" in "1AF". The error text is
                // set and the loop ends on the next pass.
                result.ErrorMessage=Texts.HexConverterError;
                p="";
                }
            }
        return result;
        }

    ResultClass ConvertDezData()
    {
        ResultClass result=new ResultClass();
        string s,p;

        p=DataString;
        DataList.Clear();

        p=p.Trim();

        while(p!="")
            {
            // Tokens are split on single spaces only. "10  200" yields "10", an empty token and
            // "200"; the empty token is skipped below.
            int i=p.IndexOf(' ');

            if(i==-1)
                {
                s=p;
                p="";
                }
            else
                {
                s=p.Substring(0,i);
                p=p.Substring(i+1,p.Length-i-1);
                }

            byte b;

            if(s=="") continue;

            if((result=s.TryParseByte(out b)))
                {
                DataList.Add(b);
                continue;
                }
            return result;
            }
        return result;
        }

    public void ReadFromXml(MelriNo.Io.XmlReaderClass reader)
    {
        reader.ReadStartElement("ManualData");

        // Elements are read in the order WriteToXml writes them.
        Address=(char)reader.ReadByteElement("Address");
        Number=reader.ReadByteElement("Number");
        // NumberAsString is rebuilt from the stored byte so that ConvertData can parse it again.
        NumberAsString=Number.ToString();
        DataString=reader.ReadStringElement("DataString");
        AsHex=reader.ReadBooleanElement("AsHex");
        Description=reader.ReadStringElement("Description");

        reader.ReadEndElement();

        ConversionSuccessful=ConvertData();
        }

    public void WriteToXml(XmlWriterClass writer)
    {
        writer.WriteStartElement("ManualData");

        writer.WriteByteElement("Address", (byte)Address);
        writer.WriteByteElement("Number", Number);
        writer.WriteStringElement("DataString", DataString);
        writer.WriteBooleanElement("AsHex", AsHex);
        writer.WriteStringElement("Description", Description);

        writer.WriteEndElement();
        }

    public void WriteToApplicationSettings(string prefix)
    {
        // Keys are the prefix plus the field name, so prefix "0" gives "0Address", "0Number" and
        // so on.
        ApplicationSettings.Ini.WriteByte(prefix+"Address", (byte)Address);
        ApplicationSettings.Ini.WriteByte(prefix+"Number", Number);
        ApplicationSettings.Ini.WriteString(prefix+"DataString", DataString);
        ApplicationSettings.Ini.WriteBoolean(prefix+"AsHex", AsHex);
        ApplicationSettings.Ini.WriteString(prefix+"Description", Description);
        }

    public void ReadFromApplicationSettings(string prefix)
    {
        Address=(char)ApplicationSettings.Ini.ReadByte(prefix+"Address", 0);
        Number=ApplicationSettings.Ini.ReadByte(prefix+"Number", 0);
        NumberAsString=Number.ToString();
        DataString=ApplicationSettings.Ini.ReadString(prefix+"DataString", "");
        // A missing AsHex key defaults to hex.
        AsHex=ApplicationSettings.Ini.ReadBoolean(prefix+"AsHex", true);
        Description=ApplicationSettings.Ini.ReadString(prefix+"Description", "");

        ConversionSuccessful=ConvertData();
        }

    /// <summary>
    /// Cleared and refilled by each conversion, so it always reflects the latest DataString.
    /// </summary>
    public List<byte> DataList=new List<byte>();

    public override string ToString()
    {
        string s;

        s="";
        s+=Address.ToString();
        s+=" ";

        // Number and each data byte are padded to width 3 so that entries line up in columns.
        s+=Number.ToString().PadLeft(3);

        for(int i=0; i<DataList.Count; i++)
            {
            s+=" ";
            s+=DataList[i].Format(AsHex).PadLeft(3);
            }

        if(DataList.Count>0)
            {
            if(AsHex) s+=Texts.HexExtension; else s+=Texts.DezExtension;
            }

        s+=" ";
        s+=Description;

        return s;
        }
    }
}
