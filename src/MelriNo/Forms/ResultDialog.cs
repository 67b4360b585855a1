/*
 * Builds and shows a modal one-page dialog for a ResultClass. The caption and icon fall back to
 * hint and question, or to error, depending on the result's truth value. The page shows the
 * wrapped error message or a no-error text, and a Details link opens the details in a memo window.
 * The static Execute is the entry point; it sets the caption and icon before the dialog is built.
 */
using System.Windows.Forms;
using System.Drawing;
using MelriNo.Io;

namespace MelriNo.Forms
{


    internal sealed class ResultDialog
    {


        ResultClass result;

        DialogClass dialog;

        string caption;

        Image icon;


        private ResultDialog(ResultClass result)
        {
            this.result = result;
            dialog = new DialogClass();
        }


        /// <summary>
        /// Registered through the page's click event only when details exist. It opens the details
        /// in a memo window with an Ok button.
        /// </summary>
        private void DetailsEvent(PageClass sender, PageEventArgs e)
        {
            StandardWindows.ShowMemoMessage(MessageIconEnum.Question, Texts.Details, result.Details,
                MessageButtonsEnum.Ok);
        }


        private void CreateDialog()
        {
            PageClass page = new PageClass("", "", 1);
            if (string.IsNullOrEmpty(caption))
            {
                // The result is tested through its conversion to bool: true picks the hint
                // caption, false the error caption.
                if (result)
                {
                    dialog.Header.Caption = Texts.Hint;
                }
                else
                {
                    dialog.Header.Caption = Texts.ErrorText;
                }
            }
            else
            {
                dialog.Header.Caption = caption;
            }

            if (icon == null)
            {
                if (result)
                {
                    dialog.Header.SetMessageIcon(MessageIconEnum.Question);
                }
                else
                {
                    dialog.Header.SetMessageIcon(MessageIconEnum.Error);
                }
            }
            else
            {
                dialog.Header.Icon = icon; 
            }

            if (string.IsNullOrEmpty(result.ErrorMessage))
            {
                page.InsertLabel("Text", Texts.NoErrorText);
            }
            else
            {
                // Wraps the message at 80 characters using StandardWindows.WordWrap.
                page.InsertLabel("Text", StandardWindows.WordWrap(result.ErrorMessage, 80));
            }

            // Any Details value other than the empty string, null included, adds the link.
            if (result.Details != string.Empty)
            {
                page.InsertLinkLabel("Details", Texts.Details);
                page.AddClickEvent(new PageEventHandler(DetailsEvent));
            }

            dialog.PageBox.Add(page);
            dialog.Footer.InsertMessageButtons(MessageButtonsEnum.Ok);
        }


        private void Execute()
        {
            CreateDialog();
            dialog.ShowModal();
        }


        public static void Execute(string caption, Image icon, ResultClass result)
        {
            ResultDialog resultDialog = new ResultDialog(result);
            resultDialog.caption = caption;
            resultDialog.icon = icon;
            resultDialog.Execute();
        }


    }


}
