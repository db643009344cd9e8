/*
 * A modal dialog for a printer name that works like the fax dialog. The caller sets PrinterName
 * before showing it, and Load puts it in the box. OK copies the box back, sets OKClicked and ends
 * with DialogResult.OK. Cancel or Escape leaves PrinterName as the caller set it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbWebQViewer
{
    /// <summary>
    /// Asks for the name of the server printer that SVRPRINT sends the document to.
    /// </summary>
    public class frmPrint : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtPrinter;
        private System.Windows.Forms.Label lblPrinter;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;

        /// <summary>
        /// Copied to the box on Load and back only when OK is accepted.
        /// </summary>
        string m_printername = "";
        bool m_okclicked = false;

        public frmPrint()
        {
            InitializeComponent();
        }

        private void frmPrint_Load(object sender, System.EventArgs e)
        {
            txtPrinter.Text = m_printername;
        }

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            m_printername = txtPrinter.Text;
            m_okclicked = true;
            // Ending the dialog through its result keeps the form, so the caller can still read
            // the properties, and enables the owner again.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Hiding ends the dialog without copying the box. The caller gets DialogResult.Cancel from
        /// the button, which is also the form's CancelButton for Escape.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }

        private void InitializeComponent()
        {
            this.txtPrinter = new System.Windows.Forms.TextBox();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Location = new System.Drawing.Point(9, 9);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Text = "Printer";
            this.txtPrinter.Location = new System.Drawing.Point(58, 6);
            this.txtPrinter.Name = "txtPrinter";
            this.txtPrinter.Size = new System.Drawing.Size(330, 20);
            this.txtPrinter.TabIndex = 1;
            this.cmdOK.Location = new System.Drawing.Point(116, 40);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(207, 40);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(400, 75);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblPrinter);
            this.Controls.Add(this.txtPrinter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPrint";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print";
            this.Load += new System.EventHandler(this.frmPrint_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string PrinterName
        {
            get { return m_printername; }
            set { m_printername = value; }
        }

        public bool OKClicked
        {
            get { return m_okclicked; }
            set { m_okclicked = value; }
        }
    }
}
