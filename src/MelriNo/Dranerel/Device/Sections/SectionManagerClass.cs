using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// The manager for the HPG struct sections and groups
    /// </summary>
    public class SectionManagerClass : ITextSupport
    {
        #region Construction

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="device">
        /// the device itself
        /// </param>
        public SectionManagerClass(DeviceClass device)
        {
            this.Device = device;
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Gets the device to which this section manager belongs
        /// </summary>
        public DeviceClass Device { get; private set; }

        /// <summary>
        /// Gets or sets whether the parameter file has to include
        /// an crc in the html header for checking validity.
        /// </summary>
        public bool CrcInHtmlRequired { get; set; }

        /// <summary>
        /// Gets or sets whether a parameter file with an invalid crc in
        /// the header should be rejected or not.
        /// </summary>
        public bool TreatInvalidCrcInHtmlAsError { get; set; }

        #endregion // Properties

        #region Methods

        #region Resources

        /// <summary>
        /// Gets the configxml filename
        /// </summary>
        /// <param name="ids">
        /// The ids determining the filename
        /// </param>
        /// <returns>
        /// Path with filename, not existing
        /// </returns>
        private static PathClass GetDefaultXmlFilePath(IList<int> ids)
        {
            // Builds the name from the ids in list order, e.g. ids {3, 7} give
            // "ConfigGroup-3-7.xml" and an empty list gives "ConfigGroup.xml". The directory is
            // fixed here; overloads that take a directory replace it.
            string entry = @"G:\He_ftg\ParaBase\xml\ConfigGroup";
            for (int i = 0; i < ids.Count; ++i)
            {
                entry += String.Format("-{0}", ids[i]);
            }
            entry += ".xml";
            return new PathClass(entry);
        }

        /// <summary>
        /// Finds the file by searching in the given directory for a
        /// file name containing the group id
        /// </summary>
        /// <param name="searchPath">
        /// The directory to search
        /// </param>
        /// <param name="id">
        /// The groupId
        /// </param>
        /// <returns>
        /// Path with filename, or the search path if no file was found
        /// </returns>
        private static PathClass FindXmlFile(PathClass searchPath, int id)
        {
            PathClass[] filePaths;
            ResultClass result = DirectoryUtilities.GetFiles(searchPath, out filePaths);
            // Starts as the search path, so a failed listing or no match returns the directory
            // itself. ReadFromXmlFile(int) tells that case apart by the file name.
            PathClass path = searchPath;
            if (result)
            {
                for (int i = 0; i != filePaths.Length; ++i)
                {
                    // The id must not touch another digit. If the id formats as 12, "Group12.xml"
                    // and "Cfg-12-a.xml" match, but "Group123.xml" and "112.xml" do not. The first
                    // match in listing order wins.
                    if (Regex.IsMatch(filePaths[i].FileName, @"(?<!\d)" + id.Format() + @"(?!\d)"))
                    {
                        path = filePaths[i];
                        break;
                    }
                }
            }
            return path;
        }

        #endregion // Resources

        #region Sections

        /// <summary>
        /// Gets the section with given id
        /// </summary>
        /// <param name="sectionId">
        /// The id of the section
        /// </param>
        /// <returns>
        /// section or null if not found by id
        /// </returns>
        public SectionClass GetSectionById(int sectionId)
        {
            SectionClass section = null;
            // Ids are unique because AddSection replaces entries by id, so the first match is the
            // only one.
            foreach (SectionClass element in this.sectionList)
            {
                if (element.Id == sectionId)
                {
                    section = element;
                    break;
                }
            }
            return section;
        }

        /// <summary>
        /// Gets the section with the given name
        /// </summary>
        /// <param name="name">
        /// Name of the section looking for
        /// </param>
        /// <returns>
        /// section or null if not found
        /// </returns>
        public SectionClass GetSectionByName(string name)
        {
            SectionClass section = null;
            foreach (SectionClass element in this.sectionList)
            {
                // Names are not deduplicated. With several sections of one name, the one earliest
                // in the list is returned.
                if (element.Name == name)
                {
                    section = element;
                    break;
                }
            }
            return section;
        }

        /// <summary>
        /// Gets the sections of the group with given id.
        /// </summary>
        /// <param name="groupId">
        /// Id of group
        /// </param>
        /// <returns>
        /// Read only list of sections
        /// </returns>
        public IList<SectionClass> GetSectionsByGroupId(int groupId)
        {
            List<SectionClass> sectionList = new List<SectionClass>();
            // An unknown group id gives an empty list rather than null.
            GroupClass group = this.GetGroupById(groupId);
            if (group != null)
            {
                for (int i = 0; i < group.Length; ++i)
                {
                    // A section id in the group with no matching section adds a null entry. The
                    // list length therefore always equals group.Length.
                    sectionList.Add(this.GetSectionById(group.GetSectionId(i)));
                }
            }
            return sectionList.AsReadOnly();
        }

        #endregion // Sections

        #region Groups

        /// <summary>
        /// Gets the group by id
        /// </summary>
        /// <param name="groupId">
        /// Id of the group
        /// </param>
        /// <returns>
        /// Group or null if not found
        /// </returns>
        public GroupClass GetGroupById(int groupId)
        {
            GroupClass group = null;
            foreach (GroupClass item in this.groupList)
            {
                if (item.Id == groupId)
                {
                    group = item;
                    break;
                }
            }
            return group;
        }

        /// <summary>
        /// Gets the group by name
        /// </summary>
        /// <param name="name">
        /// Name of the group to find
        /// </param>
        /// <returns>
        /// Group or null not found
        /// </returns>
        public GroupClass GetGroupByName(string name)
        {
            GroupClass group = null;
            foreach (GroupClass item in this.groupList)
            {
                if (item.Name == name)
                {
                    group = item;
                    break;
                }
            }
            return group;
        }

        /// <summary>
        /// Gets the amount of groups
        /// </summary>
        /// <returns>
        /// Amount of groups
        /// </returns>
        public int GetGroupCount()
        {
            return this.groupList.Count;
        }

        /// <summary>
        /// Gets all groups as readonly list
        /// </summary>
        /// <returns>
        /// read only list of groups
        /// </returns>
        public IList<GroupClass> GetGroups()
        {
            return this.groupList.AsReadOnly();
        }

        #endregion // Groups

        #region XML

        /// <summary>
        /// Calls the Xml reader method and passes this manager as argument
        /// </summary>
        /// <param name="reader">
        /// the xml reader
        /// </param>
        /// <exception cref="FormatException">
        /// Unexpected xml element
        /// </exception>
        public void ReadFromXml(CommonXmlReaderClass reader)
        {
            // The element order is fixed: texts first, then sections, then groups. Texts must be
            // read before NotifyText at the end can apply them.
            reader.ReadStartElement("DranerelConfigStructureFile");
            reader.ReadStartElement("TextSection");
            this.Device.TextManager.ReadFromXml(reader);

            //Sections
            reader.ReadStartElement("ConfigSectionList");
            while (true)
            {
                // Elements other than ConfigSection are skipped. Only the closing tag ends the
                // loop.
                string element = reader.ReadElement();
                if (element == "\\ConfigSectionList")
                {
                    break;
                }
                if (element == "ConfigSection")
                {
                    SectionClass section = SectionClass.CreateFromXml(reader);
                    // Sections are not cleared before reading, unlike groups. Sections already
                    // held but absent from the file stay, and ones with the same id are replaced.
                    this.AddSection(section);
                }
            }

            //Groups
            reader.ReadStartElement("GroupList");
            this.ClearGroups(); //All existing groups are obsolete now, when reading from XML
            while (true)
            {
                string element = reader.ReadElement();
                if (element == "\\GroupList")
                {
                    break;
                }
                if (element == "Group")
                {
                    GroupClass group = GroupClass.CreateFromXml(reader);
                    this.AddGroup(group);
                }
            }
            // Runs after both lists are filled, so the newly read groups and sections receive the
            // texts just loaded.
            this.NotifyText(this.Device.TextManager.CurrentTexts);
        }

        /// <summary>
        /// Reads the xml configuration file of the device and fill's the
        /// sections manager
        /// </summary>
        /// <param name="filePath">
        /// Path with file name
        /// </param>
        /// <returns>
        /// Result, not ok if some reading error occurred
        /// </returns>
        public ResultClass ReadFromXmlFile(PathClass filePath)
        {
            ResultClass result = true;
            if (FileUtilities.Exists(filePath))
            {
                CommonXmlReaderClass reader = new CommonXmlReaderClass();
                // Encoding.Default is the platform's default encoding, so the same file may decode
                // differently on another system.
                result = reader.LoadFromFile(filePath, this.ReadFromXml, System.Text.Encoding.Default);
            }
            else
            {
                result.ErrorMessage = String.Format(Texts.ConfigXmlFileNotFound, filePath);
            }
            return result;
        }

        /// <summary>
        /// Reads the xml configuration file corresponding to the given
        /// group id from the directory given in directory and fill's the
        /// sections manager.
        /// </summary>
        /// <param name="groupIds">
        /// The ids determining the filename
        /// </param>
        /// <param name="directory">
        /// The directory with the file to open
        /// </param>
        /// <returns>
        /// Result, not ok if file not found or some reading error occurred
        /// </returns>
        public ResultClass ReadFromXmlFile(IList<int> groupIds, PathClass directory)
        {
            PathClass filePath = GetDefaultXmlFilePath(groupIds);
            // Only the file name of the default path is kept; its fixed directory is swapped for
            // the given one.
            filePath = filePath.ReplaceDirectory(directory);
            return this.ReadFromXmlFile(filePath);
        }

        /// <summary>
        /// Reads the xml configuration file corresponding to the given
        /// group id and fill's the sections manager.
        /// </summary>
        /// <param name="groupIds">
        /// The ids determining the filename
        /// </param>
        /// <returns>
        /// Result, not ok if file not found or some reading error occurred
        /// </returns>
        public ResultClass ReadFromXmlFile(IList<int> groupIds)
        {
            PathClass filePath = GetDefaultXmlFilePath(groupIds);
            return this.ReadFromXmlFile(filePath);
        }

        /// <summary>
        /// Reads the xml configuration file corresponding to the given
        /// group id from the directory given in directory and fill's the
        /// sections manager.
        /// </summary>
        /// <param name="groupId">
        /// The group id
        /// </param>
        /// <param name="directory">
        /// The directory with the file to open
        /// </param>
        /// <returns>
        /// Result, not ok if file not found or some reading error occurred
        /// </returns>
        public ResultClass ReadFromXmlFile(int groupId, PathClass directory)
        {
            PathClass filePath = FindXmlFile(directory, groupId);
            return this.ReadFromXmlFile(filePath);
        }

        /// <summary>
        /// Reads the xml configuration file corresponding to the given
        /// group id from the default configuration directory and fill's the
        /// sections manager.
        /// </summary>
        /// <param name="groupId">
        /// The group id
        /// </param>
        /// <returns>
        /// Result, not ok if file not found or some reading error occurred
        /// </returns>
        public ResultClass ReadFromXmlFile(int groupId)
        {
            PathClass filePath = FindXmlFile((PathClass)DirectoryConstants.Map(@"G:\He_ftg\ParaBase\xml\"), groupId);
            // An empty file name means FindXmlFile found no match and returned the directory
            // itself.
            if (filePath.FileName != "")
            {
                return this.ReadFromXmlFile(filePath);
            }
            return new ResultClass(String.Format(Texts.ConfigXmlFileNotFound2, groupId));
        }

        #endregion // XML

        #region Adding

        /// <summary>
        /// Adds a section to the manager
        /// </summary>
        /// <param name="section">
        /// The section to add
        /// </param>
        public void AddSection(SectionClass section)
        {
            // first remove if exist
            SectionClass found = null;
            // Keeps section ids unique. A replaced section is appended at the end, so its position
            // in the list, and in GetTextIds output, changes.
            foreach (SectionClass element in this.sectionList)
            {
                if (element.Id == section.Id)
                {
                    found = element;
                    break;
                }
            }
            if (found != null)
            {
                this.sectionList.Remove(found);
            }
            this.sectionList.Add(section);
        }

        /// <summary>
        /// Adds a group to the manger
        /// </summary>
        /// <param name="group">
        /// The group to add
        /// </param>
        public void AddGroup(GroupClass group)
        {
            // first remove if exist
            GroupClass found = null;
            // Keeps group ids unique. A replaced group moves to the end of the list.
            foreach (GroupClass element in this.groupList)
            {
                if (element.Id == group.Id)
                {
                    found = element;
                    break;
                }
            }
            if (found != null)
            {
                this.groupList.Remove(found);
            }

            this.groupList.Add(group);
        }

        #endregion // Adding

        #region ITextSupport Members

        /// <summary>
        /// Gets the list of text ids needed.
        /// </summary>
        public IList<ushort> GetTextIds()
        {
            // Capacity is one id per group plus one per section element. For 2 groups and sections
            // of 3 and 4 elements it is 9. The list still grows if sections return more.
            int capacity = this.groupList.Count;
            foreach (SectionClass element in this.sectionList)
            {
                capacity += element.GetElementCount();
            }
            List<ushort> result = new List<ushort>(capacity);
            // All group text ids come first, then section ids in list order. Duplicates are kept.
            foreach (GroupClass group in this.groupList)
            {
                result.Add(group.TextId);
            }
            foreach (SectionClass section in this.sectionList)
            {
                result.AddRange(section.GetTextIds());
            }
            return result.AsReadOnly();
        }

        /// <summary>
        /// Notify new texts
        /// </summary>
        /// <param name="texts">
        /// New texts
        /// </param>
        public void NotifyText(TextsClass texts)
        {
            foreach (GroupClass group in this.groupList)
            {
                group.Text = texts.GetText(group.TextId);
            }

            foreach (SectionClass section in this.sectionList)
            {
                section.NotifyText(texts);
            }
        }

        #endregion

        /// <summary>
        /// Clears the groups manager from old entries
        /// </summary>
        public void ClearGroups()
        {
            // Only groups are removed; sections stay.
            this.groupList.Clear();
        }

        #endregion // Methods

        #region Members

        protected List<SectionClass> sectionList = new List<SectionClass>();
        protected List<GroupClass> groupList = new List<GroupClass>();

        #endregion // Members
    }
}
