namespace DbWebQViewer
{
    partial class frmOptions
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabExport = new System.Windows.Forms.TabPage();
            this.gpMail = new System.Windows.Forms.GroupBox();
            this.chkMailLookup = new System.Windows.Forms.CheckBox();
            this.optMailClient = new System.Windows.Forms.RadioButton();
            this.optMailServer = new System.Windows.Forms.RadioButton();
            this.chkMailEnabled = new System.Windows.Forms.CheckBox();
            this.gpFax = new System.Windows.Forms.GroupBox();
            this.chkFaxLookup = new System.Windows.Forms.CheckBox();
            this.optFaxClient = new System.Windows.Forms.RadioButton();
            this.optFaxServer = new System.Windows.Forms.RadioButton();
            this.chkFaxEnabled = new System.Windows.Forms.CheckBox();
            this.tabImagePrinting = new System.Windows.Forms.TabPage();
            this.optPrintImageClient = new System.Windows.Forms.RadioButton();
            this.optPrintImageServer = new System.Windows.Forms.RadioButton();
            this.txtImageServerPrinter = new System.Windows.Forms.TextBox();
            this.lblImageServerPrinter = new System.Windows.Forms.Label();
            this.chkPrintImageEnabled = new System.Windows.Forms.CheckBox();
            this.tabAnnotations = new System.Windows.Forms.TabPage();
            this.chkAnnotPrint = new System.Windows.Forms.CheckBox();
            this.lblAnnotFontSize = new System.Windows.Forms.Label();
            this.txtAnnotFontSize = new System.Windows.Forms.TextBox();
            this.chkAnnotHeader = new System.Windows.Forms.CheckBox();
            this.chkAnnotGraphical = new System.Windows.Forms.CheckBox();
            this.chkAnnotAutoDisplay = new System.Windows.Forms.CheckBox();
            this.tabMisc = new System.Windows.Forms.TabPage();
            this.chkLinksEnabled = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabExport.SuspendLayout();
            this.gpMail.SuspendLayout();
            this.gpFax.SuspendLayout();
            this.tabImagePrinting.SuspendLayout();
            this.tabAnnotations.SuspendLayout();
            this.tabMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabExport);
            this.tabControl1.Controls.Add(this.tabImagePrinting);
            this.tabControl1.Controls.Add(this.tabAnnotations);
            this.tabControl1.Controls.Add(this.tabMisc);
            this.tabControl1.Location = new System.Drawing.Point(2, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(442, 216);
            this.tabControl1.TabIndex = 0;
            // 
            // tabExport
            // 
            this.tabExport.Controls.Add(this.gpMail);
            this.tabExport.Controls.Add(this.gpFax);
            this.tabExport.Location = new System.Drawing.Point(4, 22);
            this.tabExport.Name = "tabExport";
            this.tabExport.Padding = new System.Windows.Forms.Padding(3);
            this.tabExport.Size = new System.Drawing.Size(434, 190);
            this.tabExport.TabIndex = 0;
            this.tabExport.Text = "Exporting";
            this.tabExport.UseVisualStyleBackColor = true;
            // 
            // gpMail
            // 
            this.gpMail.Controls.Add(this.chkMailLookup);
            this.gpMail.Controls.Add(this.optMailClient);
            this.gpMail.Controls.Add(this.optMailServer);
            this.gpMail.Controls.Add(this.chkMailEnabled);
            this.gpMail.Location = new System.Drawing.Point(217, 6);
            this.gpMail.Name = "gpMail";
            this.gpMail.Size = new System.Drawing.Size(205, 178);
            this.gpMail.TabIndex = 2;
            this.gpMail.TabStop = false;
            this.gpMail.Text = "Email";
            // 
            // chkMailLookup
            // 
            this.chkMailLookup.AutoSize = true;
            this.chkMailLookup.Location = new System.Drawing.Point(51, 113);
            this.chkMailLookup.Name = "chkMailLookup";
            this.chkMailLookup.Size = new System.Drawing.Size(97, 17);
            this.chkMailLookup.TabIndex = 3;
            this.chkMailLookup.Text = "Perform lookup";
            this.chkMailLookup.UseVisualStyleBackColor = true;
            // 
            // optMailClient
            // 
            this.optMailClient.AutoSize = true;
            this.optMailClient.Location = new System.Drawing.Point(51, 75);
            this.optMailClient.Name = "optMailClient";
            this.optMailClient.Size = new System.Drawing.Size(111, 17);
            this.optMailClient.TabIndex = 2;
            this.optMailClient.TabStop = true;
            this.optMailClient.Text = "Local client driven";
            this.optMailClient.UseVisualStyleBackColor = true;
            // 
            // optMailServer
            // 
            this.optMailServer.AutoSize = true;
            this.optMailServer.Location = new System.Drawing.Point(51, 52);
            this.optMailServer.Name = "optMailServer";
            this.optMailServer.Size = new System.Drawing.Size(80, 17);
            this.optMailServer.TabIndex = 1;
            this.optMailServer.TabStop = true;
            this.optMailServer.Text = "Server Only";
            this.optMailServer.UseVisualStyleBackColor = true;
            // 
            // chkMailEnabled
            // 
            this.chkMailEnabled.AutoSize = true;
            this.chkMailEnabled.Location = new System.Drawing.Point(16, 29);
            this.chkMailEnabled.Name = "chkMailEnabled";
            this.chkMailEnabled.Size = new System.Drawing.Size(65, 17);
            this.chkMailEnabled.TabIndex = 0;
            this.chkMailEnabled.Text = "Enabled";
            this.chkMailEnabled.UseVisualStyleBackColor = true;
            // 
            // gpFax
            // 
            this.gpFax.Controls.Add(this.chkFaxLookup);
            this.gpFax.Controls.Add(this.optFaxClient);
            this.gpFax.Controls.Add(this.optFaxServer);
            this.gpFax.Controls.Add(this.chkFaxEnabled);
            this.gpFax.Location = new System.Drawing.Point(6, 6);
            this.gpFax.Name = "gpFax";
            this.gpFax.Size = new System.Drawing.Size(205, 178);
            this.gpFax.TabIndex = 1;
            this.gpFax.TabStop = false;
            this.gpFax.Text = "Fax";
            // 
            // chkFaxLookup
            // 
            this.chkFaxLookup.AutoSize = true;
            this.chkFaxLookup.Location = new System.Drawing.Point(51, 113);
            this.chkFaxLookup.Name = "chkFaxLookup";
            this.chkFaxLookup.Size = new System.Drawing.Size(97, 17);
            this.chkFaxLookup.TabIndex = 3;
            this.chkFaxLookup.Text = "Perform lookup";
            this.chkFaxLookup.UseVisualStyleBackColor = true;
            this.chkFaxLookup.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // optFaxClient
            // 
            this.optFaxClient.AutoSize = true;
            this.optFaxClient.Location = new System.Drawing.Point(51, 75);
            this.optFaxClient.Name = "optFaxClient";
            this.optFaxClient.Size = new System.Drawing.Size(111, 17);
            this.optFaxClient.TabIndex = 2;
            this.optFaxClient.TabStop = true;
            this.optFaxClient.Text = "Local client driven";
            this.optFaxClient.UseVisualStyleBackColor = true;
            // 
            // optFaxServer
            // 
            this.optFaxServer.AutoSize = true;
            this.optFaxServer.Location = new System.Drawing.Point(51, 52);
            this.optFaxServer.Name = "optFaxServer";
            this.optFaxServer.Size = new System.Drawing.Size(80, 17);
            this.optFaxServer.TabIndex = 1;
            this.optFaxServer.TabStop = true;
            this.optFaxServer.Text = "Server Only";
            this.optFaxServer.UseVisualStyleBackColor = true;
            // 
            // chkFaxEnabled
            // 
            this.chkFaxEnabled.AutoSize = true;
            this.chkFaxEnabled.Location = new System.Drawing.Point(16, 29);
            this.chkFaxEnabled.Name = "chkFaxEnabled";
            this.chkFaxEnabled.Size = new System.Drawing.Size(65, 17);
            this.chkFaxEnabled.TabIndex = 0;
            this.chkFaxEnabled.Text = "Enabled";
            this.chkFaxEnabled.UseVisualStyleBackColor = true;
            this.chkFaxEnabled.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // tabImagePrinting
            // 
            this.tabImagePrinting.Controls.Add(this.optPrintImageClient);
            this.tabImagePrinting.Controls.Add(this.optPrintImageServer);
            this.tabImagePrinting.Controls.Add(this.txtImageServerPrinter);
            this.tabImagePrinting.Controls.Add(this.lblImageServerPrinter);
            this.tabImagePrinting.Controls.Add(this.chkPrintImageEnabled);
            this.tabImagePrinting.Location = new System.Drawing.Point(4, 22);
            this.tabImagePrinting.Name = "tabImagePrinting";
            this.tabImagePrinting.Padding = new System.Windows.Forms.Padding(3);
            this.tabImagePrinting.Size = new System.Drawing.Size(434, 190);
            this.tabImagePrinting.TabIndex = 1;
            this.tabImagePrinting.Text = "Printing";
            this.tabImagePrinting.UseVisualStyleBackColor = true;
            // 
            // optPrintImageClient
            // 
            this.optPrintImageClient.AutoSize = true;
            this.optPrintImageClient.Location = new System.Drawing.Point(150, 62);
            this.optPrintImageClient.Name = "optPrintImageClient";
            this.optPrintImageClient.Size = new System.Drawing.Size(111, 17);
            this.optPrintImageClient.TabIndex = 4;
            this.optPrintImageClient.TabStop = true;
            this.optPrintImageClient.Text = "Local client driven";
            this.optPrintImageClient.UseVisualStyleBackColor = true;
            // 
            // optPrintImageServer
            // 
            this.optPrintImageServer.AutoSize = true;
            this.optPrintImageServer.Location = new System.Drawing.Point(56, 62);
            this.optPrintImageServer.Name = "optPrintImageServer";
            this.optPrintImageServer.Size = new System.Drawing.Size(80, 17);
            this.optPrintImageServer.TabIndex = 3;
            this.optPrintImageServer.TabStop = true;
            this.optPrintImageServer.Text = "Server Only";
            this.optPrintImageServer.UseVisualStyleBackColor = true;
            // 
            // txtImageServerPrinter
            // 
            this.txtImageServerPrinter.Location = new System.Drawing.Point(121, 150);
            this.txtImageServerPrinter.Name = "txtImageServerPrinter";
            this.txtImageServerPrinter.Size = new System.Drawing.Size(294, 20);
            this.txtImageServerPrinter.TabIndex = 2;
            // 
            // lblImageServerPrinter
            // 
            this.lblImageServerPrinter.AutoSize = true;
            this.lblImageServerPrinter.Location = new System.Drawing.Point(30, 153);
            this.lblImageServerPrinter.Name = "lblImageServerPrinter";
            this.lblImageServerPrinter.Size = new System.Drawing.Size(70, 13);
            this.lblImageServerPrinter.TabIndex = 1;
            this.lblImageServerPrinter.Text = "Server printer";
            // 
            // chkPrintImageEnabled
            // 
            this.chkPrintImageEnabled.AutoSize = true;
            this.chkPrintImageEnabled.Location = new System.Drawing.Point(20, 26);
            this.chkPrintImageEnabled.Name = "chkPrintImageEnabled";
            this.chkPrintImageEnabled.Size = new System.Drawing.Size(65, 17);
            this.chkPrintImageEnabled.TabIndex = 0;
            this.chkPrintImageEnabled.Text = "Enabled";
            this.chkPrintImageEnabled.UseVisualStyleBackColor = true;
            // 
            // tabAnnotations
            // 
            this.tabAnnotations.Controls.Add(this.chkAnnotPrint);
            this.tabAnnotations.Controls.Add(this.lblAnnotFontSize);
            this.tabAnnotations.Controls.Add(this.txtAnnotFontSize);
            this.tabAnnotations.Controls.Add(this.chkAnnotHeader);
            this.tabAnnotations.Controls.Add(this.chkAnnotGraphical);
            this.tabAnnotations.Controls.Add(this.chkAnnotAutoDisplay);
            this.tabAnnotations.Location = new System.Drawing.Point(4, 22);
            this.tabAnnotations.Name = "tabAnnotations";
            this.tabAnnotations.Padding = new System.Windows.Forms.Padding(3);
            this.tabAnnotations.Size = new System.Drawing.Size(434, 190);
            this.tabAnnotations.TabIndex = 3;
            this.tabAnnotations.Text = "Annotations";
            this.tabAnnotations.UseVisualStyleBackColor = true;
            // 
            // chkAnnotPrint
            // 
            this.chkAnnotPrint.AutoSize = true;
            this.chkAnnotPrint.Location = new System.Drawing.Point(38, 110);
            this.chkAnnotPrint.Name = "chkAnnotPrint";
            this.chkAnnotPrint.Size = new System.Drawing.Size(105, 17);
            this.chkAnnotPrint.TabIndex = 5;
            this.chkAnnotPrint.Text = "Print annotations";
            this.chkAnnotPrint.UseVisualStyleBackColor = true;
            // 
            // lblAnnotFontSize
            // 
            this.lblAnnotFontSize.AutoSize = true;
            this.lblAnnotFontSize.Location = new System.Drawing.Point(35, 152);
            this.lblAnnotFontSize.Name = "lblAnnotFontSize";
            this.lblAnnotFontSize.Size = new System.Drawing.Size(49, 13);
            this.lblAnnotFontSize.TabIndex = 4;
            this.lblAnnotFontSize.Text = "Font size";
            // 
            // txtAnnotFontSize
            // 
            this.txtAnnotFontSize.Location = new System.Drawing.Point(105, 149);
            this.txtAnnotFontSize.Name = "txtAnnotFontSize";
            this.txtAnnotFontSize.Size = new System.Drawing.Size(62, 20);
            this.txtAnnotFontSize.TabIndex = 3;
            // 
            // chkAnnotHeader
            // 
            this.chkAnnotHeader.AutoSize = true;
            this.chkAnnotHeader.Location = new System.Drawing.Point(38, 69);
            this.chkAnnotHeader.Name = "chkAnnotHeader";
            this.chkAnnotHeader.Size = new System.Drawing.Size(96, 17);
            this.chkAnnotHeader.TabIndex = 2;
            this.chkAnnotHeader.Text = "Display header";
            this.chkAnnotHeader.UseVisualStyleBackColor = true;
            // 
            // chkAnnotGraphical
            // 
            this.chkAnnotGraphical.AutoSize = true;
            this.chkAnnotGraphical.Location = new System.Drawing.Point(38, 46);
            this.chkAnnotGraphical.Name = "chkAnnotGraphical";
            this.chkAnnotGraphical.Size = new System.Drawing.Size(129, 17);
            this.chkAnnotGraphical.TabIndex = 1;
            this.chkAnnotGraphical.Text = "Graphical annotations";
            this.chkAnnotGraphical.UseVisualStyleBackColor = true;
            // 
            // chkAnnotAutoDisplay
            // 
            this.chkAnnotAutoDisplay.AutoSize = true;
            this.chkAnnotAutoDisplay.Location = new System.Drawing.Point(38, 23);
            this.chkAnnotAutoDisplay.Name = "chkAnnotAutoDisplay";
            this.chkAnnotAutoDisplay.Size = new System.Drawing.Size(83, 17);
            this.chkAnnotAutoDisplay.TabIndex = 0;
            this.chkAnnotAutoDisplay.Text = "Auto display";
            this.chkAnnotAutoDisplay.UseVisualStyleBackColor = true;
            // 
            // tabMisc
            // 
            this.tabMisc.Controls.Add(this.chkLinksEnabled);
            this.tabMisc.Location = new System.Drawing.Point(4, 22);
            this.tabMisc.Name = "tabMisc";
            this.tabMisc.Size = new System.Drawing.Size(434, 190);
            this.tabMisc.TabIndex = 4;
            this.tabMisc.Text = "Miscellaneous";
            this.tabMisc.UseVisualStyleBackColor = true;
            // 
            // chkLinksEnabled
            // 
            this.chkLinksEnabled.AutoSize = true;
            this.chkLinksEnabled.Location = new System.Drawing.Point(23, 27);
            this.chkLinksEnabled.Name = "chkLinksEnabled";
            this.chkLinksEnabled.Size = new System.Drawing.Size(137, 17);
            this.chkLinksEnabled.TabIndex = 0;
            this.chkLinksEnabled.Text = "Enable links processing";
            this.chkLinksEnabled.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(136, 236);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(229, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmOptions
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(444, 271);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOptions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Options";
            this.Load += new System.EventHandler(this.frmOptions_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabExport.ResumeLayout(false);
            this.gpMail.ResumeLayout(false);
            this.gpMail.PerformLayout();
            this.gpFax.ResumeLayout(false);
            this.gpFax.PerformLayout();
            this.tabImagePrinting.ResumeLayout(false);
            this.tabImagePrinting.PerformLayout();
            this.tabAnnotations.ResumeLayout(false);
            this.tabAnnotations.PerformLayout();
            this.tabMisc.ResumeLayout(false);
            this.tabMisc.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabExport;
        private System.Windows.Forms.TabPage tabImagePrinting;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox gpFax;
        private System.Windows.Forms.CheckBox chkFaxLookup;
        private System.Windows.Forms.RadioButton optFaxClient;
        private System.Windows.Forms.RadioButton optFaxServer;
        private System.Windows.Forms.CheckBox chkFaxEnabled;
        private System.Windows.Forms.GroupBox gpMail;
        private System.Windows.Forms.CheckBox chkMailLookup;
        private System.Windows.Forms.RadioButton optMailClient;
        private System.Windows.Forms.RadioButton optMailServer;
        private System.Windows.Forms.CheckBox chkMailEnabled;
        private System.Windows.Forms.RadioButton optPrintImageClient;
        private System.Windows.Forms.RadioButton optPrintImageServer;
        private System.Windows.Forms.TextBox txtImageServerPrinter;
        private System.Windows.Forms.Label lblImageServerPrinter;
        private System.Windows.Forms.CheckBox chkPrintImageEnabled;
        private System.Windows.Forms.TabPage tabAnnotations;
        private System.Windows.Forms.Label lblAnnotFontSize;
        private System.Windows.Forms.TextBox txtAnnotFontSize;
        private System.Windows.Forms.CheckBox chkAnnotHeader;
        private System.Windows.Forms.CheckBox chkAnnotGraphical;
        private System.Windows.Forms.CheckBox chkAnnotAutoDisplay;
        private System.Windows.Forms.CheckBox chkAnnotPrint;
        private System.Windows.Forms.TabPage tabMisc;
        private System.Windows.Forms.CheckBox chkLinksEnabled;
    }
}
