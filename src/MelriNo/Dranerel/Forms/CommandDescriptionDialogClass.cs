/*
 * Builds a one-page modal dialog with a single text box and an Ok button, and exposes the entered
 * text through Description. ShowModal creates the dialog on its first call and reuses it
 * afterwards. The footer click handler copies the text into Description and then empties the box,
 * so each showing starts blank while Description keeps the last entry.
 */
using MelriNo.Forms;

namespace MelriNo.Dranerel.Forms
{
    class CommandDescriptionDialogClass
    {
        PageClass page;
        DialogClass baseDialog;
        public string Description { get; private set; }

        void CreatDialog()
        {
            baseDialog = new DialogClass();
            baseDialog.Header.Caption = Texts.MakroDescriptionCaption;
            baseDialog.Form.Text = Texts.MakroDescriptionCaption;
            page = new PageClass("", "", 1);
            page.InsertCaptionLabel("", Texts.PleaseEnterDescription);
            page.InsertTextBox("DescriptionTextBox", "", 50);

            baseDialog.PageBox.Add(page);
            baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            baseDialog.Footer.ButtonClick += FooterButtonClickEvent;
        }

        void FooterButtonClickEvent(FooterClass sender, FooterEventArgs e)
        {
            Description = page.GetText("DescriptionTextBox");
            page.SetText("DescriptionTextBox", "");
        }

        public MessageResultEnum ShowModal()
        {
            if (baseDialog == null)
                CreatDialog();

            return baseDialog.ShowModal();
        }
    }
}
