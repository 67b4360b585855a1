using System.Linq;
using MelriNo.Io;


namespace MelriNo.Dranerel.Device.TestBench
{
    /// <summary>
    /// DRANEREL Testbench element implementation class.
    /// </summary>
    public abstract class ElementClass
    {
        internal string id;
        protected bool editMode;
        /// <summary>
        /// One counter shared by all element types. Ids are "1", "2", ... in creation order across
        /// all elements.
        /// </summary>
        static int ElementCount=0;

        /// <summary>
        /// Reads the data from reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public abstract void ReadDataFromBuffer(BufferReaderClass reader);

        /// <summary>
        /// Writes the data to writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public abstract void WriteDataToBuffer(BufferWriterClass writer);
        protected abstract string GetData();
        protected abstract void SetData(string value);
        private string name;
        private string caption;

        #region Properties
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            { string strRetValue = name;
            // Name falls back to the caption when empty, and Caption falls back to the name. If
            // both are empty, both return empty.
            if (name == string.Empty)
            {
                strRetValue = caption;
            }
            return strRetValue;
            }
            protected set
            {
                // Null is ignored, so the previous name stays.
                if (value != null)
                {
                    name = value;
                }
            }
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        public string Caption
        {
            get
            {
                string strRetValue = caption;
                if (caption == string.Empty)
                {
                    strRetValue = name;
                }
                return strRetValue;
            }
            protected set
            {
                if (value != null)
                {
                    caption = value;
                }
            }
        }
        
        /// <summary>
        /// Gets the hint.
        /// </summary>
        public string Hint { get; protected set; }
        
        /// <summary>
        /// Gets/sets the data.
        /// </summary>
        public string Data
        {
            get
            {
                return GetData();
            }
            set
            {
                // Null is ignored, so SetData never receives null.
                if (value != null)
                {
                    SetData(value);
                }
            }
        }
        #endregion

        public ResultClass HasValidData { get; protected set; }
        protected ElementClass()
        {
            ElementClass.ElementCount += 1;
            id = ElementClass.ElementCount.ToString();
        }
        /// <summary>
        /// Affects only elements created afterwards. Elements that still exist keep their ids, so
        /// later ones can repeat them.
        /// </summary>
        public static void ResetElementCounter()
        {
            ElementClass.ElementCount = 0;
        }
    }
}
