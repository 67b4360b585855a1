/*
 * Keeps a device table in memory: the list of table names, the column layout of one selected
 * table, and that table's values. It moves these between device buffers and CSV files. The
 * expected order is InitFromBuffer for the names, ReadTableInformationFromBuffer for the chosen
 * table's columns, and then ReadDataFromBuffer for its rows. After that, values can be edited,
 * validated against each column's storage type, saved to or loaded from CSV, and written back with
 * WriteDataToBuffer. Values are held as doubles per column, while on the wire they are laid out
 * row by row in each column's own type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelriNo.Io;
using System.Globalization;

namespace MelriNo.Dranerel.Device.Service
{
    public class TableManagerClass
    {
        /// <summary>
        /// Null until InitFromBuffer runs; TableCount reports 0 until then, but TableList needs the
        /// list.
        /// </summary>
        private List<string> tableNames;
        private List<string> captions = new List<string>();
        private List<byte> dataTypes = new List<byte>();
        private List<byte> decimals = new List<byte>();
        /// <summary>
        /// Indexed as values[column][row]; ReadDataFromBuffer allocates each inner array with
        /// RowCount entries.
        /// </summary>
        private double[][] values;

        public TableManagerClass()
        {
            // -1 marks that no table has been selected yet.
            CurrentSelectedTableIndex = -1;
            ColCount = 0;
            RowCount = 0;
        }

        public int CurrentSelectedTableIndex { get; private set; }
        public int TableCount
        {
            get
            {
                if (tableNames != null)
                {
                    return tableNames.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        public string GetTableName(int index)
        {
            // Valid indexes are 0 to TableCount - 1, so before InitFromBuffer every index is out
            // of range.
            if ((index < 0) || (index >= TableCount))
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return tableNames[index];
        }
        public IList<string> TableList
        {
            get { return tableNames.AsReadOnly(); }
        }
        /// <summary>
        /// The column getters accept 0 to ColCount - 1, where the count comes from the last
        /// ReadTableInformationFromBuffer.
        /// </summary>
        public string GetCaption(int column)
        {
            if ((column < 0) || (column >= ColCount))
            {
                throw new ArgumentOutOfRangeException("column");
            }

            return captions[column];
        }
        public byte GetDataType(int column)
        {
            if ((column < 0) || (column >= ColCount))
            {
                throw new ArgumentOutOfRangeException("column");
            }

            return dataTypes[column];
        }
        /// <summary>
        /// Decimals are read as an unsigned byte, so they range from 0 to 255.
        /// </summary>
        public int GetDecimals(int column)
        {
            if ((column < 0) || (column >= ColCount))
            {
                throw new ArgumentOutOfRangeException("column");
            }

            return decimals[column];
        }
        public int ColCount { get; private set; }
        public int RowCount { get; private set; }
        /// <summary>
        /// Both indexes are checked before the jagged array is touched, so a bad index throws
        /// ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        public double GetValue(int column, int row)
        {
            if ((column < 0) || (column >= ColCount))
            {
                throw new ArgumentOutOfRangeException("column");
            }

            if ((row < 0) || (row >= RowCount))
            {
                throw new ArgumentOutOfRangeException("row");
            }

            return values[column][row];
        }
        /// <summary>
        /// Formats with the column's decimals count, which gives the same text that SaveDataToFile
        /// writes.
        /// </summary>
        public string GetStringValue(int column, int row)
        {
            return GetValue(column, row).Format(GetDecimals(column));
        }
        public void SetValue(double value, int column, int row)
        {
            if ((column < 0) || (column >= ColCount))
            {
                throw new ArgumentOutOfRangeException("column");
            }

            if ((row < 0) || (row >= RowCount))
            {
                throw new ArgumentOutOfRangeException("row");
            }

            values[column][row] = value;
        }
        /// <summary>
        /// Parses with ParseDouble and stores the result directly; ValidateValue is the separate
        /// range check.
        /// </summary>
        public void SetStringValue(string value, int column, int row)
        {
            SetValue(value.ParseDouble(), column, row);
        }
        /// <summary>
        /// Recomputed on every read from the current column types.
        /// </summary>
        public int RowDataSize
        {
            get
            {
                return GetRowDataSize();
            }
        }

        // methods

        private int GetRowDataSize()
        {
            // Sums the wire width of each column: 4 for the 32-bit types, 2 for the 16-bit types,
            // 1 for the 8-bit types and 8 for Float64, while unlisted types add nothing. For
            // columns Int16, Float32 and Uint8, a row is 2 + 4 + 1 = 7 bytes.
            int rowSize = 0;

            for (int i = 0; i < ColCount; i++)
            {
                switch ((DialogElementEnum)GetDataType(i))
                {
                    case DialogElementEnum.Float32:
                    case DialogElementEnum.Int32:
                    case DialogElementEnum.Uint32:
                        rowSize += 4;
                        break;
                    case DialogElementEnum.Int16:
                    case DialogElementEnum.Uint16:
                        rowSize += 2;
                        break;
                    case DialogElementEnum.Int8:
                    case DialogElementEnum.Uint8:
                        rowSize++;
                        break;
                    case DialogElementEnum.Float64:
                        rowSize += 8;
                        break;
                }
            }

            return rowSize;
        }

        public void InitFromBuffer(BufferReaderClass reader)
        {
            // The whole remaining buffer is one raw string of names separated by ';', e.g.
            // "Setup;Limits" gives two tables. An empty buffer gives one empty name, because Split
            // always returns at least one element.
            int dataSize = reader.UnreadBytes;

            string t = reader.ReadString(StringStreamingEnum.Raw, dataSize);
            tableNames = new List<string>(t.Split(';'));
        }
        public void ReadTableInformationFromBuffer(BufferReaderClass reader, int tableIndex)
        {
            if ((tableIndex < 0) || (tableIndex >= TableCount))
            {
                throw new ArgumentOutOfRangeException("tableIndex");
            }

            // The selection and the column layout are replaced together, and the previous
            // captions, types and decimals are discarded below.
            CurrentSelectedTableIndex = tableIndex;

            // Each column descriptor is 16 bytes (a 14-byte caption, a type byte and a decimals
            // byte), so 48 remaining bytes give 3 columns. A remainder under 16 bytes is not read.
            ColCount = reader.UnreadBytes / 16;
            // The inner arrays stay null until ReadDataFromBuffer allocates them.
            values = new double[ColCount][];

            captions.Clear();
            dataTypes.Clear();
            decimals.Clear();

            for (int i = 0; i < ColCount; i++)
            {
                captions.Add(reader.ReadString(StringStreamingEnum.Raw, 14));
                dataTypes.Add(reader.ReadByte());
                decimals.Add(reader.ReadByte());
            }
        }
        public ResultClass LoadDataFromFile(PathClass path)
        {
            string[] csvData;

            // Lines are read with the platform default encoding, and a failed read is returned as
            // it is.
            ResultClass result = FileUtilities.ReadAllLines(path, out csvData, Encoding.Default);
            if (result)
            {
                int rowCount = csvData.Length;
                if (rowCount > 0)
                {
                    int pRowCount = rowCount - 1; // first row is caption row

                    // The separator is the first character of the current culture's list
                    // separator, e.g. ';' under German settings and ',' under US English. A file
                    // saved under one culture may not split correctly under another.
                    string[] captionsRow = csvData[0].Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
                    int pColCount = captionsRow.Length;

                    // The file must match the table already read from the device exactly in column
                    // count and row count, where the data rows are the lines after the header.
                    if (pColCount != ColCount)
                    {
                        result.ErrorMessage = Texts.FileDoseNotFitTable;
                        return result;
                    }

                    if (pRowCount != RowCount)
                    {
                        result.ErrorMessage = Texts.FileDoseNotFitTable;
                        return result;
                    }

                    // check if all captions are correct
                    for (int col = 0; col < pColCount; col++)
                    {
                        // Captions are compared after trimming, which removes the space
                        // SaveDataToFile puts after each separator. All columns are checked before
                        // the load is decided.
                        if (captionsRow[col].Trim() != GetCaption(col))
                        {
                            result.ErrorMessage = Texts.FileDoseNotFitTable;
                        }
                    }

                    // load file
                    if (result)
                    {
                        // File line n holds table row n - 1. A line with fewer fields than columns
                        // stops the load with an error, but the rows before it have already been
                        // overwritten. Fields beyond the column count are ignored.
                        for (int row = 1; row <= pRowCount; row++)
                        {
                            string[] csvRow = csvData[row].Split(CultureInfo.CurrentCulture.TextInfo.ListSeparator[0]);
                            if (csvRow.Length < pColCount)
                            {
                                result.ErrorMessage = Texts.FileDoseNotFitTable;
                                return result;
                            }
                            for (int col = 0; col < pColCount; col++)
                            {
                                SetStringValue(csvRow[col].Trim(), col, row - 1);  // row -1 => header row
                            }
                        }
                    }
                }
                else
                {
                    result.ErrorMessage = Texts.FileWithNoData;
                }
            }

            return result;
        }

        public ResultClass SaveDataToFile(PathClass path)
        {
            // ResultClass converts from bool, so the method starts as a success and only the file
            // write can change that.
            ResultClass result = true;

            string[] csvRows = new string[RowCount + 1];
            csvRows[0] = ""; // first row holds the captions

            for (int col = 0; col < ColCount; col++)
            {
                // The first field is appended bare and each later one after a separator plus a
                // space, e.g. "Speed; Limit"; LoadDataFromFile trims the space away again.
                if (csvRows[0] == "")
                {
                    csvRows[0] += GetCaption(col);
                }
                else
                {
                    csvRows[0] += string.Format("{0} {1}", CultureInfo.CurrentCulture.TextInfo.ListSeparator[0], GetCaption(col));
                }
            }

            for (int row = 0; row < RowCount; row++)
            {
                csvRows[row + 1] = "";

                for (int col = 0; col < ColCount; col++)
                {
                    if (csvRows[row + 1] == "")
                    {
                        // Values are written through GetStringValue, using the column's decimals
                        // count.
                        csvRows[row + 1] += GetStringValue(col, row);
                    }
                    else
                    {
                        csvRows[row + 1] += string.Format("{0} {1}", CultureInfo.CurrentCulture.TextInfo.ListSeparator[0], GetStringValue(col, row));
                    }
                }
            }

            result = FileUtilities.WriteAllLines(path, csvRows);

            return result;
        }

        public void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // The row count follows from the remaining bytes: with 7-byte rows and 30 bytes left,
            // RowCount is 4 and the last 2 bytes stay unread. If no column has a listed type, the
            // row size is 0 and the division throws DivideByZeroException.
            int rowDataSize = GetRowDataSize();

            RowCount = reader.UnreadBytes / rowDataSize;

            for (int i = 0; i < ColCount; i++)
            {
                values[i] = new double[RowCount];
            }

            // On the wire the data goes row by row, each row holding all columns in order, while
            // in memory it is stored column first.
            for (int j = 0; j < RowCount; j++)
            {
                for (int i = 0; i < ColCount; i++)
                {
                    values[i][j] = ExtractValueFromBuffer(reader, i);
                }
            }
        }
        public void WriteDataToBuffer(BufferWriterClass writer)
        {
            // Uses the same row-by-row order as ReadDataFromBuffer, so a read, edit and write
            // cycle keeps every value in its position.
            for (int j = 0; j < RowCount; j++)
            {
                for (int i = 0; i < ColCount; i++)
                {
                    InsertValueToBuffer(values[i][j], writer, i);
                }
            }
        }

        /// <summary>
        /// Integer columns are converted with the column's decimals. Unlisted types read nothing
        /// and return 0, which matches their zero width in GetRowDataSize.
        /// </summary>
        private double ExtractValueFromBuffer(BufferReaderClass reader, int column)
        {
            double value;

            DialogElementEnum type = (DialogElementEnum)GetDataType(column);
            int decimals = GetDecimals(column);

            switch (type)
            {
                case DialogElementEnum.Int8:
                    value = reader.ReadSByte().ToDouble(decimals);
                    break;

                case DialogElementEnum.Uint8:
                    value = reader.ReadByte().ToDouble(decimals);
                    break;

                case DialogElementEnum.Int16:
                    value = reader.ReadInt16().ToDouble(decimals);
                    break;

                case DialogElementEnum.Uint16:
                    value = reader.ReadUInt16().ToDouble(decimals);
                    break;

                case DialogElementEnum.Int32:
                    value = reader.ReadInt32().ToDouble(decimals);
                    break;

                case DialogElementEnum.Uint32:
                    value = reader.ReadUInt32().ToDouble(decimals);
                    break;

                case DialogElementEnum.Float32:
                    value = reader.ReadSingle();
                    break;

                case DialogElementEnum.Float64:
                    value = reader.ReadDouble();
                    break;

                default:
                    value = 0;
                    break;
            }

            return value;
        }
        /// <summary>
        /// Mirrors ExtractValueFromBuffer: unlisted types write no bytes, which matches their zero
        /// width.
        /// </summary>
        private void InsertValueToBuffer(double value, BufferWriterClass writer, int column)
        {
            DialogElementEnum type = (DialogElementEnum)GetDataType(column);
            int decimals = GetDecimals(column);

            switch (type)
            {
                case DialogElementEnum.Int8:
                    writer.WriteSByte(value.ToSByte(decimals, false));
                    break;
                case DialogElementEnum.Uint8:
                    writer.WriteByte(value.ToByte(decimals, false));
                    break;
                case DialogElementEnum.Int16:
                    writer.WriteInt16(value.ToInt16(decimals, false));
                    break;
                case DialogElementEnum.Uint16:
                    writer.WriteUInt16(value.ToUInt16(decimals, false));
                    break;
                case DialogElementEnum.Int32:
                    writer.WriteInt32(value.ToInt32(decimals, false));
                    break;
                case DialogElementEnum.Uint32:
                    writer.WriteUInt32(value.ToUInt32(decimals, false));
                    break;
                case DialogElementEnum.Float32:
                    writer.WriteSingle(Convert.ToSingle(value));
                    break;
                case DialogElementEnum.Float64:
                    writer.WriteDouble(value);
                    break;
            }
        }
        /// <summary>
        /// The lowest value a column can hold: the storage type's minimum passed through the
        /// decimals conversion, the float minimum for Float32, the double minimum for Float64, and
        /// 0 for unknown types.
        /// </summary>
        private double GetMinValue(int column)
        {
            double minValue;

            DialogElementEnum type = (DialogElementEnum)GetDataType(column);
            int decimals = GetDecimals(column);

            switch (type)
            {
                case DialogElementEnum.Int8:
                    minValue = sbyte.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint8:
                    minValue = byte.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Int16:
                    minValue = short.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint16:
                    minValue = ushort.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Int32:
                    minValue = int.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint32:
                    minValue = uint.MinValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Float32:
                    minValue = float.MinValue;
                    break;
                case DialogElementEnum.Float64:
                    minValue = double.MinValue;
                    break;
                default:
                    minValue = 0;
                    break;
            }

            return minValue;
        }
        /// <summary>
        /// The upper counterpart of GetMinValue; together they give an unknown type the range 0 to
        /// 0.
        /// </summary>
        private double GetMaxValue(int column)
        {
            double maxValue;

            DialogElementEnum type = (DialogElementEnum)GetDataType(column);
            int decimals = GetDecimals(column);

            switch (type)
            {
                case DialogElementEnum.Int8:
                    maxValue = sbyte.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint8:
                    maxValue = byte.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Int16:
                    maxValue = short.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint16:
                    maxValue = ushort.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Int32:
                    maxValue = int.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Uint32:
                    maxValue = uint.MaxValue.ToDouble(decimals);
                    break;
                case DialogElementEnum.Float32:
                    maxValue = float.MaxValue;
                    break;
                case DialogElementEnum.Float64:
                    maxValue = double.MaxValue;
                    break;
                default:
                    maxValue = 0;
                    break;
            }

            return maxValue;
        }
        /// <summary>
        /// Checks user text against the column's storage limits before it is stored through
        /// SetStringValue.
        /// </summary>
        public ResultClass ValidateValue(string value, int column)
        {
            return Validator.ValidateFloatInput(value, GetMinValue(column), GetMaxValue(column));
        }
    }
}
