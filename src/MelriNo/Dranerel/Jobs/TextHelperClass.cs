using System.Collections.Generic;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Collects text ids (e.g. result texts of transmitted data) and gets their texts by ProvideText; id 0 means no text.
    /// </summary>
    public class TextHelperClass : ITextSupport
    {
        private List<ushort> ids = new List<ushort>();
        private List<string> texts = new List<string>();

        /// <summary>
        /// Adds a text id.
        /// </summary>
        public void Add(ushort id)
        {
            ids.Add(id);
            // Adding an empty text keeps texts parallel to ids, so Get(index) returns "" for this
            // entry until NotifyText runs.
            texts.Add("");
        }

        /// <summary>
        /// Gets the text of the id at the index, "" if there is none.
        /// </summary>
        public string Get(int index)
        {
            return texts[index];
        }

        /// <summary>
        /// The ids other than 0, null if there are none.
        /// </summary>
        public IList<ushort> GetTextIds()
        {
            List<ushort> result = ids.FindAll(id => id != 0);
            // When every id is 0 this returns null, not an empty list.
            return result.Count > 0 ? result : null;
        }

        /// <summary>
        /// Takes the texts of the ids.
        /// </summary>
        public void NotifyText(TextsClass texts)
        {
            for (int index = 0; index < ids.Count; index++)
            {
                // Id 0 is never looked up and always gets "".
                this.texts[index] = ids[index] != 0 ? texts.GetText(ids[index]) : "";
            }
        }
    }
}
