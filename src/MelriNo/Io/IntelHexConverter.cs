/*
 * Converts between a byte image of a memory range and Intel HEX text. ToByteArray fills a buffer
 * with an empty-state byte, then reads lines until the end-of-file record or the end of the
 * stream. Each line is validated by CheckRecord before ReadRecord applies it, and bytes outside
 * the requested address window are dropped. FromByteArray writes data records of RecordByteCount
 * bytes, inserts an extended linear address record whenever the upper 16 address bits change, and
 * ends with an end-of-file record. The static address fields carry state between helpers during
 * one conversion and are reset at its start.
 */
using System;
using System.IO;

namespace MelriNo.Io
{
	public static class IntelHexConverter
	{
		/// <summary>
		/// Gibt die Anzahl Datenbytes je Datensatz an.
		/// </summary>
		public static int RecordByteCount
		{
			get { return recordByteCount; }
			set { SetRecordByteCount(value); }
		}

		/// <summary>
		/// Base address added to each data record's 16-bit address. It is set by the last extended
		/// segment or extended linear address record.
		/// </summary>
		private static int currentDataOffset = 0;
		private static uint memoryStartAddress = 0;
		private static uint memoryEndAddress = 0;
		private static int recordByteCount = 16;	// Anzahl Datenbytes je Datensatz

		/// <summary>
		/// Setzt die Anzahl Datenbytes je Datensatz.
		/// </summary>
		/// <param name="value">Anzahl Datenbytes je Datensatz.</param>
		/// <remarks>
		/// Der Wert für <paramref name="value"/> muss grösser als 0 und 
		/// darf maximal 64 (0x40) sein.
		/// Ist dies nicht der Fall, dann wird keine Zuweisung gemacht.
		/// </remarks>
		private static void SetRecordByteCount(int value)
		{
			if ((value > 0) && (value <= 64))
				recordByteCount = value;
		}

		/// <summary>
		/// The buffer covers size bytes from startAddress. For example, startAddress 0x8000 with
		/// size 0x100 covers 0x8000 to 0x80FF, and a byte at 0x8010 lands in data[0x10].
		/// </summary>
		public static byte[] ToByteArray(StreamReader streamReader, uint startAddress, int size, byte emptyState)
		{
			// Das Array die Grösse des Speichers, der beschrieben werden soll.
			byte[] data = new byte[size];
			// Addresses that no data record covers keep emptyState.
			Fill(data, emptyState);

			memoryStartAddress = startAddress;
			memoryEndAddress = (uint)(startAddress + size);

			// Zero-based; it is reported in format errors.
			int lineNumber = 0;
			currentDataOffset = 0;
			bool eofRecordFound = false;

			while (!(streamReader.EndOfStream || eofRecordFound))
			{
				// Lower-casing keeps the hex digits parseable by Convert.ToByte and leaves the
				// colon unchanged.
				string record = streamReader.ReadLine().ToLower();
				CheckRecord(record, lineNumber);
				eofRecordFound = ReadRecord(record, data);
				lineNumber++;
			}

			return data;
		}

		/// <summary>
		/// Konvertiert das Byte-Array <paramref name="data"/> in Intel-Hex-Datensätze.
		/// </summary>
		/// <param name="data">Byte-Array</param>
		/// <param name="startAddress">32 Bit Adresse im Byte-Array der ersten Daten.</param>
		/// <param name="streamWriter">Stream zum Schreiben der generierten Datensätze.</param>
		public static void FromByteArray(byte[] data, uint startAddress, StreamWriter streamWriter)
		{
			if (data == null)
				throw new Exception("data is null.");

			if (data.Length == 0)
				throw new Exception("data.Length is 0.");

			int size = data.Length; 

			// uint plus int is evaluated as long, so the sum can exceed uint.MaxValue without
			// wrapping and the comparison can detect it.
			if ((startAddress + size) > uint.MaxValue)
				throw new Exception("Too much data in byte array.");

			memoryStartAddress = startAddress;

			ushort addressHighWord = 0x0000;

			for (int offset = 0; offset < size; offset += RecordByteCount)
			{
				// Benötigt der Adresszeiger ein zusätzlichen Extended Record?
				ushort highAddress = (ushort)(((memoryStartAddress + offset) & 0xffff0000) >> 16);
				// A high-word record is written only when the upper word is nonzero and differs
				// from the last one written. For example, startAddress 0x0001FFF0 with 16-byte
				// records gives high word 1 at offset 0 and 2 at offset 0x10, so two such records
				// appear, while addresses below 0x10000 get none.
				if ((highAddress > 0x0000) && (highAddress != addressHighWord))
				{
					addressHighWord = highAddress;
					streamWriter.WriteLine(CreateExtendedLinearAddressRecord(addressHighWord));
				}

				streamWriter.WriteLine(CreateDataRecord(data, offset));
			}

			streamWriter.WriteLine(CreateEndOfFileRecord());
		}

