using System;
using System.Text;
using System.IO;

namespace MelriNo.Io
{
    /// <summary>
    /// Stellt <c>BinaryData</c> zur Verfügung, die zum einen die Startadresse enthält der Daten enthält und das Array der Daten.
    /// </summary>
    public class BinaryDataClass
    {
        #region private fields

        /// <summary>
        /// Startaddress
        /// </summary>
        private uint startAddress;

        /// <summary>
        /// Binary data
        /// </summary>
        private byte[] data;

        /// <summary>
        /// Instance of Base64Class
        /// </summary>
        private Base64Class base64 = new Base64Class(Base64Enum.MinusUnderscore);
        #endregion private fields

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:MelriNo.Io.BinaryDataClass"/>-klass.
        /// </summary>
        public BinaryDataClass() : base()
        {
        }
        #endregion public constructors

        #region public properties

        /// <summary>
        /// Gets or sets the start address.
        /// </summary>
        /// <value>
        /// The start address.
        /// </value>
        public uint StartAddress
        {
            get
            {
                return startAddress;
            }
            set
            {
                startAddress = value;
            }
        }

        /// <summary>
        /// Gets the end address.
        /// </summary>
        /// <value>
        /// The end address.
        /// </value>
        public uint EndAddress
        {
            get
            {
                // Exclusive end, one past the last byte: 0x1000 with 16 bytes gives 0x1010. The
                // sum is a long and the cast wraps: 0xFFFFFFF0 with 32 bytes gives 0x10.
                return (uint)(StartAddress + Size);
            }
        }

        /// <summary>
        /// Gets the size of the data.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public int Size
        {
            get
            {
                return this.GetSize();
            }
        }

        /// <summary>
        /// Gets the size method.
        /// </summary>
        /// <returns>Size.</returns>
        private int GetSize()
        {
            // A null array counts as size 0, so Size and EndAddress work before any load.
            int result = 0;

            if (data != null)
            {
                result = data.Length;
            }
            return result;
        }
        #endregion public properties

        #region public methods

        /// <summary>
        /// Loads from intel hex.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="startAddress">The start address.</param>
        /// <param name="size">The size.</param>
        /// <param name="emptyState">State of the empty.</param>
        /// <returns>
        /// Result class.
        /// If <see cref="ResultClass"/> equals TRUE then the file is loaded successfully, otherwise has ResultClass got an error message and 
        /// the optional a additional information.
        /// </returns>
        public ResultClass LoadFromIntelHex(PathClass filePath, uint startAddress, int size, byte emptyState)
        {
            // A missing file or a FormatException from the converter gives an error message, not
            // an exception; other exceptions propagate after the reader is closed.
            StreamReader sr = null;
            ResultClass Result = true;

            if (FileUtilities.Exists(filePath))
            {
                sr = new StreamReader(filePath, Encoding.ASCII);

                try
                {
                    // The start address is stored before parsing, so after a FormatException
                    // StartAddress is new while the data stays as it was.
                    this.startAddress = startAddress;

                    try
                    {
                        this.data = IntelHexConverter.ToByteArray(sr, startAddress, size, emptyState);
                    }
                    catch (FormatException fxcp)
                    {
                        Result.ErrorMessage = fxcp.Message;

                        if (fxcp.InnerException != null)
                        {
                            Result.Details = fxcp.InnerException.Message;
                        }
                    }
                }
                finally
                {
                    sr.Close();
                }
            }
            else
            {
                // Missing file: start address and data are left unchanged.
                Result.ErrorMessage = String.Format(Texts.BinaryDataFileNotFound, filePath);
            }
            return Result;
        }

        /// <summary>
        /// Qll die Binaerdaten laden
        /// </summary>
        /// <param name="filePath">
        /// Dateipfad der Binaerdatei
        /// </param>
        /// <param name="startAddress">
        /// Startadresse an der die Daten im Buffer geladen werden sollen
        /// </param>
        /// <returns>
        /// Ergebnis- oder Fehlermeldung
        /// </returns>
        public ResultClass LoadFromBin(PathClass filePath, uint startAddress)
        {
            ResultClass Result = true;

            if (FileUtilities.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                try
                {
                    // The whole file becomes the data, byte for byte, starting at startAddress; an
                    // empty file gives Size 0.
                    this.startAddress = startAddress;

                    BinaryReader br = new BinaryReader(fs);
                    long length = br.BaseStream.Length;

                    data = new byte[length];

                    for (int i=0; i<length; i++)
                    {
                        data[i] = br.ReadByte();
                    }
                }
                finally
                {
                    fs.Close();
                }
            }
            else
            {
                Result.ErrorMessage = String.Format(Texts.BinaryDataFileNotFound, filePath);
            }
            return Result;
        }

