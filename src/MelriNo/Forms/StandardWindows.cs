/*
 * Static helpers for common modal windows. They cover message boxes built from DialogClass pages,
 * a memo window sized from text metrics, result dialogs, a one-line text prompt, and wrappers
 * around the WinForms save, open and folder dialogs. Message texts pass through WordWrap, which
 * breaks long lines and prefers to cut after a separator character. File and folder prompts return
 * an empty PathClass, or an empty list, when the user cancels. Message dialogs return the
 * ShowModal result.
 */
using System;
using System.Drawing;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using MelriNo.Io;
using MelriNo.Graphic;

namespace MelriNo.Forms
{
    public static class StandardWindows
    {

        /// <summary>
        /// A plain Ok message with no icon and an empty caption.
        /// </summary>
        public static MessageResultEnum ShowMessage(string text)
        {
            return ShowMessage(MessageIconEnum.None, "", text, MessageButtonsEnum.Ok);
        }


        public static MessageResultEnum ShowMessage(MessageIconEnum messageIcon, string caption, string text)
        {
            return ShowMessage(messageIcon, caption, text, MessageButtonsEnum.Ok);
        }


        /// <summary>
        /// Throws on null text. It returns the ShowModal result, meaning the button the user
        /// pressed.
        /// </summary>
        public static MessageResultEnum ShowMessage(MessageIconEnum messageIcon, string caption,
            string text, MessageButtonsEnum messageButtons)
        {
            if (text == null) throw new ArgumentNullException("text");

            DialogClass dialog = new DialogClass();
            dialog.Header.Caption = caption;
            dialog.Header.SetMessageIcon(messageIcon);
            PageClass page = new PageClass("", "", 1);
            page.InsertLabel("", WordWrap(text, 80));
            dialog.PageBox.Add(page);
            dialog.Footer.InsertMessageButtons(messageButtons);

            return dialog.ShowModal();
        }


        /// <summary>Char array of seperators</summary>
        private readonly static char[] seperatorArray = new char[] {'.', ';', ':', ',', ')',
            '/', '\\', '-', '+', ' ', '!', '?', '}', '*', '>'};


        /// <summary>
        /// Splits each input line longer than lineLength into pieces of at most lineLength
        /// characters. In each window it cuts after the last separator if the piece up to that
        /// point is at least min characters; otherwise it cuts hard at the window's end. Every
        /// emitted line, the last included, ends with a newline. Each piece cut from a long line
        /// also loses its leading whitespace.
        /// </summary>
        public static string WordWrap(string text, int lineLength)
        {
            if (text == null) throw new ArgumentNullException("text");
            if (lineLength < 1) throw new ArgumentOutOfRangeException("lineLength", "lineLength < 1");

            var sp = new StringParserClass(text);
            var sb = new StringBuilder();

            string line = null;
            string subText = null;
            string subLine = null;

            int k = 0;
            int position = 0;

            int len;
            // min is taken from the requested length before the clamp below. For example, 80 gives
            // 80/3*2 = 52, while 10 gives 6 even though lines are then split at 30.
            int min = lineLength / 3 * 2;

            // Requests under 30 are raised to 30, so lines are never split into pieces narrower
            // than 30 characters.
            if (lineLength < 30) lineLength = 30;

            line = sp.GetNextLine();
            while (line != null)
            {
                // Lines that already fit are kept unchanged, leading whitespace included.
                if (line.Length <= lineLength)
                {
                    sb.AppendLine(line);
                }
                else
                {
                    k = 0;
                    len = line.Length;
                    position = 0;
                    while (position < len)
                    {
                        if (len - position  > lineLength)
                        {
                            subText = line.Substring(position, lineLength);
                        }
                        else
                        {
                            subText = line.Substring(position);
                        }
                        k = lineLength;
                        if (subText.Length > 0)
                        {
                            // Worked case with lineLength 80 and a 100-character line whose last
                            // separator is a space at index 60. The first piece is 61 characters,
                            // which is at least 52, so it is emitted and position moves to 61. The
                            // remaining 39 characters fit in one window and, being shorter than
                            // 52, are emitted whole.
                            k = subText.LastIndexOfAny(seperatorArray);
                            subLine = subText.Substring(0, k + 1).TrimStart();
                            // When there is no separator (k is -1 and subLine is empty) or the cut
                            // would leave too short a line, the whole window is emitted. Position
                            // then advances by the window's length, a hard break that may fall
                            // mid-word.
                            if (k > -1 && subLine.Length >= min)
                            {
                                sb.AppendLine(subLine);
                                // Moves past the separator, which stays at the end of the emitted
                                // line.
                                k++;
                            }
                            else
                            {
                                k = subText.Length;
                                subText = subText.TrimStart();
                                // Pieces that contain only whitespace produce no line.
                                if (subText.Length > 0)
                                {
                                    sb.AppendLine(subText);
                                }
                            }
                        }
                        position += k;
                    }
                }
                line = sp.GetNextLine();
            }

            return sb.ToString();
        }


        /// <summary>
        /// Estimates rows and width for a memo box. Each line counts as length/80 + 1 rows, so a
        /// 170-character line counts as 3 and an empty line as 1. lineWidth is the longest line's
        /// length in characters.
        /// </summary>
        public static void GetTextMetrics(string text, out int lineCount, out int lineWidth)
        {
            if (text == null) throw new ArgumentNullException("text");

            lineCount = 0;
            int lineLength = 0;
            StringParserClass parser = new StringParserClass(text);
            string line = null;
            lineWidth = 0;

            line = parser.GetNextLine();
            while (line != null)
            {
                lineLength = line.Length;
                if (lineWidth < lineLength) lineWidth = lineLength;
                lineCount += lineLength / 80 + 1;
                line = parser.GetNextLine();
            }
        }


