using System;
using System.IO.Ports;
using MelriNo.Io;
using System.Security.Principal;

namespace MelriNo.Dranerel.Device.Firmware
{
    /// <summary>
    /// Class for firmware upodate manager.
    /// </summary>
    /// <creation>13.11.2007</creation><change>15.11.2007</change>
    public class FirmwareUpdateManagerClass
    {
        private FirmwareUpdateFileClass firmwareUpdateFile;
        private bool identificationRead;
        private BinaryDataClass binaryDataForVerify = new BinaryDataClass();         

        /// <summary>
        /// Enumeration to declare the directions.
        /// </summary>
        /// <creation>15.11.2007</creation>   <change date="15.11.2007">Created</change>
        public enum DirectionEnum
        {
            /// <summary>
            /// The value is written as a UInt16 by WriteMemoryAreaSelectionToBuffer. ForVerifying
            /// shares 0 with Download, and ForTransmit shares 1 with Upload.
            /// </summary>
            Download = 0,
            Upload,
            ForVerifying = Download,
            ForTransmit = Upload,
        };

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <creation>13.11.2007</creation><change date="15.11.2007</change>
        public FirmwareUpdateManagerClass()
        {
            // The new file object has an empty DeviceId, so UpdateIsPosible reports no file loaded
            // until one is loaded.
            this.firmwareUpdateFile = new FirmwareUpdateFileClass();

            this.SelectedSegment = 0;
            this.identificationRead = false;
        }

        /// <summary>
        /// Gets the firmware update file.
        /// </summary>
        /// <value>The firmware update file.</value>
        /// <creation>15.11.2007</creation> <change date="15.11.2007,15.11.2007" />
        public FirmwareUpdateFileClass FirmwareUpdateFile
        {
            get { return firmwareUpdateFile; }
        }
        /// <summary>
        /// Gets the binary data for verify.
        /// </summary>
        /// <value>The binary data for verify.</value>
        /// <creation>15.11.2007</creation>
        public BinaryDataClass BinaryDataForVerify
        {
            get { return binaryDataForVerify; }
        }
        /// <summary>
        /// Gets ProcedureId.
        /// </summary> 
        /// <creation>13.11.2007</creation><change date="13.11.2007,13.11.2007</change>
        public ushort ProcedureId { get; private set; }
        /// <summary>
        /// Gets PlatformId.
        /// </summary> 
        /// <creation>13.11.2007</creation><change date="13.11.2007,13.11.2007</change>
        public ushort PlatformId { get; private set; }
        /// <summary>
        /// Gets SegmentCount.
        /// </summary> 
        /// <creation>13.11.2007</creation><change date="13.11.2007,13.11.2007</change>
        public int SegmentCount { get; private set; }
        /// <summary>
        /// Gets or sets SelectedSegment.
        /// </summary> 
        /// <creation>13.11.2007</creation><change date="13.11.2007,13.11.2007</change>
        public ushort SelectedSegment { get; set; }

        /// <summary>
        /// Method to read data out of a memory area to the data buffer.
        /// </summary>
        /// <param name="reader">The access method to the (sys-Memory) data buffer.</param>
        /// <creation>15.11.2007</creation>   <change date="15.11.2007">Created</change>
        /// <changed>22.01.08, Method set to public</changed>
        public void ReadIdentificationFromBuffer(BufferReaderClass reader)
        {
            // The buffer layout is procedure id, then platform id, each a UInt16.
            ProcedureId = reader.ReadUInt16();
            PlatformId = reader.ReadUInt16();

            // SegmentCount must equal the number of segments in the update file, or
            // UpdateIsPosible rejects it.
            if (ProcedureId == 2) // for Backup methode two segments are needed
            {
                SegmentCount = 2;
            }
            else
            {
                SegmentCount = 1;
            }

            identificationRead = true;
        }

        /// <summary>
        /// Method to write enable data to sys-memory.
        /// </summary>
        /// <param name="writer">The access methode to the data buffer.</param>
        /// <creation>15.11.2007</creation>   <change date="15.11.2007">Created</change>
        public void WriteEnableToBuffer(BufferWriterClass writer)
        {
            if (ProcedureId == 3)
            {
                // Procedure 3 sends "Upd" with a short length prefix, then the procedure and
                // platform ids as UInt16 values.
                writer.WriteString("Upd", StringStreamingEnum.PrefixedShortLengthNoEnding, 4);
                writer.WriteUInt16(ProcedureId);
                writer.WriteUInt16(PlatformId);
            }
            else
            {
                // Example: procedure 4 on platform 7 sends "Enable Update 4:7".
                String enableText = String.Format("Enable Update {0}:{1}", ProcedureId, PlatformId);
                writer.WriteString(enableText, StringStreamingEnum.PrefixedByteLengthWithEnding, enableText.Length);
            }
        }

        /// <summary>
        /// Method to write activate data to sys-memory.
        /// </summary>
        /// <param name="writer">The access methode to the data buffer.</param>
        /// <creation>15.11.2007</creation>   <change date="15.11.2007">Created</change>
        public void WriteActivationToBuffer(BufferWriterClass writer)
        {
            if (ProcedureId == 3)
            {
                WindowsPrincipal windowsPrinicpal = new WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());

                // The trailing \0 is part of the string itself. With NoEnding it is written only
                // because it counts in the length.
                String userNoAndPc = String.Format("TgOkDatum:{0}\r\nUserName:{1}\r\nPcName:{2}\r\n\0", DateTime.Now.Format(), windowsPrinicpal.Identity.Name, Environment.MachineName);

                writer.WriteString(userNoAndPc, StringStreamingEnum.PrefixedShortLengthNoEnding, userNoAndPc.Length);
            }
            else
            {
                String enableText = String.Format("Activate Update");
                writer.WriteString(enableText, StringStreamingEnum.PrefixedByteLengthWithEnding, enableText.Length);
            }
        }

