/*
 * Shows a modal dialog in which the user picks a UI language from those enabled in a flag set. The
 * constructor builds one page with a combo list filled by GetLanguageList, preselects the current
 * language and adds OK and Cancel buttons. The OK handler stores the chosen item, and
 * SelectedUiLanguage returns it after ShowModal. The property stays null unless OK was pressed
 * while an item was selected.
 */
using System.Collections.Generic;
using MelriNo.Forms;

namespace MelriNo.ZbeP1Win
{
    public class SelectLanguageDialogClass
    {
        private Forms.DialogClass baseDialog;
        private Forms.PageClass page;
        private LanguageClass selectedUiLanguage;
        private LanguageEnum supportedLanguages;

        /// <summary>
        /// Gets the selected ui language.
        /// </summary>
        public LanguageClass SelectedUiLanguage
        {
            get
            {
                return selectedUiLanguage;
            }
        }

        /// <summary>
        /// Builds a new list on each call, adding English and then German when their flags are set;
        /// with neither flag it is empty. SetSelectedItem relies on this fixed order, because the
        /// combo indexes follow it.
        /// </summary>
        protected IList<LanguageClass> GetLanguageList()
        {
            List<LanguageClass> langList = new List<LanguageClass>();
            if ((supportedLanguages & LanguageEnum.English) == LanguageEnum.English)
            {
                langList.Add(LanguageClass.CreateByLanguageCode("en-US"));
            }

            if ((supportedLanguages & LanguageEnum.German) == LanguageEnum.German)
            {
                langList.Add(LanguageClass.CreateByLanguageCode("de-DE"));
            }
            return langList;
        }

        public SelectLanguageDialogClass(LanguageEnum supportedLanguages, LanguageClass currentSelectedLanguage)
        {
            baseDialog = new Forms.DialogClass();
            // This assignment must come before GetLanguageList is called below, since that method
            // reads this field.
            this.supportedLanguages = supportedLanguages;
            baseDialog.Header.Caption = Texts.Language;
            baseDialog.Header.Icon = Forms.Icons.Settings_32;

            page = new Forms.PageClass("", "", 2);
            page.InsertCaptionLabel("SelectLanguageCaptionLabel", Texts.SelectLanguage);
            page.InsertComboListBox<LanguageClass>("SelectLanguageComboListBox", 0 ,25 ,GetLanguageList());

            // This call must come after the combo list is inserted, because it selects an entry by
            // its index in that control.
            SetSelectedItem(currentSelectedLanguage);

            page.Stretch();

            baseDialog.PageBox.Add(page);

            baseDialog.Footer.InsertStandardButton(Forms.FooterButtonEnum.OK);
            baseDialog.Footer.InsertStandardButton(Forms.FooterButtonEnum.Cancel);
            baseDialog.Footer.ButtonClick += FooterButtonClick;
        }

        /// <summary>
        /// Matches by language code rather than by reference, because GetLanguageList creates new
        /// instances. If no code matches, no entry is selected. A null argument throws
        /// NullReferenceException.
        /// </summary>
        private void SetSelectedItem(LanguageClass currentSelectedLanguage)
        {
            IList<LanguageClass> items = GetLanguageList(); 

            for (int i = 0; i < items.Count; i++)
            {
                if (currentSelectedLanguage.GetUiLanguageCode() == items[i].GetUiLanguageCode())
                {
                    page.SetSelectedIndex("SelectLanguageComboListBox", i);
                    return;
                }
            }
        }

        private void FooterButtonClick(Forms.FooterClass sender, Forms.FooterEventArgs e)
        {
            if (e.Button == Forms.FooterButtonEnum.OK)
            {
                int selectedIndex = page.GetSelectedIndex("SelectLanguageComboListBox");

                // OK with no selection keeps the dialog open. Buttons other than OK are not
                // handled here, so CloseDialog is left as the footer set it.
                if (selectedIndex != -1)
                {
                    selectedUiLanguage = page.GetSelectedItem<LanguageClass>("SelectLanguageComboListBox");

                    e.CloseDialog = true;
                }
                else
                {
                    e.CloseDialog = false;
                }
            }
        }

        /// <summary>
        /// Returns the dialog's result. The caller reads SelectedUiLanguage afterwards; it holds an
        /// item only when OK was accepted.
        /// </summary>
        public MessageResultEnum ShowModal()
        {
            return baseDialog.ShowModal();
        }
    }
}
