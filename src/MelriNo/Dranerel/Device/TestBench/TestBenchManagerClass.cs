namespace MelriNo.Dranerel.Device.TestBench
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using MelriNo.Io;

    /// <summary>
    /// the test bench manager for I/O-Group
    /// </summary>
    public class TestBenchManagerClass
    {
        /// <summary>
        /// Created lazily by CreatInputStatisticDataIfNotExist; UpdateStatistic needs it to exist.
        /// </summary>
        private ChannelStatisticDataClass ChannelStatistic;
        /// <summary>
        /// Each list keeps XML load order, which is also the order used when reading from or
        /// writing to buffers. Names are unique within a list because duplicates are dropped during
        /// loading.
        /// </summary>
        private List<InputValueClass> inputChannelList;
        private List<BinaryInputByteClass> inputPortByteList;
        private List<OutputValueClass> outputChannelList;
        private List<BinaryOutputByteClass> outputPortByteList;
        private List<InputValueClass> keyList;
        private List<BinaryInputByteClass> buttonByteList;
        private List<DisplayClass> displayList;
        private List<BinaryOutputByteClass> ledByteList;
        private List<FunctionClass> functionList;
        private List<SelectionClass> selectionList;
        private List<BinaryOutputByteClass> flagByteList;
        private List<OutputValueClass> parameterList;
        private ResultClass readResult;
        /// <summary>
        /// Holds tab-separated lines: a header written by StartLog, then one row per UpdateLog
        /// call.
        /// </summary>
        private List<string> log = new List<string>();

        private static PathClass GetDefaultXmlFilePath(int id)
        {
            // Only the id varies in the file name. The overload taking a directory passes this
            // path to ReplaceDirectory.
            return new PathClass(DirectoryConstants.Map("G:\\He_ftg\\ParaBase\\xml\\IoGroup-" + id.Format() + ".xml"));
        }

        /// <summary>
        /// ctor for TestBenchManagerClass
        /// </summary>
        /// <param name="device">the device for communication</param>
        public TestBenchManagerClass(DeviceClass device)
        {
            this.Device = device;

            // The lists are created once here and later only cleared, never replaced.
            this.inputChannelList = new List<InputValueClass>();
            this.inputPortByteList = new List<BinaryInputByteClass>();
            this.outputChannelList = new List<OutputValueClass>();
            this.outputPortByteList = new List<BinaryOutputByteClass>();

            this.keyList = new List<InputValueClass>();
            this.buttonByteList = new List<BinaryInputByteClass>();
            this.displayList = new List<DisplayClass>();
            this.ledByteList = new List<BinaryOutputByteClass>();

            this.selectionList = new List<SelectionClass>();
            this.flagByteList = new List<BinaryOutputByteClass>();
            this.parameterList = new List<OutputValueClass>();

            this.functionList = new List<FunctionClass>();
        }

        /// <summary>
        /// the device for communication
        /// </summary>
        public DeviceClass Device { get; private set; }

        /// <summary>
        /// Gets the list of <see cref="InputValueClass"/> of input channel values
        /// </summary>
        /// <returns>the list of values</returns>
        public IList<InputValueClass> GetInputChannels()
        {
            // AsReadOnly wraps the live list without copying, so a later load changes what a
            // caller holding this view sees.
            return this.inputChannelList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="InputValueClass"/> from input channel list by name
        /// </summary>
        /// <param name="name">the uniqe name of the group</param>
        /// <returns>the group</returns>
        public InputValueClass GetInputChannel(string name)
        {
            // The name comparison is ordinal and case-sensitive; null is returned when no element
            // matches.
            InputValueClass value = null;
            foreach (var val in this.inputChannelList)
            {
                if (val.Name == name)
                {
                    value = val;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the value from input channel list by name
        /// </summary>
        /// <param name="name">the uniqe name of the group</param>
        /// <returns>the input channel value</returns>
        public double GetInputChannelValue(string name)
        {
            var channel = this.GetInputChannel(name);
            if (channel == null)
            {
                // Unlike GetInputChannel, an unknown name throws here instead of returning null.
                throw new ArgumentException("The inputchannel " + name + " doesn't exists!", "name");
            }

            return channel.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="OutputValueClass"/> of output channel values
        /// </summary>
        /// <returns>the list of values</returns>
        public IList<OutputValueClass> GetOutputChannels()
        {
            return this.outputChannelList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="OutputValueClass"/> from output channel list by name
        /// </summary>
        /// <param name="name">the uniqe name of the group</param>
        /// <returns>the group</returns>
        public OutputValueClass GetOutputChannel(string name)
        {
            OutputValueClass value = null;
            foreach (var val in this.outputChannelList)
            {
                if (val.Name == name)
                {
                    value = val;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the value from output channel list by name
        /// </summary>
        /// <param name="name">the uniqe name of the group</param>
        /// <returns>the input channel value</returns>
        public double GetOutputChannelValue(string name)
        {
            var channel = this.GetOutputChannel(name);
            if (channel == null)
            {
                throw new ArgumentException("The outputchannel " + name + " doesn't exists!", "name");
            }

            return channel.GetValue();
        }

        /// <summary>
        /// Gets the list of input port <see cref="BinaryInputByteClass"/>
        /// </summary>
        /// <returns>the list of bytes</returns>
        public IList<BinaryInputByteClass> GetInputPortBytes()
        {
            return this.inputPortByteList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="BinaryInputByteClass"/> from input port list by name
        /// </summary>
        /// <param name="name">the uniqe name of the port byte</param>
        /// <returns>the port byte</returns>
        public BinaryInputByteClass GetInputPortByte(string name)
        {
            BinaryInputByteClass byteValue = null;
            foreach (var value in this.inputPortByteList)
            {
                if (value.Name == name)
                {
                    byteValue = value;
                    break;
                }
            }

            return byteValue;
        }

        /// <summary>
        /// Gets the <see cref="BinaryInputBitClass"/> from a port byte
        /// </summary>
        /// <param name="byteName">the uniqe name of the byte</param>
        /// <param name="bitName">the name of the bit</param>
        /// <returns>the <see cref="BinaryInputBitClass"/></returns>
        public BinaryInputBitClass GetInputBit(string byteName, string bitName)
        {
            BinaryInputBitClass bit = null;
            // byteName must name an existing input port byte. The loop has no break, so if bit
            // names repeat the last match wins; null is returned when none matches.
            foreach (var value in this.GetInputPortByte(byteName).GetBitList())
            {
                if (bitName == value.Name)
                {
                    bit = value;
                }
            }

            return bit;
        }

        /// <summary>
        /// Gets the bit value from a port byte
        /// </summary>
        /// <param name="byteName">the uniqe name of the byte</param>
        /// <param name="bitName">the name of the bit</param>
        /// <returns>the bit value</returns>
        public bool GetInputBitValue(string byteName, string bitName)
        {
            // Both names must resolve, because the bit is used directly.
            return this.GetInputBit(byteName, bitName).GetValue();
        }

        /// <summary>
        /// Gets the byte value from input port list by name
        /// </summary>
        /// <param name="name">the uniqe name of the port byte</param>
        /// <returns>the input port byte value</returns>
        public byte GetInputPortByteValue(string name)
        {
            var byteValue = this.GetInputPortByte(name);
            if (byteValue == null)
            {
                // An unknown name throws; GetInputPortByte returns null instead.
                throw new ArgumentException("The inputPortByte " + name + " doesn't exists!", "name");
            }

            return byteValue.GetValue();
        }

        /// <summary>
        /// Gets the list of output port <see cref="BinaryOutputByteClass"/>
        /// </summary>
        /// <returns>the list of bytes</returns>
        public IList<BinaryOutputByteClass> GetOutputPortBytes()
        {
            return this.outputPortByteList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="BinaryInputByteClass"/> from output port list by name
        /// </summary>
        /// <param name="name">the uniqe name of the port byte</param>
        /// <returns>the port byte</returns>
        public BinaryOutputByteClass GetOutputPortByte(string name)
        {
            BinaryOutputByteClass byteValue = null;
            foreach (var value in this.outputPortByteList)
            {
                if (value.Name == name)
                {
                    byteValue = value;
                    break;
                }
            }

            return byteValue;
        }

        /// <summary>
        /// Gets the byte value from output port list by name
        /// </summary>
        /// <param name="name">the uniqe name of the port byte</param>
        /// <returns>the input port byte value</returns>
        public byte GetOutputPortByteValue(string name)
        {
            var byteValue = this.GetOutputPortByte(name);
            if (byteValue == null)
            {
                throw new ArgumentException("The outputPortByte " + name + " doesn't exists!", "name");
            }

            return byteValue.GetValue();
        }

        /// <summary>
        /// Gets the <see cref="BinaryOutputBitClass"/> from a port byte
        /// </summary>
        /// <param name="byteName">the uniqe name of the byte</param>
        /// <param name="bitName">the name of the bit</param>
        /// <returns>the <see cref="BinaryOutputBitClass"/></returns>
        public BinaryOutputBitClass GetOutputBit(string byteName, string bitName)
        {
            BinaryOutputBitClass bit = null;
            // byteName must name an existing output port byte. If bit names repeat, the last match
            // wins.
            foreach (var value in this.GetOutputPortByte(byteName).GetBitList())
            {
                if (bitName == value.Name)
                {
                    bit = value;
                }
            }

            return bit;
        }

        /// <summary>
        /// Gets the bit value from a port byte
        /// </summary>
        /// <param name="byteName">the uniqe name of the byte</param>
        /// <param name="bitName">the name of the bit</param>
        /// <returns>the bit value</returns>
        public bool GetOutputBitValue(string byteName, string bitName)
        {
            // Both names must resolve, because the bit is used directly.
            return this.GetOutputBit(byteName, bitName).GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="InputValueClass"/> of key codes
        /// </summary>
        /// <returns>the list of keys</returns>
        public IList<InputValueClass> GetKeys()
        {
            return this.keyList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="InputValueClass"/> from key list by name
        /// </summary>
        /// <param name="name">the uniqe name of the key</param>
        /// <returns>the <see cref="InputValueClass"/> of the key</returns>
        public InputValueClass GetKey(string name)
        {
            InputValueClass key = null;
            foreach (var value in this.keyList)
            {
                if (value.Name == name)
                {
                    key = value;
                    break;
                }
            }

            return key;
        }

        /// <summary>
        /// Gets the <see cref="GetKeyValue"/> value from key list by name
        /// </summary>
        /// <param name="name">the uniqe name of the key</param>
        /// <returns>the key value</returns>
        public double GetKeyValue(string name)
        {
            InputValueClass key = this.GetKey(name);
            if (key == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return key.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="BinaryInputByteClass"/> of button byts
        /// </summary>
        /// <returns>the list of bytes</returns>
        public IList<BinaryInputByteClass> GetButtons()
        {
            return this.buttonByteList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="BinaryInputByteClass"/> from button byte list by name
        /// </summary>
        /// <param name="name">the uniqe name of the button byte</param>
        /// <returns>the <see cref="BinaryInputByteClass"/> of the button</returns>
        public BinaryInputByteClass GetButton(string name)
        {
            BinaryInputByteClass key = null;
            foreach (var value in this.buttonByteList)
            {
                if (value.Name == name)
                {
                    key = value;
                    break;
                }
            }

            return key;
        }

        /// <summary>
        /// Gets the value of a <see cref="BinaryInputByteClass"/> from button byte list by name
        /// </summary>
        /// <param name="name">the uniqe name of the button byte</param>
        /// <returns>the byte value of the button</returns>
        public byte GetButtonValue(string name)
        {
            BinaryInputByteClass key = this.GetButton(name);
            if (key == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return key.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="DisplayClass"/> of displays
        /// </summary>
        /// <returns>the list of displays</returns>
        public IList<DisplayClass> GetDisplays()
        {
            return this.displayList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="DisplayClass"/> from displays list by name
        /// </summary>
        /// <param name="name">the uniqe name of the display</param>
        /// <returns>the <see cref="DisplayClass"/> of the display</returns>
        public DisplayClass GetDisplay(string name)
        {
            DisplayClass display = null;
            foreach (var value in this.displayList)
            {
                if (value.Name == name)
                {
                    display = value;
                    break;
                }
            }

            return display;
        }

        /// <summary>
        /// Gets the <see cref="DisplayClass"/> value from displays list by name
        /// </summary>
        /// <param name="name">the uniqe name of the display</param>
        /// <returns>the show value of the display</returns>
        public string GetDisplayValue(string name)
        {
            DisplayClass display = this.GetDisplay(name);
            if (display == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return display.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="BinaryOutputByteClass"/> of leds
        /// </summary>
        /// <returns>the list of led bytes</returns>
        public IList<BinaryOutputByteClass> GetLedBytes()
        {
            return this.ledByteList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="BinaryOutputByteClass"/> from leds list by name
        /// </summary>
        /// <param name="name">the uniqe name of the led</param>
        /// <returns>the <see cref="BinaryOutputByteClass"/> of the led</returns>
        public BinaryOutputByteClass GetLedByte(string name)
        {
            BinaryOutputByteClass led = null;
            foreach (var value in this.ledByteList)
            {
                if (value.Name == name)
                {
                    led = value;
                    break;
                }
            }

            return led;
        }

        /// <summary>
        /// Gets the <see cref="BinaryOutputByteClass"/> value from leds list by name
        /// </summary>
        /// <param name="name">the uniqe name of the led</param>
        /// <returns>the show value of the led</returns>
        public byte GetLedByteValue(string name)
        {
            BinaryOutputByteClass led = this.GetLedByte(name);
            if (led == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return led.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="FunctionClass"/> of output functions
        /// </summary>
        /// <returns>the list of functions</returns>
        public IList<FunctionClass> GetFunctions()
        {
            return this.functionList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="FunctionClass"/> by name
        /// </summary>
        /// <param name="name">the name of the function</param>
        /// <returns>the <see cref="FunctionClass"/></returns>
        public FunctionClass GetFunction(string name)
        {
            FunctionClass value = null;
            foreach (var val in this.functionList)
            {
                if (val.Name == name)
                {
                    value = val;
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the <see cref="FunctionClass"/> by index
        /// </summary>
        /// <param name="index">the index of the function</param>
        /// <returns>the <see cref="FunctionClass"/></returns>
        public FunctionClass GetFunction(int index)
        {
            FunctionClass function = null;
            // An index at or past Count yields null instead of an exception.
            if (index < this.functionList.Count)
            {
                function = this.functionList[index];
            }

            return function;
        }

        /// <summary>
        /// Gets the <see cref="FunctionClass"/> by number
        /// </summary>
        /// <param name="number">the number of the function</param>
        /// <returns>the <see cref="FunctionClass"/></returns>
        public FunctionClass GetFunctionByNumber(int number)
        {
            FunctionClass func = null;
            foreach (var value in this.functionList)
            {
                // Number is a byte, so a number below 0 or above 255 never matches. Function
                // numbers are not checked for duplicates, so the first match in load order is
                // returned.
                if (value.Number == number)
                {
                    func = value;
                    break;
                }
            }

            return func;
        }

        /// <summary>
        /// Gets the value from a function by name
        /// </summary>
        /// <param name="name">the name of the function</param>
        /// <returns>the value</returns>
        public byte GetFunctionValue(string name)
        {
            FunctionClass function = this.GetFunction(name);
            if (function == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return function.GetValue();
        }

        /// <summary>
        /// Gets the list of <see cref="SelectionClass"/> of selections
        /// </summary>
        /// <returns>the list of selections</returns>
        public IList<SelectionClass> GetSelections()
        {
            return this.selectionList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="SelectionClass"/> by name from selection list
        /// </summary>
        /// <param name="name">the uniqe name of the selection</param>
        /// <returns>the <see cref="SelectionClass"/> of the selection</returns>
        public SelectionClass GetSelection(string name)
        {
            SelectionClass sel = null;
            foreach (var value in this.selectionList)
            {
                if (value.Name == name)
                {
                    sel = value;
                    break;
                }
            }

            return sel;
        }

        /// <summary>
        /// Gets the <see cref="SelectionClass"/> value from selection list by name
        /// </summary>
        /// <param name="name">the uniqe name of the selection</param>
        /// <returns>the show value of the selection</returns>
        public int GetSelectionValue(string name)
        {
            SelectionClass sel = this.GetSelection(name);
            if (sel == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return sel.GetValue();
        }

        /// <summary>
        /// Gets the list of output flag <see cref="BinaryOutputByteClass"/>
        /// </summary>
        /// <returns>the list of bytes</returns>
        public IList<BinaryOutputByteClass> GetFlagBytes()
        {
            return this.flagByteList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="BinaryOutputByteClass"/> from output flag list by name
        /// </summary>
        /// <param name="name">the uniqe name of the flag byte</param>
        /// <returns>the flag byte</returns>
        public BinaryOutputByteClass GetFlagByte(string name)
        {
            BinaryOutputByteClass byteValue = null;
            foreach (var value in this.flagByteList)
            {
                if (value.Name == name)
                {
                    byteValue = value;
                    break;
                }
            }

            return byteValue;
        }

        /// <summary>
        /// Gets the byte value from output flag list by name
        /// </summary>
        /// <param name="name">the uniqe name of the flag byte</param>
        /// <returns>the flag byte value</returns>
        public byte GetFlagByteValue(string name)
        {
            var byteValue = this.GetFlagByte(name);
            if (byteValue == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return byteValue.GetValue();
        }

        /// <summary>
        /// Gets the <see cref="BinaryOutputBitClass"/> from a flag byte
        /// </summary>
        /// <param name="byteName">the uniqe name of the byte</param>
        /// <param name="bitName">the name of the bit</param>
        /// <returns>the <see cref="BinaryOutputBitClass"/></returns>
        public BinaryOutputBitClass GetFlagBit(string byteName, string bitName)
        {
            BinaryOutputBitClass bit = null;
            // byteName must name an existing flag byte. If bit names repeat, the last match wins.
            foreach (var value in this.GetFlagByte(byteName).GetBitList())
            {
                if (bitName == value.Name)
                {
                    bit = value;
                }
            }

            return bit;
        }

        /// <summary>
        /// Gets the list of <see cref="OutputValueClass"/> of parameters
        /// </summary>
        /// <returns>the list of parameters</returns>
        public IList<OutputValueClass> GetParameters()
        {
            return this.parameterList.AsReadOnly();
        }

        /// <summary>
        /// Gets the <see cref="OutputValueClass"/> by name from parameter list
        /// </summary>
        /// <param name="name">the uniqe name of the parameter</param>
        /// <returns>the <see cref="OutputValueClass"/> of the parameter</returns>
        public OutputValueClass GetParameter(string name)
        {
            OutputValueClass param = null;
            foreach (var value in this.parameterList)
            {
                if (value.Name == name)
                {
                    param = value;
                    break;
                }
            }

            return param;
        }

        /// <summary>
        /// Gets the <see cref="OutputValueClass"/> value from parameter list by name
        /// </summary>
        /// <param name="name">the uniqe name of the parameter</param>
        /// <returns>the show value of the parameter</returns>
        public double GetParameterValue(string name)
        {
            OutputValueClass para = this.GetParameter(name);
            if (para == null)
            {
                throw new ArgumentException("The key " + name + " doesn't exists!", "name");
            }

            return para.GetValue();
        }

        /// <summary>
        /// Gets the Result of reading the XmlFile
        /// </summary>
        public ResultClass ReadFromXmlResult
        {
            get
            {
                return this.readResult;
            }
        }

        /// <summary>
        /// Loads the specified test bench setup
        /// </summary>
        /// <param name="filePath">the path to the text bench setup</param>
        /// <returns>the result of load operation</returns>
        public ResultClass LoadFromXmlFile(PathClass filePath)
        {
            // result reports whether the file could be loaded. readResult separately collects
            // duplicate-name errors found while parsing.
            ResultClass result = true;
            this.readResult = true;

            // Clearing happens before the existence check, so a missing file still leaves every
            // list empty.
            this.Clear();

            if (FileUtilities.Exists(filePath))
            {
                var reader = new CommonXmlReaderClass();
                result = reader.LoadFromFile(filePath, new CommonXmlReadDelegate(this.ReadFromXml), Encoding.Default);
            }
            else
            {
                // The missing-file error is only in the returned result; ReadFromXmlResult keeps
                // the value set just above.
                result.ErrorMessage = string.Format(Texts.IoXmlFileNotFound, filePath);
            }

            return result;
        }

        private void Clear()
        {
            // at first the element counter needs to be resetted to be able to bind all parsed elements to the right id in the circuit
            ElementClass.ResetElementCounter();
            // Only the element lists are emptied. The log and ChannelStatistic are left as they
            // are.
            this.inputChannelList.Clear();
            this.inputPortByteList.Clear();
            this.outputChannelList.Clear();
            this.outputPortByteList.Clear();

            this.keyList.Clear();
            this.buttonByteList.Clear();
            this.displayList.Clear();
            this.ledByteList.Clear();

            this.functionList.Clear();
            this.selectionList.Clear();
            this.flagByteList.Clear();
            this.parameterList.Clear();
        }

        /// <summary>
        /// Loads the specified test bench setup from filepath
        /// </summary>
        /// <param name="id">the id of the io group</param>
        /// <returns>the result of load operation</returns>
        public ResultClass LoadFromXmlFile(int id)
        {
            PathClass filePath = GetDefaultXmlFilePath(id);

            return this.LoadFromXmlFile(filePath);
        }

        /// <summary>
        /// Loads the specified test bench setup from filepath
        /// </summary>
        /// <param name="id">the id of the io group</param>
        /// <param name="directory">the directory for io group files</param>
        /// <returns>the result of load operation</returns>
        public ResultClass LoadFromXmlFile(int id, PathClass directory)
        {
            PathClass filePath = GetDefaultXmlFilePath(id);
            filePath = filePath.ReplaceDirectory(directory);

            return this.LoadFromXmlFile(filePath);
        }

        /// <summary>
        /// Reads the test bench setup from a xml reader
        /// </summary>
        /// <param name="reader">the xml reader</param>
        public void ReadFromXml(CommonXmlReaderClass reader)
        {
            // Reset here as well, so calling ReadFromXml directly with a reader also starts from a
            // fresh result.
            this.readResult = true;

            reader.ReadStartElement("DranerelIoConfigurationStructure");

            // Sections may come in any order or repeat, and each occurrence appends to the lists.
            // Unknown element names are skipped. The loop ends only on the closing tag, which the
            // reader reports with a leading backslash.
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\DranerelIoConfigurationStructure")
                {
                    break;
                }
                else if (name == "InputSection")
                {
                    this.ReadInputFromXml(reader);
                }
                else if (name == "OutputSection")
                {
                    this.ReadOuputFromXml(reader);
                }
                else if (name == "InputPanelSection")
                {
                    this.ReadInputPanelFromXml(reader);
                }
                else if (name == "OutputPanelSection")
                {
                    this.ReadOutputPanelFromXml(reader);
                }
                else if (name == "OptionSection")
                {
                    this.ReadOptionsFromXml(reader);
                }
                else if (name == "MiscellaneousSection")
                {
                    this.ReadMiscellaneousFromXml(reader);
                }
            }
        }

        private void ReadInputFromXml(CommonXmlReaderClass reader)
        {
            // Duplicate-name details from this section are gathered here and added to
            // readResult.Details once the section end is reached.
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\InputSection")
                {
                    break;
                }
                else if (name == "InputChannelPart")
                {
                    // ItemCount bounds the loop. Reading stops early at the first element that is
                    // not an InputChannel, and that element has already been consumed.
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    InputValueClass input = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        if (reader.ReadElement() != "InputChannel")
                        {
                            break;
                        }

                        input = InputValueClass.CreateFromXml(reader);

                        // The first element with a given name is kept. A later duplicate is
                        // dropped and only recorded as an error, so loading continues.
                        if (!this.InputValueNameExists(input.Name, this.inputChannelList))
                        {
                            this.inputChannelList.Add(input);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + input.Name + "\" " + Texts.DoubleNameErrorDetailsInputChannels);
                        }
                    }
                }
                else if (name == "InputPortPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    BinaryInputByteClass byteInput = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Port bytes are bracketed by start and end elements, unlike channels,
                        // which are read with ReadElement alone.
                        reader.ReadStartElement("InputPortByte");

                        byteInput = BinaryInputByteClass.CreateFromXml(reader);

                        if (!this.BinaryInputByteNameExists(byteInput.Name, this.inputPortByteList))
                        {
                            this.inputPortByteList.Add(byteInput);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + byteInput.Name + "\" " + Texts.DoubleNameErrorDetailsInputBytes);
                        }

                        // Runs for duplicates too, so the reader always moves past the end of this
                        // byte.
                        reader.ReadEndElement();
                    }
                }
            }

            // Appended, not assigned, so the details from all sections of one load accumulate.
            this.readResult.Details += allErrorDetails.ToString();
        }

        private void ReadOuputFromXml(CommonXmlReaderClass reader)
        {
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\OutputSection")
                {
                    break;
                }
                else if (name == "OutputChannelPart")
                {
                    // Same pattern as the input channels: reading stops at the first element that
                    // is not an OutputChannel.
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    OutputValueClass output = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        if (reader.ReadElement() != "OutputChannel")
                        {
                            break;
                        }

                        output = OutputValueClass.CreateFromXml(reader);

                        if (!this.OutputValueNameExists(output.Name, this.outputChannelList))
                        {
                            this.outputChannelList.Add(output);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + output.Name + "\" " + Texts.DoubleNameErrorDetailsOutputChannels);
                        }
                    }
                }
                else if (name == "OutputPortPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    BinaryOutputByteClass byteOutput = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // The end element is read whether or not the byte was kept.
                        reader.ReadStartElement("OutputPortByte");

                        byteOutput = BinaryOutputByteClass.CreateFromXml(reader);

                        if (!this.BinaryOutputByteNameExists(byteOutput.Name, this.outputPortByteList))
                        {
                            this.outputPortByteList.Add(byteOutput);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + byteOutput.Name + "\" " + Texts.DoubleNameErrorDetailsOutputPorts);
                        }

                        reader.ReadEndElement();
                    }
                }
            }

            this.readResult.Details += allErrorDetails.ToString();
        }

        private void ReadInputPanelFromXml(CommonXmlReaderClass reader)
        {
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\InputPanelSection")
                {
                    break;
                }
                else if (name == "KeyPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    InputValueClass key = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Reading stops at the first element that is not a Key.
                        if (reader.ReadElement() != "Key")
                        {
                            break;
                        }

                        key = InputValueClass.CreateFromXml(reader);

                        // Keys are InputValueClass elements, so their DataSize counts toward
                        // GetInputPanelDataSize.
                        if (!this.InputValueNameExists(key.Name, this.keyList))
                        {
                            this.keyList.Add(key);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + key.Name + "\" " + Texts.DoubleNameErrorDetailsKeyCodes);
                        }
                    }
                }
                else if (name == "ButtonPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    BinaryInputByteClass buttonByte = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Button bytes are bracketed by start and end elements, like port bytes.
                        reader.ReadStartElement("ButtonByte");

                        buttonByte = BinaryInputByteClass.CreateFromXml(reader);

                        if (!this.BinaryInputByteNameExists(buttonByte.Name, this.buttonByteList))
                        {
                            this.buttonByteList.Add(buttonByte);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + buttonByte.Name + "\" " + Texts.DoubleNameErrorDetailsEnterKey);
                        }

                        reader.ReadEndElement();
                    }
                }
            }

            this.readResult.Details += allErrorDetails.ToString();
        }

        private void ReadOutputPanelFromXml(CommonXmlReaderClass reader)
        {
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\OutputPanelSection")
                {
                    break;
                }
                else if (name == "DisplayPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    DisplayClass display = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Reading stops at the first element that is not a Display.
                        if (reader.ReadElement() != "Display")
                        {
                            break;
                        }

                        display = DisplayClass.CreateFromXml(reader);

                        if (!this.DisplayNameExists(display.Name, this.displayList))
                        {
                            this.displayList.Add(display);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + display.Name + "\" " + Texts.DoubeNameErrorDetailsDisplay);
                        }
                    }
                }
                else if (name == "LedPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    BinaryOutputByteClass ledByte = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // LED bytes are bracketed by start and end elements; the end element is
                        // read even for a duplicate.
                        reader.ReadStartElement("LedByte");

                        ledByte = BinaryOutputByteClass.CreateFromXml(reader);

                        if (!this.BinaryOutputByteNameExists(ledByte.Name, this.ledByteList))
                        {
                            this.ledByteList.Add(ledByte);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + ledByte.Name + "\" " + Texts.DoubleNameErrorDitailsLed);
                        }

                        reader.ReadEndElement();
                    }
                }
            }

            this.readResult.Details += allErrorDetails.ToString();
        }

        private void ReadOptionsFromXml(CommonXmlReaderClass reader)
        {
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\OptionSection")
                {
                    break;
                }
                else if (name == "SelectionPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    SelectionClass selection = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Reading stops at the first element that is not a Selection.
                        if (reader.ReadElement() != "Selection")
                        {
                            break;
                        }

                        selection = SelectionClass.CreateFromXml(reader);

                        if (!this.SelectionNameExists(selection.Name))
                        {
                            this.selectionList.Add(selection);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + selection.Name + "\" " + Texts.DoubleNameErrorDetailsSelections);
                        }
                    }
                }
                else if (name == "FlagPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    BinaryOutputByteClass flagByte = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Flag bytes are bracketed by start and end elements; the end element is
                        // read even for a duplicate.
                        reader.ReadStartElement("FlagByte");

                        flagByte = BinaryOutputByteClass.CreateFromXml(reader);

                        if (!this.BinaryOutputByteNameExists(flagByte.Name, this.flagByteList))
                        {
                            this.flagByteList.Add(flagByte);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + flagByte.Name + "\" " + Texts.DoubleNameErrorDetailsFlagBytes);
                        }

                        reader.ReadEndElement();
                    }
                }
                else if (name == "ParameterPart")
                {
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    OutputValueClass parameter = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        // Unlike channels, parameters are bracketed by Parameter start and end
                        // elements.
                        reader.ReadStartElement("Parameter");

                        parameter = OutputValueClass.CreateFromXml(reader);

                        if (!this.OutputValueNameExists(parameter.Name, this.parameterList))
                        {
                            this.parameterList.Add(parameter);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + parameter.Name + "\" " + Texts.DoubleNameErrorDetailsParameters);
                        }

                        reader.ReadEndElement();
                    }
                }
            }

            this.readResult.Details += allErrorDetails.ToString();
        }

        /// <summary>
        /// Reads the miscellaneous section from a xml reader
        /// </summary>
        /// <param name="reader">the xml reader</param>
        public void ReadMiscellaneousFromXml(CommonXmlReaderClass reader)
        {
            var allErrorDetails = new StringBuilder();
            while (true)
            {
                string name = reader.ReadElement();
                if (name == @"\MiscellaneousSection")
                {
                    break;
                }
                else if (name == "FunctionPart")
                {
                    // Only names are checked for duplicates, not function numbers.
                    int itemCount = reader.ReadIntAttribute("ItemCount");

                    FunctionClass function = null;
                    for (int i = 0; i < itemCount; ++i)
                    {
                        if (reader.ReadElement() != "Function")
                        {
                            break;
                        }

                        function = FunctionClass.CreateFromXml(reader);

                        if (!this.FunctionNameExists(function.Name, this.functionList))
                        {
                            this.functionList.Add(function);
                        }
                        else
                        {
                            this.readResult.ErrorMessage = Texts.DoubleNameErrorMessage;
                            allErrorDetails.AppendLine(Texts.TheName + " \"" + function.Name + "\" " + Texts.DoubleNameErrorDetailsFunctions);
                        }
                    }
                }
            }

            this.readResult.Details += allErrorDetails.ToString();
        }

        private bool InputValueNameExists(string name, List<InputValueClass> list)
        {
            bool result = false;
            foreach (InputValueClass input in list)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private bool BinaryInputByteNameExists(string name, List<BinaryInputByteClass> list)
        {
            bool result = false;
            foreach (BinaryInputByteClass input in list)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the length of the data
        /// </summary>
        /// <returns>the length of the data</returns>
        public int GetInputDataSize()
        {
            int result = 0;
            
            foreach (var value in this.inputChannelList)
            {
                // Channels add their DataSize and each port byte adds 1. For example, channels of
                // size 2 and 4 plus three port bytes give 2 + 4 + 3 = 9 bytes, which must match
                // what ReadInputDataFromBuffer consumes.
                result += value.DataSize;
            }

            foreach (var value in this.inputPortByteList)
            {
                result += 1;
            }

            return result;
        }

        /// <summary>
        /// Reads the data from a buffer
        /// </summary>
        /// <param name="reader">the buffer for reading</param>
        public void ReadInputDataFromBuffer(BufferReaderClass reader)
        {
            // The order is fixed: all channels, then all port bytes, each in load order. Swapping
            // the loops shifts every later field in the buffer.
            foreach (var value in this.inputChannelList)
            {
                value.ReadDataFromBuffer(reader);
            }

            foreach (var value in this.inputPortByteList)
            {
                value.ReadDataFromBuffer(reader);
            }
        }

        private bool OutputValueNameExists(string name, List<OutputValueClass> list)
        {
            bool result = false;
            foreach (OutputValueClass input in list)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private bool BinaryOutputByteNameExists(string name, List<BinaryOutputByteClass> list)
        {
            bool result = false;
            foreach (BinaryOutputByteClass input in list)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the data to a buffer
        /// </summary>
        /// <param name="writer">the buffer for writing</param>
        public void WriteOutputDataToBuffer(BufferWriterClass writer)
        {
            // Channels are written first, then port bytes, each in load order; the buffer layout
            // follows this order.
            foreach (var value in this.outputChannelList)
            {
                value.WriteDataToBuffer(writer);
            }

            foreach (var value in this.outputPortByteList)
            {
                value.WriteDataToBuffer(writer);
            }
        }

        /// <summary>
        /// Returns a value indciating the availability of output channels or output port bytes
        /// </summary>
        /// <returns>TRUE if the test bench has output port channles or output port bytes</returns>
        public bool HasOutputData()
        {
            // True when at least one output channel or output port byte exists.
            return (this.outputChannelList.Count > 0) || (this.outputPortByteList.Count > 0);
        }

        /// <summary>
        /// Gets the length of the data
        /// </summary>
        /// <returns>the length of the data</returns>
        public int GetInputPanelDataSize()
        {
            int result = 0;

            foreach (var value in this.keyList)
            {
                // Same sizing rule as GetInputDataSize: keys add their DataSize and button bytes
                // add 1 each. For example, one 2-byte key and two button bytes give 4.
                result += value.DataSize;
            }

            foreach (var value in this.buttonByteList)
            {
                result += 1;
            }

            return result;
        }

        /// <summary>
        /// Reads the data from a buffer
        /// </summary>
        /// <param name="reader">the buffer for reading</param>
        public void ReadInputPanelDataFromBuffer(BufferReaderClass reader)
        {
            // Keys first, then button bytes, matching the order summed in GetInputPanelDataSize.
            foreach (var value in this.keyList)
            {
                value.ReadDataFromBuffer(reader);
            }

            foreach (var value in this.buttonByteList)
            {
                value.ReadDataFromBuffer(reader);
            }
        }

        private bool DisplayNameExists(string name, List<DisplayClass> list)
        {
            bool result = false;
            foreach (DisplayClass disp in list)
            {
                if (disp.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the data to a buffer
        /// </summary>
        /// <param name="writer">the buffer for writing</param>
        public void WriteOutputPanelDataToBuffer(BufferWriterClass writer)
        {
            // Displays are written first, then LED bytes, each in load order.
            foreach (var value in this.displayList)
            {
                value.WriteDataToBuffer(writer);
            }

            foreach (var value in this.ledByteList)
            {
                value.WriteDataToBuffer(writer);
            }
        }

        /// <summary>
        /// Returns a value indciating the availability of output displays or output ledPortByts
        /// </summary>
        /// <returns>TRUE if the test bench has output displays or output led port bytes</returns>
        public bool HasOutputPanelData()
        {
            return (this.displayList.Count > 0) || (this.ledByteList.Count > 0);
        }

        private bool SelectionNameExists(string name)
        {
            bool result = false;
            foreach (SelectionClass input in this.selectionList)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the data to a buffer
        /// </summary>
        /// <param name="writer">the buffer for writing</param>
        public void WriteOptionsDataToBuffer(BufferWriterClass writer)
        {
            // Flag bytes are written before selections and parameters, whatever the order of the
            // parts in the XML file.
            foreach (var value in this.flagByteList)
            {
                value.WriteDataToBuffer(writer);
            }

            foreach (var value in this.selectionList)
            {
                value.WriteDataToBuffer(writer);
            }

            foreach (var value in this.parameterList)
            {
                value.WriteDataToBuffer(writer);
            }
        }

        /// <summary>
        /// Returns a value indciating the availability of options
        /// </summary>
        /// <returns>TRUE if the test bench has options</returns>
        public bool HasOptionsData()
        {
            // True when any of the three option lists is non-empty.
            return (this.flagByteList.Count > 0) || (this.selectionList.Count > 0) || (this.parameterList.Count > 0);
        }

        private bool FunctionNameExists(string name, List<FunctionClass> list)
        {
            bool result = false;
            foreach (FunctionClass input in list)
            {
                if (input.Name == name)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the <see cref="ChannelStatisticDataClass"/> if it has not yet been created
        /// </summary>
        /// <returns>the generated <see cref="ChannelStatisticDataClass"/></returns>
        public ChannelStatisticDataClass CreatInputStatisticDataIfNotExist()
        {
            // The size comes from the channel count at the first call. Later calls return the same
            // instance, even after a reload.
            if (this.ChannelStatistic == null)
            {
                this.ChannelStatistic = new ChannelStatisticDataClass(this.inputChannelList.Count);
            }

            return this.ChannelStatistic;
        }

        /// <summary>
        /// Updates the statistic for all input channels
        /// </summary>
        public void UpdateStatistic()
        {
            // CreatInputStatisticDataIfNotExist must have run first; otherwise ChannelStatistic is
            // null here. Each channel's Data is parsed as an Int32.
            foreach (var input in this.inputChannelList)
            {
                this.ChannelStatistic.NextElement(input.Id, input.Data.ParseInt32());
            }
        }

        /// <summary>
        /// Gets a valuing indiciation the activeness of the logging of all output values
        /// </summary>
        public bool LogActive { get; private set; }

        /// <summary>
        /// Starts the logging of all config elements
        /// </summary>
        public void StartLog()
        {
            // Clearing before PrepareLog makes the header the first line of every log.
            this.log.Clear();

            this.PrepareLog();

            // UpdateLog does not check this flag, so callers decide whether to append rows.
            this.LogActive = true;
        }


        /// <summary>
        /// Stops the logging
        /// </summary>
        public void StopLog()
        {
            this.LogActive = false;
        }

        private void PrepareLog()
        {
            var builder = Texts.Time + "\t";

            // Tabs go between columns only, not after the last caption. With channels A and B the
            // header is the Texts.Time caption, A and B separated by tabs.
            for (var i = 0; i < this.inputChannelList.Count; i++)
            {
                builder += this.inputChannelList[i].Caption;
                if (i < this.inputChannelList.Count - 1)
                {
                    builder += "\t";
                }
            }

            this.log.Add(builder);
        }

        /// <summary>
        /// Updates the log for all configuration elements
        /// </summary>
        public void UpdateLog()
        {
            // Columns follow the same channel order as the header. A reload between StartLog and
            // UpdateLog can make rows disagree with the header.
            var builder = DateTime.Now.FormatTime() + "\t";

            for (var i = 0; i < this.inputChannelList.Count; i++)
            {
                builder += this.inputChannelList[i].Data;
                if (i < this.inputChannelList.Count - 1)
                {
                    builder += "\t";
                }
            }

            this.log.Add(builder);
        }

        /// <summary>
        /// Saves the current available logs to a file
        /// </summary>
        /// <param name="filePath">the path to file</param>
        /// <returns>the result of save operation</returns>
        public ResultClass SaveLog(PathClass filePath)
        {
            // Saving does not clear the log, so a later save writes all earlier lines again plus
            // any new ones.
            var lines = new string[this.log.Count];
            this.log.CopyTo(lines);

            return FileUtilities.WriteAllLines(filePath, lines);
        }
    }
}