        /// <summary>
        /// Method to write memory area selection to sys-memory.
        /// </summary>
        /// <param name="writer">The access methode to the data buffer.</param>
        /// <param name="memoryAreaNumber">Gets the memory area number/segment of the device.</param>
        /// <param name="direction">Gets the direction for transfer.</param>
        /// <param name="size">Gets the number of bytes the memory area is.</param>
        /// <creation>15.11.2007</creation>   <change date="15.11.2007">Created</change>
        public void WriteMemoryAreaSelectionToBuffer(BufferWriterClass writer, ushort memoryAreaNumber, DirectionEnum direction, uint size)
        {
            // The layout is area number (UInt16), direction (UInt16) and size (UInt32), 8 bytes in
            // all.
            writer.WriteUInt16(memoryAreaNumber);
            writer.WriteUInt16((ushort)direction);
            writer.WriteUInt32(size);
        }

        /// <summary>
        /// Method to use before start of update process.
        /// </summary>
        /// <returns>True or false and error message if failed.</returns>
        /// <creation>15.11.2007</creation>   <change date="20.11.2007">Modified error treatment</change>
        public ResultClass UpdateIsPosible()
        {
            // Each later check runs only while result still evaluates true.
            ResultClass result = true;

            // Clear sets DeviceId to "", which is taken here as no file loaded.
            if (this.firmwareUpdateFile.DeviceId == "")
            {
                result.ErrorMessage = Texts.FwErrNoFileLoaded;
            }
            if (result && !this.identificationRead)
            {
                result.ErrorMessage = Texts.FwErrNotIdentified;
            }

            // A device reporting platform 0 skips the platform and procedure comparison. The
            // segment count is still checked.
            if ( result && PlatformId != 0 )
            {

                if ( PlatformId != this.firmwareUpdateFile.PlatformId )
                {
                    result.ErrorMessage =
                        Texts.FwErrFileNotMatchDevice + "\r\n\r\n" +
                        String.Format(Texts.FwErrDetailsPlatformNotMatch, PlatformId, this.firmwareUpdateFile.PlatformId);
                }
                else if( ProcedureId != this.firmwareUpdateFile.ProcedureId )
                {
                    result.ErrorMessage = 
                        Texts.FwErrFileNotMatchDevice + "\r\n\r\n" +
                        String.Format(Texts.FwErrDetailsProcedureIdNotMatch, ProcedureId, this.firmwareUpdateFile.ProcedureId); 
                }
            }

            if( result && SegmentCount != this.firmwareUpdateFile.GetBinaryDataCount() )
            {
                result.ErrorMessage = 
                    Texts.FwErrFileNotMatchDevice + "\r\n\r\n" +
                    String.Format(Texts.FwErrDetailsSegmentCount, SegmentCount, this.firmwareUpdateFile.GetBinaryDataCount());
            }

            return result;
        }

        /// <summary>
        /// Method to verify whether the result is true or not.
        /// </summary>
        /// <param name="memoryAreaNumber">The source for the source data.</param>
        /// <returns>True or error message.</returns>
        /// <creation>15.11.2007</creation>
        public ResultClass VerifyData(ushort memoryAreaNumber)
        {
            ResultClass result = true;

            // memoryAreaNumber indexes the file's segment list, so a value at or beyond the
            // segment count throws. BinaryDataForVerify must already hold the data read back from
            // the device.
            if (!firmwareUpdateFile.GetBinarayDataList()[memoryAreaNumber].IsContentEqual(this.BinaryDataForVerify))
            {
                result.ErrorMessage = Texts.FwErrVerify;
            }
            return result;
        }

        /// <summary>
        /// Gets the validaton tag.
        /// </summary>
        /// <value>The validaton tag.</value>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public uint ValidatonTag { get; private set; }
        /// <summary>
        /// Gets the additional bootloader informations.
        /// </summary>
        /// <value>The additional bootloader informations.</value>
        /// <creation>20.11.2007</creation> <change date="20.11.2007,20.11.2007" />
        public String AdditionalBootloaderInformations { get; private set; }


        /// <summary>
        /// Method to read bootloader informations out of a memory area to the data buffer.
        /// </summary>
        /// <param name="reader">The access method to the (identification) data buffer.</param>
        /// <creation>20.11.2007</creation>   <change date="20.11.2007">Created</change>
        public void ReadBootloaderInformationsFromBuffer(BufferReaderClass reader)
        {
            // The whole remaining buffer is read as one string. It needs at least 4 characters, or
            // the loop below throws.
            String buffer = reader.ReadString(StringStreamingEnum.PrefixedByteLengthWithEnding, reader.UnreadBytes);

            ValidatonTag = 0;
            for (int i = 0; i < 4; i++)
            {
                // The first four characters form the tag low byte first. For example, 0x01, 0x02,
                // 0x03 and 0x04 give 0x04030201.
                ValidatonTag += (uint)(buffer[i]) << (i * 8);
            }

            // With exactly 4 characters this is "".
            AdditionalBootloaderInformations = buffer.Substring(4);
        }
    }
}