        /// <summary>
        /// Shows the full, unwrapped text in a read-only multiline box sized from GetTextMetrics.
        /// The page is then anchored before the dialog is shown.
        /// </summary>
        public static MessageResultEnum ShowMemoMessage(MessageIconEnum messageIcon, string caption,
            string text, MessageButtonsEnum messageButtons)
        {
            if (text == null) throw new ArgumentNullException("text");

            DialogClass dialog = new DialogClass();
            dialog.Header.Caption = caption;
            dialog.Header.SetMessageIcon(messageIcon);
            PageClass page = new PageClass("", "", 1);

            //Lines length and width of multiline
            int lines = 0;
            int charInLine = 0;

            //Get height and width of multiline
            GetTextMetrics(text, out lines, out charInLine);
            
            //minimum lines
            if (lines < 5) lines = 5;
            else if (lines > 20) lines = 20;
            // The width is clamped to 30 to 80 characters, matching the 80-character row estimate.
            if (charInLine < 30) charInLine = 30;
            else if (charInLine > 80) charInLine = 80;
            page.InsertReadOnlyMultilineTextBox("", text, charInLine, lines);
            page.Anchor();
            page.AnchorVertical();
            dialog.PageBox.Add(page);
            dialog.Footer.InsertMessageButtons(messageButtons);
            return dialog.ShowModal();
        }


        /// <summary>
        /// Passes a null caption and icon, which ResultDialog replaces with defaults chosen from
        /// the result.
        /// </summary>
        public static void ShowResultMessage(ResultClass result)
        {
            ResultDialog.Execute(null, null, result);
        }


        public static void ShowResultMessage(string caption, ResultClass result)
        {
            ResultDialog.Execute(caption, null, result);
        }


        public static void ShowResultMessage(Image icon, string caption, ResultClass result)
        {
            if (result == null) throw new ArgumentNullException("text");
            
            ResultDialog.Execute(caption, icon, result);
        }


        /// <summary>
        /// Starts in the default path's directory when it has one, and suggests its file name
        /// without the extension. Returns an empty path on cancel; assigning strings to PathClass
        /// relies on its implicit conversion.
        /// </summary>
        public static PathClass PromptForSave(PathClass defaultFilePath, string defaultExtension, string filter)
        {
            PathClass path = "";
            SaveFileDialog dialog = new SaveFileDialog();
            string defaultFileName = defaultFilePath.FileNameWithoutExtension;
            string defaultDirectory = defaultFilePath.Directory;
            if (defaultDirectory != "") dialog.InitialDirectory = defaultDirectory;
            dialog.DefaultExt = defaultExtension;
            dialog.Filter = filter;
            dialog.Title = MelriNo.Forms.Texts.StandardWindowSaveAsTitle;
            dialog.FileName = defaultFileName;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                path = dialog.FileName;
            }
            return path;
        }


        /// <summary>
        /// Returns a read-only list of the chosen files, which is empty when the user cancels.
        /// </summary>
        public static IList<PathClass> PromptForMultipleOpen(string defaultExtension, string filter)
        {
            List<PathClass> result = new List<PathClass>();
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = defaultExtension;
            dialog.Filter = filter;
            dialog.Title = MelriNo.Forms.Texts.StandardWindowOpenTitle;
            dialog.Multiselect = true;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                int length = dialog.FileNames.Length;
                for (int i = 0; i < length; i++)
                {
                    result.Add(dialog.FileNames[i]);
                }
            }
            return result.AsReadOnly();
        }


        public static PathClass PromptForSingleOpen(string defaultExtension, string filter)
        {
            return PromptForSingleOpen(defaultExtension, filter, null);
        }

        /// <summary>
        /// A null initial directory leaves the dialog's own default, and cancelling yields an empty
        /// path.
        /// </summary>
        public static PathClass PromptForSingleOpen(string defaultExtension, string filter, PathClass initalDirectory)
        {
            PathClass result = "";
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = defaultExtension;
            dialog.Filter = filter;
            dialog.Title = MelriNo.Forms.Texts.StandardWindowOpenTitle;
            dialog.Multiselect = false;
            if (initalDirectory != null) dialog.InitialDirectory = initalDirectory;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                result = dialog.FileName;
            }
            return result;
        }


        /// <summary>
        /// On Ok the selected folder gets PathClass.Separator appended, so the result reads as a
        /// directory path. Cancelling yields an empty path.
        /// </summary>
        public static PathClass PromptForFolder(string defaultPath, string description)
        {
            PathClass result = "";
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = description;
            dialog.ShowNewFolderButton = true;
            dialog.SelectedPath = defaultPath;
            
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                result = dialog.SelectedPath + PathClass.Separator;
            }
            return result;
        }


        /// <summary>
        /// Asks for one line of text in an edit box named Input, prefilled with defaultValue. It
        /// returns the entered text only on Ok; any other result returns an empty string, which
        /// cannot be told apart from an empty entry.
        /// </summary>
        public static string Prompt(string caption, string text, string defaultValue = "")
        {
            if (text == null) throw new ArgumentNullException("text");

            DialogClass dialog = new DialogClass();
            dialog.Header.Caption = caption;
            dialog.Header.SetMessageIcon(MessageIconEnum.Edit);
            PageClass page = new PageClass("", "", 1);
            page.InsertLabel("", WordWrap(text, 80));
            // The name Input links this box to the SetText and GetText calls below.
            page.InsertTextBox("Input", "", 20);
            page.Stretch();
            page.SetText("Input", defaultValue);
            dialog.PageBox.Add(page);
            dialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);

            MessageResultEnum result = dialog.ShowModal();
            string value = "";
            if (result == MessageResultEnum.Ok)
            {
                value = page.GetText("Input");
            }

            return value;
        }


    }


}
