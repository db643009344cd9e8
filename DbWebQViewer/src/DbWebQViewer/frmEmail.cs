/*
 * Dialog for editing a recipient, subject and message. The caller sets To, Subject and Message
 * before showing it, Load copies them into the text boxes, and OK copies the boxes back and sets
 * OKClicked before ending with an OK result. OK is refused while the recipient box is empty, and
 * focus returns to it. Cancel, also bound to Escape, leaves the properties as they were.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DbWebQViewer
{
    /// <summary>
    /// Summary description for frmEmail.
    /// </summary>
    public class frmEmail : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox txtTo;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.TextBox txtMessage;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.Button cmdOK;
        private System.Windows.Forms.Button cmdCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Values exchanged with the caller; they change only when OK is accepted, not while the
        /// user types.
        /// </summary>
        string m_to = "";
        string m_subject = "";
        string m_message = "";

        /// <summary>
        /// Set true by an accepted OK; nothing in this form sets it back to false.
        /// </summary>
        bool m_okclicked = false;

        //C#
        public frmEmail()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        //C#
        private void frmEmail_Load(object sender, System.EventArgs e)
        {
            // Fills the boxes from the values the caller set through the properties.
            LoadSettings();
        }

        //C#
        private void cmdOK_Click(object sender, System.EventArgs e)
        {
            // The OK button has no DialogResult of its own, so an empty recipient keeps the dialog
            // open.
            if ( String.IsNullOrEmpty(txtTo.Text) )
            {
                MessageBox.Show("Missing contact", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                TrytxtToActive();
            }
            else
            {
                // Saving before the result is set means the properties hold the edited text once
                // the dialog returns.
                SaveSettings();
                m_okclicked = true;
                // Ending the dialog through its result keeps the form, so the caller can still read
                // the properties, and enables the owner again.
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        //C#
        private void cmdCancel_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult is Cancel, so a modal show also ends with that result;
            // Hide also hides a form shown without ShowDialog.
            this.Hide();
        }

        //C#
        private void frmEmail_Shown(object sender, System.EventArgs e)
        {
            // Puts the focus on the recipient box each time the form is shown.
            TrytxtToActive();
        }

        //C#
        private void TrytxtToActive()
        {
            // Errors while setting focus are ignored.
            try
            {
                this.ActiveControl = txtTo;
            }
            catch 
            {
            }
        }

        //C#
        private void txtMessage_TextChanged(object sender, System.EventArgs e)
        {
        
        }

        //C#
        private void lblTo_Click(object sender, System.EventArgs e)
        {
        
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEmail));
            this.txtTo = new System.Windows.Forms.TextBox();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.txtMessage = new System.Windows.Forms.TextBox();
            this.lblTo = new System.Windows.Forms.Label();
            this.lblSubject = new System.Windows.Forms.Label();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtTo
            // 
            this.txtTo.Location = new System.Drawing.Point(58, 6);
            this.txtTo.Name = "txtTo";
            this.txtTo.Size = new System.Drawing.Size(330, 20);
            this.txtTo.TabIndex = 2;
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(58, 38);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(330, 20);
            this.txtSubject.TabIndex = 4;
            // 
            // txtMessage
            // 
            this.txtMessage.Location = new System.Drawing.Point(12, 86);
            this.txtMessage.Multiline = true;
            this.txtMessage.Name = "txtMessage";
            this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtMessage.Size = new System.Drawing.Size(376, 191);
            this.txtMessage.TabIndex = 6;
            this.txtMessage.TextChanged += new System.EventHandler(this.txtMessage_TextChanged);
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(9, 9);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(20, 13);
            this.lblTo.TabIndex = 1;
            this.lblTo.Text = "To";
            this.lblTo.Click += new System.EventHandler(this.lblTo_Click);
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(9, 41);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new System.Drawing.Size(43, 13);
            this.lblSubject.TabIndex = 3;
            this.lblSubject.Text = "Subject";
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new System.Drawing.Point(116, 300);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 7;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(207, 300);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 8;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            // 
            // frmEmail
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(400, 339);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.txtTo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEmail";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send Email";
            this.Load += new System.EventHandler(this.frmEmail_Load);
            this.Shown += new System.EventHandler(this.frmEmail_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        //C#
        public string To
        {
            get
            {
                // Returns the stored value, which the recipient box updates only when OK is
                // accepted.
                return m_to;
            }
            set
            {
                m_to = value;
            }
        }

        //C#
        public string Subject
        {
            get
            {
                return m_subject;
            }
            set
            {
                m_subject = value;
            }
        }

        //C#
        public string Message
        {
            get
            {
                return m_message;
            }
            set
            {
                m_message = value;
            }
        }

        //C#
        public bool OKClicked
        {
            get
            {
                return m_okclicked;
            }
            set
            {
                m_okclicked = value;
            }
        }

        //C#
        private void LoadSettings()
        {
            // Copies the properties into the boxes; SaveSettings does the reverse.
            txtTo.Text = m_to;
            txtMessage.Text = m_message;
            txtSubject.Text = m_subject;
        }

        //C#
        private void SaveSettings()
        {
            // Called only by an accepted OK, so a cancel keeps the earlier values.
            m_to = txtTo.Text;
            m_message = txtMessage.Text;
            m_subject = txtSubject.Text;
        }
    }
}
