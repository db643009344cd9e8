namespace DbImageViewer
{
    partial class uctlImageViewer
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(uctlImageViewer));
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.picViewer1 = new System.Windows.Forms.PictureBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.txtEntry = new System.Windows.Forms.TextBox();
            this.rcmnuAnnotation = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuEditAnnot = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnnotSep1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDeleteAnnot = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.picViewer1)).BeginInit();
            this.rcmnuAnnotation.SuspendLayout();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hScrollBar1.Location = new System.Drawing.Point(261, 293);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(87, 16);
            this.hScrollBar1.TabIndex = 8;
            this.hScrollBar1.Tag = "IC";
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar1.Location = new System.Drawing.Point(561, 180);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(16, 81);
            this.vScrollBar1.TabIndex = 7;
            this.vScrollBar1.Tag = "IC";
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // picViewer1
            // 
            this.picViewer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.picViewer1.BackColor = System.Drawing.Color.White;
            this.picViewer1.Location = new System.Drawing.Point(23, 99);
            this.picViewer1.Name = "picViewer1";
            this.picViewer1.Size = new System.Drawing.Size(591, 247);
            this.picViewer1.TabIndex = 6;
            this.picViewer1.TabStop = false;
            this.picViewer1.Tag = "XC";
            this.picViewer1.DoubleClick += new System.EventHandler(this.picViewer1_DoubleClick);
            this.picViewer1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseMove);
            this.picViewer1.Click += new System.EventHandler(this.picViewer1_Click);
            this.picViewer1.Resize += new System.EventHandler(this.picViewer1_Resize);
            this.picViewer1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseDown);
            this.picViewer1.Paint += new System.Windows.Forms.PaintEventHandler(this.picViewer1_Paint);
            this.picViewer1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picViewer1_MouseUp);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "zoom1.ico");
            // 
            // txtEntry
            // 
            this.txtEntry.Location = new System.Drawing.Point(74, 47);
            this.txtEntry.Multiline = true;
            this.txtEntry.Name = "txtEntry";
            this.txtEntry.Size = new System.Drawing.Size(100, 20);
            this.txtEntry.TabIndex = 9;
            this.txtEntry.Visible = false;
            this.txtEntry.Validated += new System.EventHandler(this.txtEntry_Validated);
            this.txtEntry.Leave += new System.EventHandler(this.txtEntry_Leave);
            this.txtEntry.LostFocus += new System.EventHandler(this.txtEntry_LostFocus);
            // 
            // rcmnuAnnotation
            // 
            this.rcmnuAnnotation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditAnnot,
            this.mnuAnnotSep1,
            this.mnuDeleteAnnot});
            this.rcmnuAnnotation.Name = "rcmnuAnnotation";
            this.rcmnuAnnotation.Size = new System.Drawing.Size(109, 54);
            this.rcmnuAnnotation.Opened += new System.EventHandler(this.rcmnuAnnotation_Opened);
            this.rcmnuAnnotation.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.rcmnuAnnotation_Closed);
            // 
            // mnuEditAnnot
            // 
            this.mnuEditAnnot.Name = "mnuEditAnnot";
            this.mnuEditAnnot.Size = new System.Drawing.Size(108, 22);
            this.mnuEditAnnot.Text = "Edit";
            this.mnuEditAnnot.Click += new System.EventHandler(this.mnuEditAnnot_Click);
            // 
            // mnuAnnotSep1
            // 
            this.mnuAnnotSep1.Name = "mnuAnnotSep1";
            this.mnuAnnotSep1.Size = new System.Drawing.Size(105, 6);
            // 
            // mnuDeleteAnnot
            // 
            this.mnuDeleteAnnot.Name = "mnuDeleteAnnot";
            this.mnuDeleteAnnot.Size = new System.Drawing.Size(108, 22);
            this.mnuDeleteAnnot.Text = "Delete";
            this.mnuDeleteAnnot.Click += new System.EventHandler(this.mnuDeleteAnnot_Click);
            // 
            // uctlImageViewer
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.txtEntry);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.picViewer1);
            this.Name = "uctlImageViewer";
            this.Size = new System.Drawing.Size(637, 446);
            this.Load += new System.EventHandler(this.uctlImageViewer_Load);
            this.VisibleChanged += new System.EventHandler(this.uctlImageViewer_VisibleChanged);
            this.Leave += new System.EventHandler(this.uctlImageViewer_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.picViewer1)).EndInit();
            this.rcmnuAnnotation.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.PictureBox picViewer1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox txtEntry;
        private System.Windows.Forms.ContextMenuStrip rcmnuAnnotation;
        private System.Windows.Forms.ToolStripMenuItem mnuEditAnnot;
        private System.Windows.Forms.ToolStripSeparator mnuAnnotSep1;
        private System.Windows.Forms.ToolStripMenuItem mnuDeleteAnnot;
    }
}
