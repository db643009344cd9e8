/*
 * A modal dialog that collects a fax's recipient name, number, company, subject and message. The
 * caller sets the properties before showing it, and Load copies them into the boxes. OK copies the
 * boxes back, sets OKClicked and ends the dialog with DialogResult.OK. Cancel or Escape hides the
 * form without copying, so the properties keep what the caller set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbWebQViewer
{
    /// <summary>
    /// The recipient, cover and message of a server fax.
    /// </summary>
    public class frmFax : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtNumber;
        private System.Windows.Forms.TextBox txtCompany;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;

        /// <summary>
        /// Copied to the boxes on Load and back only when OK is accepted.
        /// </summary>
        string m_faxname = "";
        string m_faxnumber = "";
        string m_company = "";
        string m_subject = "";
        string m_message = "";
        /// <summary>
        /// Only OK sets this to true, and nothing but the OKClicked setter sets it back to false. A
        /// form that is shown again after an OK therefore still reports true unless the caller
        /// clears it.
        /// </summary>
        bool m_okclicked = false;

        public frmFax()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load runs when the form is first shown, so the properties must be set before ShowDialog
        /// for their values to appear in the boxes.
        /// </summary>
        private void frmFax_Load(object sender, System.EventArgs e)
        {
            txtName.Text = m_faxname;
            txtNumber.Text = m_faxnumber;
            txtCompany.Text = m_company;
            txtSubject.Text = m_subject;
            txtMessage.Text = m_message;
        }

        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            m_faxname = txtName.Text;
            m_faxnumber = txtNumber.Text;
            m_company = txtCompany.Text;
            m_subject = txtSubject.Text;
            m_message = txtMessage.Text;
            m_okclicked = true;
            // Ending the dialog through its result keeps the form, so the caller can still read
            // the properties, and enables the owner again.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Runs from the button and from Escape, because the button is the form's CancelButton. The
        /// form's result is Cancel, taken from the button's own DialogResult.
        /// </summary>
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            this.Hide();
        }

        /// <summary>
        /// Lays out one label-and-box row. The label sits 3 pixels below the box's top to line up
        /// with its text. The box runs from x 80 for 308 pixels, ending at 388 inside the 400-wide
        /// client area.
        /// </summary>
        private System.Windows.Forms.TextBox AddField(string label, string name, int top)
        {
            Label lbl = new Label();
            lbl.AutoSize = true;
            lbl.Location = new System.Drawing.Point(9, top + 3);
            lbl.Text = label;
            TextBox txt = new TextBox();
            txt.Location = new System.Drawing.Point(80, top);
            txt.Name = name;
            txt.Size = new System.Drawing.Size(308, 20);
            this.Controls.Add(lbl);
            this.Controls.Add(txt);
            return txt;
        }

        /// <summary>
        /// The four rows are 26 pixels apart (6, 32, 58, 84). The message box starts at 116, below
        /// the last 20-pixel box. The buttons sit at 290, below the message box's end at 116 + 160
        /// = 276.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtName = AddField("Name", "txtName", 6);
            this.txtNumber = AddField("Fax number", "txtNumber", 32);
            this.txtCompany = AddField("Company", "txtCompany", 58);
            this.txtSubject = AddField("Subject", "txtSubject", 84);
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.txtMessage.Location = new System.Drawing.Point(12, 116);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(376, 160);
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdOK.Location = new System.Drawing.Point(116, 290);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(207, 290);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(400, 325);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmFax";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Fax";
            this.Load += new System.EventHandler(this.frmFax_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// These read and write the m_ fields, not the boxes, so while the dialog is open they give
        /// the values from before OK.
        /// </summary>
        public string FaxName { get { return m_faxname; } set { m_faxname = value; } }
        public string FaxNumber { get { return m_faxnumber; } set { m_faxnumber = value; } }
        public string Company { get { return m_company; } set { m_company = value; } }
        public string Subject { get { return m_subject; } set { m_subject = value; } }
        public string Message { get { return m_message; } set { m_message = value; } }
        public bool OKClicked { get { return m_okclicked; } set { m_okclicked = value; } }
    }
}
