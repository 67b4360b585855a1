/*
 * Carries one text command and its result, and lets a text looked up by id replace that result
 * through ITextSupport.
 */
using System;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Device.Service
{
    public class CommandDataClass : ITextSupport
    {
        public string Command { get; set; }
        
        // result
        public string ResultText { get; internal set; }

        // support functions for handling texts from database
        public bool HasTextId { get; internal set; }
        public UInt16 TextId { get; internal set; }

        // methods

        public void Clear()
        {
            // Resets to an empty command with no text id, so GetTextIds yields null until
            // HasTextId is set again.
            Command = "";
            ResultText = "";

            HasTextId = false;
            TextId = 0;
        }

        public IList<UInt16> GetTextIds()
        {
            if (HasTextId)
            {
                List<UInt16> list = new List<ushort>(1);
                list.Add(TextId);
                return list.AsReadOnly();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites ResultText with the text for TextId, even when HasTextId is false.
        /// </summary>
        public void NotifyText(TextsClass texts)
        {
            ResultText = texts.GetText(TextId);
        }
    }
}
