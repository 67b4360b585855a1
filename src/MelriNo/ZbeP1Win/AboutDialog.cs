using System;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.ZbeP1Win.Properties;
using MelriNo.Dranerel;
using MelriNo.Io;
using MelriNo.ZbeP1Win.LorsaRo;
using System.Diagnostics;
using System.Reflection;

namespace MelriNo.ZbeP1Win
{
    /// ---------------------------------------------------------------------
    /// <summary>
    /// Der Info-Dialog der Anwendung.
    /// </summary>
    /// ---------------------------------------------------------------------
    public class AboutDialogClass : ManagedDialogClass
    {
        #region --- Private constants ---------------------------------------
        /// <summary>
        /// Preview pattern filled from the major, minor, build and private product parts. Only the
        /// first two are padded to two digits, so 3, 7, 12 and 5 give "P03*07-12-5".
        /// </summary>
        private const string SoftwareIdPreview = "P{0:00}*{1:00}-{2}-{3}";
        #endregion

        #region --- Private instance variables -------------------------------
        private PageClass page;
        #endregion

        #region --- Private variables --------

        /// <summary>
        /// Release pattern built from the major and minor parts only, so 3 and 7 give "V03.07".
        /// </summary>
        private string SoftwareIdRelease = "V{0:00}.{1:00}";
        #endregion

        #region --- Construction and Destruction ----------------------------
        /// ---------------------------------------------------------------------
        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// ---------------------------------------------------------------------
        public AboutDialogClass(string name)
            : base(name)
        {
            // create header
            BaseDialog.Header.Caption = Texts.AdCaption;
            BaseDialog.Header.Icon = MelriNo.ZbeP1Win.Properties.Resources.zbe_p1.ToBitmap();

            // create data page
            page = new PageClass("AboutPage", "", 2);

            // information from assembly
            Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
            // Version data comes from the file version resource of the assembly file on disk,
            // which is read through its location.
            FileVersionInfo f = FileVersionInfo.GetVersionInfo(a.Location);

            page.BeginSubpanel("RightPanel", 1, 2);
            page.InsertLabel("CompanyCapitonLabel", Texts.AdCompany);
            page.InsertLabel("Company", Application.CompanyName);
            page.InsertLabel("SoftwareName", Texts.AdProduct);
            page.InsertLabel("ProgramName", f.ProductName);
            page.InsertLabel("ProgramVersion", Texts.AdVersion);
            // Format -> Vxx.xx
            string swVersion = String.Format(SoftwareIdRelease, f.ProductMajorPart, f.ProductMinorPart);

            // An asterisk at the start of the file description marks a preview build, and the
            // preview string replaces the release string.
            if (f.FileDescription.StartsWith("*"))
            {
                // Format -> Pxx*xx-xxxx-xxxx
                swVersion = String.Format(SoftwareIdPreview, f.ProductMajorPart, f.ProductMinorPart, f.ProductBuildPart, f.ProductPrivatePart);
            }

            page.InsertLabel("VersionNumber", swVersion);

            page.EndSubPanel();

            PictureBox p = page.InsertPictureBox("LogoPictureBox", 200, 47);
            p.Image = Resources.JALNONIX_200;

            page.InsertLabel("", "");
            page.NextRow();

            page.InsertLabel("Copyright", Texts.AdCopyright);
            page.InsertLinkLabel("internetLink", "http://www.vendor.example");

            // insert page into page box
            BaseDialog.PageBox.Add(page);

            // insert Ok button 
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
        }
        #endregion
    }
}
