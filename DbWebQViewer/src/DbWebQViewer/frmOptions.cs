/*
 * Options dialog that takes viewer settings through public fields and hands a result back through
 * the same fields. The caller sets the fields and shows the form; frmOptions_Load copies them into
 * the controls and then disables most controls, so only the print-annotations box can change, and
 * only when AnnotationsEnabled is true. btnOK_Click writes AnnotationsPrint back and sets
 * OKClicked, which the caller can check after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DbArchiveLib;

namespace DbWebQViewer
{
    public partial class frmOptions : Form
    {
        public frmOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays false on Cancel, so the caller can tell whether AnnotationsPrint was written back.
        /// </summary>
        public bool OKClicked = false;
        public bool EmailEnabled = true;
        public bool EmailLookupEnabled = true;
        /// <summary>
        /// Type strings are compared with "SERVER" ignoring case; any other value, such as
        /// "CLIENT", selects the local client option, and a null value throws in frmOptions_Load.
        /// </summary>
        public string EmailType = "CLIENT";
        public bool FaxEnabled = true;
        public bool FaxLookupEnabled = true;
        public string FaxType = "CLIENT";
        public bool PrintEnabled = true;
        public string PrintType = "CLIENT";
        public string PrintPrinter = "";
        
        public bool AnnotationHeader = true;
        public bool AnnotationsDisplay = true;
        public bool AnnotationsGraphical = true;
        public bool AnnotationsPrint = false;
        public int AnnotationsFontSize = 20;
        
        public bool LinksEnabled = true;
        
        /// <summary>
        /// Read only in frmOptions_Load, so it must be set before the form is shown to let the user
        /// change the print-annotations box.
        /// </summary>
        public bool AnnotationsEnabled = false;

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Load runs only before the form is first shown, so fields must be filled before that;
        /// values set later, or before showing a hidden form again, do not reach the controls.
        /// </summary>
        private void frmOptions_Load(object sender, EventArgs e)
        {
            chkMailEnabled.Checked = EmailEnabled;
            if (EmailType.ToUpper() == "SERVER")
            {
                optMailClient.Checked = false;
                optMailServer.Checked = true;
            }
            else
            {
                optMailClient.Checked = true;
                optMailServer.Checked = false;
            }
            chkMailLookup.Checked = EmailLookupEnabled;

            chkFaxEnabled.Checked = FaxEnabled;
            if (FaxType.ToUpper() == "SERVER")
            {
                optFaxClient.Checked = false;
                optFaxServer.Checked = true;
            }
            else
            {
                optFaxClient.Checked = true;
                optFaxServer.Checked = false;
            }
            chkFaxLookup.Checked = FaxLookupEnabled;

            chkPrintImageEnabled.Checked = PrintEnabled;
            if (PrintType.ToUpper() == "SERVER")
            {
                optPrintImageClient.Checked = false;
                optPrintImageServer.Checked = true;
            }
            else
            {
                optPrintImageClient.Checked = true;
                optPrintImageServer.Checked = false;
            }

            txtImageServerPrinter.Text = PrintPrinter;
            
            chkAnnotPrint.Checked = AnnotationsPrint;
            chkAnnotAutoDisplay.Checked = AnnotationsDisplay;
            chkAnnotGraphical.Checked = AnnotationsGraphical;
            chkAnnotHeader.Checked = AnnotationHeader;
            // The font size shows as plain digits, so 20 becomes "20"; the box is made read-only
            // below and its text is never parsed back.
            txtAnnotFontSize.Text = AnnotationsFontSize.ToString();

            chkLinksEnabled.Checked = LinksEnabled;

            // fax and mail not yet available
            chkFaxEnabled.Enabled = false;
            optFaxClient.Enabled = false;
            optFaxServer.Enabled = false;
            chkFaxLookup.Enabled = false;
            chkMailEnabled.Enabled = false;
            optMailClient.Enabled = false;
            optMailServer.Enabled = false;
            chkMailLookup.Enabled = false;

            // printing not enabled yet
            chkPrintImageEnabled.Enabled = false;
            optPrintImageServer.Enabled = false;
            optPrintImageClient.Enabled = false;
            lblImageServerPrinter.Enabled = false;
            txtImageServerPrinter.ReadOnly = true;

            // annotations not yet available
            chkAnnotAutoDisplay.Enabled = false;
            chkAnnotGraphical.Enabled = false;
            chkAnnotHeader.Enabled = false;
            chkAnnotPrint.Enabled = AnnotationsEnabled;
            lblAnnotFontSize.Enabled = false;
            txtAnnotFontSize.ReadOnly = true;

            chkLinksEnabled.Enabled = false; 
        }

        /// <summary>
        /// Hides the form without touching OKClicked or any field; btnCancel also carries
        /// DialogResult.Cancel, so a modal dialog ends with that result.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Only AnnotationsPrint is read back, since every other control is disabled or read-only
        /// in frmOptions_Load.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            AnnotationsPrint = chkAnnotPrint.Checked;
            OKClicked = true;
            // Ending the dialog through its result keeps the form and its fields alive, so the
            // caller can read them after the dialog returns, and enables the owner again.
            DialogResult = DialogResult.OK;
        }
    }
}