		/// <summary>
		/// A line must start with ':', pass the length and hex-digit check, carry a known type and
		/// have a correct checksum. Types 0x03 and 0x05 pass without further checks. Any
		/// FormatException is rethrown with the line number and the record text in its inner
		/// exception.
		/// </summary>
		private static void CheckRecord(string record, int lineNumber)
		{
			try 
			{
				if (record == null)
					throw new FormatException("Der Datensatz existiert nicht.");

				if (record.IndexOf(':') == 0)
				{
					CheckRecordLength(record);

					// The type byte is characters 7-8, after ':' at 0, the byte count at 1-2 and
					// the address at 3-6.
					byte type = Convert.ToByte(record.Substring(7, 2), 16);
					if (type == 0x00)
						CheckDataRecord(record);
					else if (type == 0x01)
						CheckEndOfFileRecord(record);
					else if (type == 0x02)
						CheckExtendedSegmentAddressRecord(record);
					else if (type == 0x04)
						CheckExtendedLinearAddressRecord(record);
					else if ((type != 0x03) && (type != 0x05))
						throw new FormatException("Ungültiger Typ im Datensatz vorhanden.");
 
					Byte byteCount = Convert.ToByte(record.Substring(1, 2), 16);
					CheckCrc(record, byteCount);
				}
				else
					throw new FormatException("Der Startcode des Datensatz ist nicht vorhanden.");
			}
			catch (FormatException e)
			{
				throw new FormatException(e.Message, new Exception(string.Format("Zeile {0}: {1}", lineNumber, record)));
			}
		}

		/// <summary>
		/// A record has 11 characters plus two per data byte: ':' is 1, count 2, address 4, type 2
		/// and checksum 2. A byte count of 0x10 therefore requires 43 characters. Every character
		/// pair after the colon must be hex.
		/// </summary>
		private static void CheckRecordLength(string record)
		{
			int recordLength = 11;

			if (record.Length < recordLength)
				throw new FormatException("Die Länge des Datensatzes muss mindestens 11 sein.");

			byte byteCount = Convert.ToByte(record.Substring(1, 2), 16);
			recordLength += byteCount * 2;

			if (record.Length != recordLength)
				throw new FormatException(string.Format("Die Länge des Datensatzes muss {0} sein.", recordLength));

			try
			{
				for (int i = 1; i < recordLength; i += 2)
				{
					Convert.ToByte(record.Substring(i, 2), 16);
				}
			}
			catch (FormatException e)
			{
				throw new FormatException("Es sind ungültige Zeichen im Datensatz vorhanden.", e);
			}
		}

		/// <summary>
		/// Adds every byte after the colon, checksum included, into a byte that wraps at 256, and a
		/// valid record sums to 0. For ":00000001FF" the bytes 00, 00, 00, 01 and FF sum to 0x100,
		/// which wraps to 0.
		/// </summary>
		private static void CheckCrc(string record, int byteCount)
		{
			byte checksum = 0;

			int recordLength = 11 + byteCount * 2;

			for (int i = 1; i < recordLength; i += 2)
			{
				checksum += Convert.ToByte(record.Substring(i, 2), 16);
			}

			if (checksum != 0)
				throw new FormatException("Die Prüfsumme des Datensatzes ist nicht korrekt.");
		}

		private static void CheckDataRecord(string record)
		{
			// Länge des Datensatzes prüfen
			// ist Teil der Methode CheckRecordLength().

			// Prüfsumme prüfen
			// ist Teil der Methode CheckCrc().
		}

		private static void CheckEndOfFileRecord(string record)
		{
			if (Convert.ToByte(record.Substring(1, 2), 16) > 0x00)
				throw new FormatException("Der Parameter Byte count im End Of File Record ist nicht 0.");

			if (Convert.ToUInt16(record.Substring(3, 4), 16) > 0x0000)
				throw new FormatException("Der Parameter Address im End Of File Record ist nicht 0.");
		}

		private static void CheckExtendedSegmentAddressRecord(string record)
		{
			if (Convert.ToByte(record.Substring(1, 2), 16) != 0x02)
				throw new FormatException("Der Parameter Byte count im Extended Segmented Address Record ist nicht 2.");

			if(Convert.ToUInt16(record.Substring(3, 4), 16) > 0x0000)
				throw new FormatException("Der Parameter Address im Extended Segmented Address Record ist nicht 0.");

			if ((Convert.ToUInt16(record.Substring(9, 4), 16) & 0x07) > 0)
				throw new FormatException("Bit0..2 im Extended Segmented Address Record müssen 0 sein.");
		}