        /// <summary>
        /// Saves to bin.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public ResultClass SaveToBin(PathClass filePath)
        {
            // Nothing is written unless CheckData passes, so no file is created for empty data.
            ResultClass Result = CheckData();
            if (Result)
            {
                // FileMode.Create replaces an existing file.
                BinaryWriter bw = new BinaryWriter( new FileStream(filePath, FileMode.Create) );

                try
                {
                    bw.Write( this.data ); 
                }
                finally
                {
                    bw.Close();
                }
            }
            return Result;
        }

        /// <summary>
        /// Saves to intel hex.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public ResultClass SaveToIntelHex(PathClass filePath)
        {
            ResultClass Result = CheckData();
            if (Result)
            {
                // append false overwrites an existing file; the record text is ASCII.
                StreamWriter sw = new StreamWriter(filePath, false, Encoding.ASCII);
                             
                try
                {
                    IntelHexConverter.FromByteArray(this.data, this.startAddress, sw);
                }
                finally
                {
                    sw.Close();
                }
            }
            return Result;
        }

        /// <summary>
        /// Saves to s record.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public ResultClass SaveToSRecord(PathClass filePath)
        {
            // Same checks and overwrite rule as SaveToIntelHex, written as S-records.
            ResultClass Result = CheckData();
            if (Result)
            {
                StreamWriter sw = new StreamWriter(filePath, false, Encoding.ASCII);

                try
                {
                    MotorolaSRecordConverter.FromByteArray(this.data, this.startAddress, sw);
                }
                finally
                {
                    sw.Close();
                }
            }
            return Result;
        }

        /// <summary>
        /// Converts binary data to base 64.
        /// </summary>
        /// <returns>String in base 64.</returns>
        public string ToBase64()
        {
            // Uses the minus/underscore alphabet; FromBase64 decodes with the same one.
            return this.base64.Encode(this.data, 0, this.Size);
        }

         /// <summary>
         /// Converts a base64 string to binary data.
         /// </summary>
         /// <param name="base64str">base64 string.</param>
        public void FromBase64(string base64str)
        {
            // This overload resets StartAddress to 0.
            this.FromBase64(base64str, 0);
        }

        /// <summary>
        /// Converts a base64 string to binary data.
        /// </summary>
        /// <param name="base64str">base64 string.</param>
        /// <param name="startAddress">Start Address.</param>
        public void FromBase64(string base64str, uint startAddress)
        {
            this.startAddress = startAddress;
            this.data = this.base64.Decode(base64str);
        }

        /// <summary>
        /// Gets the CRC from address.
        /// </summary>
        /// <param name="address">Address.</param>
        /// <exception cref="ArgumentOutOfRangeException"> if the address is out of range.</exception>
        /// <returns></returns>
        public ushort GetCrc(uint address)
        {
            // Reads the 16-bit value at address and the next byte in BitConverter's machine byte
            // order: bytes 0x34 0x12 give 0x1234 on little-endian systems.
            if (address < this.StartAddress || address + 1 > this.EndAddress)
            {
                throw new System.ArgumentOutOfRangeException("address", "address out of range");
            }

            int offset = (int)(address - StartAddress);
            return BitConverter.ToUInt16(this.data, offset);
        }
        

