using System;
using System.IO;

namespace MelriNo.Io
{
	public static class MotorolaSRecordConverter
	{
		/// <summary>
		/// Gibt die Anzahl Bytes je Datensatz an.
		/// </summary>
		public static int RecordByteCount
		{
			get { return recordByteCount; }
			set { SetRecordByteCount(value); }
		}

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

		public static void FromByteArray(byte[] data, uint startAddress, StreamWriter streamWriter)
		{
			int dataLength = 0;

			if (data == null)
				throw new Exception("data is null.");

			if (data.Length == 0)
				throw new Exception("data.Length is 0.");

			dataLength = data.Length;

			if ((startAddress + dataLength) > uint.MaxValue)
				throw new Exception("Too much data in byte array.");

			// Anzahl Datensätze
			ushort recordCount = 0;
			// Anzahl Bit einer Adresse für die Datensätze
			int addressSize = GetAddressSize((uint)(startAddress + dataLength));

			// Datensätze erzeugen
			for (int dataOffset = 0; dataOffset < dataLength; dataOffset += RecordByteCount)
			{
				streamWriter.WriteLine(CreateDataRecord(data, startAddress, dataOffset, addressSize));
				recordCount++;
			}

			streamWriter.WriteLine(CreateRecordCountRecord(recordCount));
			streamWriter.WriteLine(CreateEndOfBlockRecord(startAddress, addressSize));
		}

		/// <summary>
		/// Erzeugt einen Datenblock.
		/// </summary>
		/// <param name="data">Byte Elemente aus denen der Datenblock erzeugt wird.</param>
		/// <param name="startAddress">Die Start Adresse im <paramref name="data"/>-Array.</param>
		/// <param name="dataOffset">Der Index des Datenelementes im <paramref name="data"/>-Array, ab dem diese sich für den Datensatz substituieren.</param>
		/// <param name="addressSize">Gibt die Anzahl Bit an, die für die Adresse verwendet wird. Möglich sind 16, 24, 32 Bit.</param>
		/// <returns>Datensatz.</returns>
		private static string CreateDataRecord(byte[] data, uint startAddress, int dataOffset, int addressSize)
		{
			// Adress des Datenelementes im Array memoryData
			uint address = (uint)(dataOffset + startAddress);
			// Anzahl Datenelemente im Datensatz
			int byteCount = RecordByteCount;
			if (dataOffset + byteCount > data.Length)
				byteCount = data.Length - dataOffset;

			// Datensatz bestehend aus Record-Identifikationsnummer und Adresse
			string result;
			// The count byte covers address, data and checksum: 16 data bytes in S1 give 16+2+1 =
			// 0x13.
			if (addressSize == 32)
				result = string.Format("S3{0:X02}{1:X08}", (byte)(byteCount + 5), address);
			else if (addressSize == 24)
				result = string.Format("S2{0:X02}{1:X06}", (byte)(byteCount + 4), address);
			else
				result = string.Format("S1{0:X02}{1:X04}", (byte)(byteCount + 3), address);
			
			// Daten substituieren
			for (int i = 0; i < byteCount; i++)
				result = string.Format("{0}{1:X02}", result, data[dataOffset + i]);

			// CRC hinzufügen
			return AddCrc(result);
		}

		/// <summary>
		/// Erzeugt einen Record-Block.
		/// </summary>
		private static string CreateRecordCountRecord(UInt16 recordCount)
		{
			// Count 03: two bytes of record count plus checksum.
			return AddCrc(string.Format("S503{0:X04}", recordCount));
		}

		/// <summary>
		/// Erzeugt einen Block-Abschluss-Record
		/// </summary>
		/// <param name="addressSize">Gibt die Anzahl Bit an, die für die Adresse verwendet wird. Möglich sind 16, 24, 32 Bit.</param>
		private static string CreateEndOfBlockRecord(uint startAddress, int addressSize)
		{
			string record;
			// Carries startAddress with the width used by the data records: S7 has 4 address
			// bytes, S8 3, S9 2.
			if (addressSize == 32)
				record = string.Format("S705{0:X08}", startAddress);
			else if (addressSize == 24)
				record = string.Format("S804{0:X06}", startAddress);
			else
				record = string.Format("S903{0:X04}", startAddress);
			
			return AddCrc(record);
		}

		private static string AddCrc(string record)
		{
			string result = record;
			// Strings of 6 characters or fewer come back without checksum.
			if ((record != null) && (record.Length > 6))
			{

				byte checksum = 0;
				// Starts at 2 to skip the "Sx" type; one's complement of count, address and data:
				// "S9030000" gets "FC".
				for(int i = 2; i < record.Length; i += 2)
				{
					checksum += Convert.ToByte(record.Substring(i, 2), 16);
				}

				result = string.Format("{0}{1:X02}", record, (byte)~checksum);
			}
			return result;
		}
		
		private static int GetAddressSize(uint address)
		{
			int addressSize;
			// Any bit in the top byte needs 32 bits, the third byte 24; otherwise 16.
			if ((address & 0xff000000) > 0)
				addressSize = 32;
			else if ((address & 0xff0000) > 0)
				addressSize = 24;
			else
				addressSize = 16;

			return addressSize;
		}
	}
}