		private static void CheckExtendedLinearAddressRecord(string record)
		{
			if (Convert.ToByte(record.Substring(1, 2), 16) != 0x02)
				throw new FormatException("Der Parameter Byte count im Extended Linear Address Record ist nicht 2.");

			if(Convert.ToUInt16(record.Substring(3, 4), 16) > 0x0000)
				throw new FormatException("Der Parameter Address im Extended Linear Address Record ist nicht 0.");
		}

		/// <summary>
		/// Liest einen Datensatz.
		/// </summary>
		/// <returns>True, für den Datensatz 'End Of File Record', False sonst.</returns>
		private static bool ReadRecord(string record, byte[] data)
		{
			bool isEOFRecord = false;

			// Types 0x03 and 0x05, which CheckRecord accepts, are ignored here.
			byte type = Convert.ToByte(record.Substring(7, 2), 16);
			if (type == 0x00)
				ReadDataRecord(record, data, currentDataOffset);
			else if (type == 0x01)
				isEOFRecord = true;
			else if (type == 0x02)
				currentDataOffset = ReadExtendedSegmentAddressRecord(record);
			else if (type == 0x04)
				currentDataOffset = ReadExtendedLinearAddressRecord(record);

			return isEOFRecord;
		}

		private static void ReadDataRecord(string record, byte[] data, int offset)
		{
			Byte byteCount = Convert.ToByte(record.Substring(1, 2), 16);
			ushort addressLowWord = Convert.ToUInt16(record.Substring(3, 4), 16);
			byte value;
			int j = 0;
			for(int i = 0; (i < byteCount * 2); i += 2)
			{
				value = Convert.ToByte(record.Substring(9 + i, 2), 16);
				// The absolute address is the offset from the last address record plus the
				// record's 16-bit address plus the byte index. Bytes outside [memoryStartAddress,
				// memoryEndAddress) are dropped without error.
				uint address = (uint)(addressLowWord + offset + j);
				
				if ((address >= memoryStartAddress) && (address < memoryEndAddress))
					data[address - memoryStartAddress] = value;
				
				j++;
			}
		}

		private static int ReadExtendedSegmentAddressRecord(string record)
		{
			// The segment value times 16, e.g. 0x1200 gives offset 0x12000.
			return Convert.ToUInt16(record.Substring(9, 4), 16) << 4;
		}

		private static int ReadExtendedLinearAddressRecord(string record)
		{
			// The upper address word moved into bits 16-31, e.g. 0x0001 gives 0x10000.
			return Convert.ToUInt16(record.Substring(9, 4), 16) << 16;
		}

		private static string CreateDataRecord(byte[] data, int offset)
		{
			// The last record carries only the remaining bytes, e.g. 20 bytes at 16 per record
			// give records of 16 and 4 bytes.
			int byteCount = RecordByteCount;
			if (offset + byteCount > data.Length)
				byteCount = data.Length - offset; 

			// Only the low 16 bits go into the record, and the cast drops the carry. So start
			// 0x0001FFF0 with offset 0x10 gives 0x0000, under the high-word record that
			// FromByteArray writes before it.
			ushort addressLowWord = (ushort)((memoryStartAddress & 0x0000ffff) + offset);

			string result = string.Format(":{0:X02}{1:X04}00", (byte)byteCount, addressLowWord);
			for (int i = 0; i < byteCount; i++)
					result = string.Format("{0}{1:X02}", result, data[i + offset]);
			
			return AddCrc(result, byteCount);
		}

		private static string CreateEndOfFileRecord()
		{
			return AddCrc(":00000001", 0);
		}

		private static string CreateExtendedLinearAddressRecord(ushort addressHighWord)
		{
			return AddCrc(string.Format(":02000004{0:X04}", addressHighWord), 2);
		}

		private static string AddCrc(string record, int byteCount)
		{
			byte checksum = 0;

			// The record is passed in without a checksum: the colon, 8 header characters and two
			// per data byte. The checksum appended is the two's complement of the byte sum, e.g.
			// ":00000001" sums to 1 and gets FF.
			int length = 9 + (byteCount * 2);

			if (record.Length != length)
				throw new Exception("Illegal record length.");

			for (int i = 1; i < length; i += 2)
			{
				checksum += Convert.ToByte(record.Substring(i, 2), 16);
			}

			return string.Format("{0}{1:X02}", record, (byte)(~checksum + 1));
		}

		private static void Fill(byte[] data, byte state)
		{
			for (int i = 0; i < data.Length; i++)
				data[i] = state;
		}
	}
}