        /// <summary>
        /// Berechnung der Prüfsumme fuer das Bereich von startAddress bis endAddress.
        /// BinaryData.StartAddress.BinaryData.Length == endAddress
        /// </summary>
        /// <param name="startAddress">Startadresse des zu pruefenden Bereiches.</param>
        /// <param name="endAddress">Endadresse des zu pruefenden Bereiches.</param>
        /// <returns></returns>
        public ushort CalcCrc(uint startAddress, uint endAddress)
        {
            // endAddress is exclusive and may equal EndAddress: 0x1000 to 0x1010 covers 16 bytes.
            // An empty range is rejected.
            if (startAddress < this.StartAddress || startAddress > this.EndAddress)
            {
                throw new System.ArgumentOutOfRangeException("startAddress", "start address out of range");
            }

            if (endAddress < this.StartAddress || endAddress > this.EndAddress)
            {
                throw new System.ArgumentOutOfRangeException("endAddress", "end address out of range");
            }

            if (startAddress >= endAddress)
            {
                throw new System.ArgumentException("start address greater equal then end address");
            }

            uint offset = startAddress - this.StartAddress;
            int length = (int)(endAddress - startAddress);

            // A fresh Crc16Class per call, so no state carries over between ranges.
            Crc16Class Crc = new Crc16Class();

            for (int i=(int)offset; i<(int)offset + length; i++)
            {
                Crc.UpdateByte(this.data[i]);
            }
         
            return Crc.Value;
        }

        /// <summary>
        /// Ruft den Datenwert, der mittels eines zeilenbasierten <see cref="Int32">Index</see> 
        /// in das zugrundeliegende Array angegebenen wird ab. Legt den Array-Element-Wert am angegebenen Array-Index fest
        /// im <see cref="BinaryDataClass">BinaryDataClass</see>.
        /// </summary>
        /// <param name="index">Array-Index</param>
        /// <exception cref="ArgumentOutOfRangeException"> if the address is out of range.</exception>
        /// <returns>Array-Element am Index.</returns>
        public byte this[int index]
        {
            get
            {
                // index is an offset into the data, not an address; with Size 0 every non-negative
                // index is rejected.
                if (index >= Size)
                {
                    throw new System.ArgumentOutOfRangeException("index", "index out of range");
                }
                return data[index];
            }
            set
            {
                if (index >= Size)
                {
                    throw new System.ArgumentOutOfRangeException("index", "index out of range");
                }
                data[index] = value;
            }
        }

        /// <summary>
        /// Checks if the object is equal to this instance.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns></returns>
        public bool IsContentEqual(object obj)
        {
            // Each check runs only while flag is true, so data is never dereferenced when obj is
            // null or of another type.
            bool flag = true;

            if (obj == null)
            {
                flag = false;
            }

            BinaryDataClass data = obj as BinaryDataClass;
            if (flag && data == null)
            {
                flag = false;
            }

            if (flag && this.startAddress != data.startAddress)
            {
                flag = false;
            }

            if (flag && this.Size != data.Size)
            {
                flag = false;
            }

            // Two instances with no data and the same start address compare equal.
            if (flag)
            {
                for (int i = 0; i < this.Size; i++)
                {
                    if (this[i] != data[i])
                    {
                        flag = false;
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Checks if the data is ok.
        /// </summary>
        /// <returns></returns>
        private ResultClass CheckData()
        {
            ResultClass Result = true;

            // Null and empty data both fail with the same message.
            if (this.data == null)
            {
                Result.ErrorMessage = Texts.BinaryDataErrorNoData;
            }
            else if (data.Length == 0)
            {
                Result.ErrorMessage = Texts.BinaryDataErrorNoData;
            }
            else if (this.startAddress + data.Length > UInt32.MaxValue)
            {
                // Reached when the sum, a long, exceeds UInt32.MaxValue: the exclusive end must
                // fit a uint, so the last byte can sit at 0xFFFFFFFE at most.
                Result.ErrorMessage = Texts.BinaryDataErrorTooMuchData;
                Result.Details = String.Format(Texts.BinaryDataStartaddress + ": 0x{0:X08} " + Texts.BinaryDataDataCount + ": 0x{1:X08}", startAddress, this.data.Length);
            }
            return Result;
        }

        /// <summary>
        /// Schreiben der Daten in den zugrundeliegenden BufferWriter.
        /// </summary>
        /// <param name="writer">BufferWriter</param>
        public void WriteToBuffer(BufferWriterClass writer)
        {
            // Writes only the bytes; the start address is not stored in the buffer.
            writer.WriteData(this.data, 0, this.Size);
        }

        /// <summary>
        /// Liest die Daten aus dem ihm zugrundeliegenden BufferReader.
        /// </summary>
        /// <param name="reader">BufferReader</param>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            // Takes every unread byte of the reader; StartAddress is left unchanged.
            this.data = reader.ReadData(reader.UnreadBytes);
        }
        #endregion public methods
    }
}
