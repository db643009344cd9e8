using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DbWebQViewer {
	public partial class uctlViewer : UserControl {
		/// <summary>
		/// This design-time interface defines the properties and methods 
		/// available over the COM automation interface.
		/// </summary>
		public interface AxuctlViewer {
			#region Parameter Variables
			#region URLs
			/// <summary>
			/// Every parameter, including numeric ones such as MaxNumPages and MaxNumSides, is
			/// exposed as a string.
			/// </summary>
			string				DbWebQHostURL { get; set; }
			string				DbWebQURL { get; set; }
			string				DbQCmdName { get; set; }
			string				DbQCmdViewValue { get; set; }
			string				DbQCmdSearchValue { get; set; }
			string				DbQCmdValue { get; set; }
			string				SIDName { get; set; }
			string				SIDValue { get; set; }
			string				DocIdName { get; set; }
			string				DocIdValue { get; set; }
			string				BLOBName { get; set; }
			string				BLOBValue { get; set; }
			string				BLOBTypeName { get; set; }
			string				BLOBTypeValue { get; set; }
			string				ViewToPDFName { get; set; }
			string				ViewToPDFValue { get; set; }
			string				PageIdxName { get; set; }
			string				PageIdxValue { get; set; }
			string				MaxNumPages { get; set; }
			string				MaxNumSides { get; set; }
			string				TagsFileName	{ get; set; }
			string				PermsFileName	{ get; set; }
			string				LinksFileName	{ get; set; }
			string				ClientConfigURL	{ get; set; }
			string				JavaOut			{ get; set; }
			string				MIME			{ get; set; }
			string				Extn			{ get; set; }
			string				ExecProps		{ get; set; }
			string				TagNames		{ get; set; }
			string				TagValues		{ get; set; }
			string				Locale			{ get; set; }
			#endregion
			#endregion
		}

		#region Designer generated code
		/// <summary>
		/// Layout is suspended on each container before its children are configured and resumed
		/// only at the end, so sizes and docking are computed once. The toolbar shows items in the
		/// order passed to AddRange, and the annotation list sits in the lower panel of the
		/// horizontal split.
		/// </summary>
		private void InitializeComponent() {
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(uctlViewer));
			this.tbDisplay = new ToolStrip();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.tbbtnFindText = new ToolStripButton();
			this.tbbtnZoomIn = new ToolStripButton();
			this.tbbtnZoomOut = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.tbbtnZoom100 = new ToolStripButton();
			this.tbbtnFitWidth = new ToolStripButton();
			this.tbbtnFitPage = new ToolStripButton();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.tbbtnRotateLeft = new ToolStripButton();
			this.tbbtnRotateRight = new ToolStripButton();
			this.toolStripSeparator4 = new ToolStripSeparator();
			this.tbbtnFirst = new ToolStripButton();
			this.tbbtnPrevious = new ToolStripButton();
			this.tbbtnNext = new ToolStripButton();
			this.tbbtnLast = new ToolStripButton();
			this.tbbtnFrontBack = new ToolStripButton();
			this.tbbtnViewDuplex = new ToolStripButton();
			this.toolStripSeparator5 = new ToolStripSeparator();
			this.tbbtnLinkNavigate = new ToolStripButton();
			this.tbcbLinks = new ToolStripComboBox();
			this.toolStripSeparator6 = new ToolStripSeparator();
			this.toolStripSeparator7 = new ToolStripSeparator();
			this.tbbtnDisplayAnnotations = new ToolStripButton();
			this.tbbtnSelectAnnotation = new ToolStripButton();
			this.tbbtnAnnotationTable = new ToolStripButton();
			this.tbbtnCreateAnnotation = new ToolStripButton();
			this.toolStripContainer1 = new ToolStripContainer();
			this.splitContainer1 = new SplitContainer();
			this.lvAnnotations = new ListView();
			this.splitter1 = new Splitter();
			this.mnurcAnnotLv = new ContextMenuStrip(this.components);
			this.mnuitAnnotEdit = new ToolStripMenuItem();
			this.mnuitAnnotDelete = new ToolStripMenuItem();
			this.mnuitAnnotExport = new ToolStripMenuItem();
			this.imageList1 = new ImageList(this.components);
			this.timer1 = new Timer(this.components);
			this.timer2 = new Timer(this.components);
			this.toolStripSeparator8 = new ToolStripSeparator();
			this.tbbtnOptions = new ToolStripButton();
			this.tbDisplay.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.mnurcAnnotLv.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbDisplay
			// 
			this.tbDisplay.Dock = DockStyle.None;
			this.tbDisplay.GripStyle = ToolStripGripStyle.Hidden;
			this.tbDisplay.ImageScalingSize = new Size(24, 24);
			this.tbDisplay.Items.AddRange(new ToolStripItem[] {
				this.toolStripSeparator1,
				this.tbbtnFindText,
				this.tbbtnZoomIn,
				this.tbbtnZoomOut,
				this.toolStripSeparator2,
				this.tbbtnZoom100,
				this.tbbtnFitWidth,
				this.tbbtnFitPage,
				this.toolStripSeparator3,
				this.tbbtnRotateLeft,
				this.tbbtnRotateRight,
				this.toolStripSeparator4,
				this.tbbtnFirst,
				this.tbbtnPrevious,
				this.tbbtnNext,
				this.tbbtnLast,
				this.tbbtnFrontBack,
				this.tbbtnViewDuplex,
				this.toolStripSeparator5,
				this.tbbtnLinkNavigate,
				this.tbcbLinks,
				this.toolStripSeparator6,
				this.toolStripSeparator7,
				this.tbbtnDisplayAnnotations,
				this.tbbtnSelectAnnotation,
				this.tbbtnAnnotationTable,
				this.tbbtnCreateAnnotation,
				this.toolStripSeparator8,
				this.tbbtnOptions});
			this.tbDisplay.Location = new Point(3, 0);
			this.tbDisplay.Name = "tbDisplay";
			this.tbDisplay.Size = new Size(844, 31);
			this.tbDisplay.TabIndex = 1;
			this.tbDisplay.Text = "Document Display";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 31);
			// 
			// tbbtnFindText
			// 
			this.tbbtnFindText.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnFindText.Image = ((Image)(resources.GetObject("tbbtnFindText.Image")));
			this.tbbtnFindText.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnFindText.ImageTransparentColor = Color.Magenta;
			this.tbbtnFindText.Name = "tbbtnFindText";
			this.tbbtnFindText.Size = new Size(28, 28);
			this.tbbtnFindText.Text = "Find Text";
			this.tbbtnFindText.Click += new EventHandler(this.tbbtnFindText_Click);
			// 
			// tbbtnZoomIn
			// 
			this.tbbtnZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnZoomIn.Image = ((Image)(resources.GetObject("tbbtnZoomIn.Image")));
			this.tbbtnZoomIn.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnZoomIn.ImageTransparentColor = Color.Magenta;
			this.tbbtnZoomIn.Name = "tbbtnZoomIn";
			this.tbbtnZoomIn.Size = new Size(28, 28);
			this.tbbtnZoomIn.Text = "Zoom In";
			this.tbbtnZoomIn.ToolTipText = "Zoom In";
			this.tbbtnZoomIn.Click += new EventHandler(this.tbbtnZoomIn_Click);
			// 
			// tbbtnZoomOut
			// 
			this.tbbtnZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnZoomOut.Image = ((Image)(resources.GetObject("tbbtnZoomOut.Image")));
			this.tbbtnZoomOut.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnZoomOut.ImageTransparentColor = Color.Magenta;
			this.tbbtnZoomOut.Name = "tbbtnZoomOut";
			this.tbbtnZoomOut.Size = new Size(28, 28);
			this.tbbtnZoomOut.Text = "Zoom Out";
			this.tbbtnZoomOut.ToolTipText = "Zoom Out";
			this.tbbtnZoomOut.Click += new EventHandler(this.tbbtnZoomOut_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 31);
			// 
			// tbbtnZoom100
			// 
			this.tbbtnZoom100.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnZoom100.Image = ((Image)(resources.GetObject("tbbtnZoom100.Image")));
			this.tbbtnZoom100.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnZoom100.ImageTransparentColor = Color.Magenta;
			this.tbbtnZoom100.Name = "tbbtnZoom100";
			this.tbbtnZoom100.Size = new Size(28, 28);
			this.tbbtnZoom100.Text = "Actual Size";
			this.tbbtnZoom100.ToolTipText = "Actual Size";
			this.tbbtnZoom100.Click += new EventHandler(this.tbbtnZoom100_Click);
			// 
			// tbbtnFitWidth
			// 
			this.tbbtnFitWidth.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnFitWidth.Image = ((Image)(resources.GetObject("tbbtnFitWidth.Image")));
			this.tbbtnFitWidth.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnFitWidth.ImageTransparentColor = Color.Magenta;
			this.tbbtnFitWidth.Name = "tbbtnFitWidth";
			this.tbbtnFitWidth.Size = new Size(28, 28);
			this.tbbtnFitWidth.Text = "Fit Width";
			this.tbbtnFitWidth.ToolTipText = "Fit Width";
			this.tbbtnFitWidth.Click += new EventHandler(this.tbbtnFitWidth_Click);
			// 
			// tbbtnFitPage
			// 
			this.tbbtnFitPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnFitPage.Image = ((Image)(resources.GetObject("tbbtnFitPage.Image")));
			this.tbbtnFitPage.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnFitPage.ImageTransparentColor = Color.Magenta;
			this.tbbtnFitPage.Name = "tbbtnFitPage";
			this.tbbtnFitPage.Size = new Size(28, 28);
			this.tbbtnFitPage.Text = "Fit Page";
			this.tbbtnFitPage.ToolTipText = "Fit Page";
			this.tbbtnFitPage.Click += new EventHandler(this.tbbtnFitPage_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(6, 31);
			// 
			// tbbtnRotateLeft
			// 
			this.tbbtnRotateLeft.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnRotateLeft.Image = ((Image)(resources.GetObject("tbbtnRotateLeft.Image")));
			this.tbbtnRotateLeft.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnRotateLeft.ImageTransparentColor = Color.Magenta;
			this.tbbtnRotateLeft.Name = "tbbtnRotateLeft";
			this.tbbtnRotateLeft.Size = new Size(28, 28);
			this.tbbtnRotateLeft.Text = "Rotate Left";
			this.tbbtnRotateLeft.ToolTipText = "Rotate Left";
			this.tbbtnRotateLeft.Click += new EventHandler(this.tbbtnRotateLeft_Click);
			// 
			// tbbtnRotateRight
			// 
			this.tbbtnRotateRight.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnRotateRight.Image = ((Image)(resources.GetObject("tbbtnRotateRight.Image")));
			this.tbbtnRotateRight.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnRotateRight.ImageTransparentColor = Color.Magenta;
			this.tbbtnRotateRight.Name = "tbbtnRotateRight";
			this.tbbtnRotateRight.Size = new Size(28, 28);
			this.tbbtnRotateRight.Text = "Rotate Right";
			this.tbbtnRotateRight.ToolTipText = "Rotate Right";
			this.tbbtnRotateRight.Click += new EventHandler(this.tbbtnRotateRight_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new Size(6, 31);
			// 
			// tbbtnFirst
			// 
			this.tbbtnFirst.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnFirst.Image = ((Image)(resources.GetObject("tbbtnFirst.Image")));
			this.tbbtnFirst.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnFirst.ImageTransparentColor = Color.Magenta;
			this.tbbtnFirst.Name = "tbbtnFirst";
			this.tbbtnFirst.Size = new Size(28, 28);
			this.tbbtnFirst.Text = "First Page";
			this.tbbtnFirst.ToolTipText = "First Page";
			this.tbbtnFirst.Click += new EventHandler(this.tbbtnFirst_Click);
			// 
			// tbbtnPrevious
			// 
			this.tbbtnPrevious.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnPrevious.Image = ((Image)(resources.GetObject("tbbtnPrevious.Image")));
			this.tbbtnPrevious.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnPrevious.ImageTransparentColor = Color.Magenta;
			this.tbbtnPrevious.Name = "tbbtnPrevious";
			this.tbbtnPrevious.Size = new Size(28, 28);
			this.tbbtnPrevious.Text = "Previous Page";
			this.tbbtnPrevious.ToolTipText = "Previous Page";
			this.tbbtnPrevious.Click += new EventHandler(this.tbbtnPrevious_Click);
			// 
			// tbbtnNext
			// 
			this.tbbtnNext.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnNext.Image = ((Image)(resources.GetObject("tbbtnNext.Image")));
			this.tbbtnNext.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnNext.ImageTransparentColor = Color.Magenta;
			this.tbbtnNext.Name = "tbbtnNext";
			this.tbbtnNext.Size = new Size(28, 28);
			this.tbbtnNext.Text = "Next Page";
			this.tbbtnNext.ToolTipText = "Next Page";
			this.tbbtnNext.Click += new EventHandler(this.tbbtnNext_Click);
			// 
			// tbbtnLast
			// 
			this.tbbtnLast.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnLast.Image = ((Image)(resources.GetObject("tbbtnLast.Image")));
			this.tbbtnLast.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnLast.ImageTransparentColor = Color.Magenta;
			this.tbbtnLast.Name = "tbbtnLast";
			this.tbbtnLast.Size = new Size(28, 28);
			this.tbbtnLast.Text = "Last Page";
			this.tbbtnLast.ToolTipText = "Last Page";
			this.tbbtnLast.Click += new EventHandler(this.tbbtnLast_Click);
			// 
			// tbbtnFrontBack
			// 
			this.tbbtnFrontBack.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnFrontBack.Image = ((Image)(resources.GetObject("tbbtnFrontBack.Image")));
			this.tbbtnFrontBack.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnFrontBack.ImageTransparentColor = Color.Magenta;
			this.tbbtnFrontBack.Name = "tbbtnFrontBack";
			this.tbbtnFrontBack.Size = new Size(28, 28);
			this.tbbtnFrontBack.Text = "Toggle Front and Back";
			this.tbbtnFrontBack.Click += new EventHandler(this.tbbtnFrontBack_Click);
			// 
			// tbbtnViewDuplex
			// 
			this.tbbtnViewDuplex.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnViewDuplex.Image = ((Image)(resources.GetObject("tbbtnViewDuplex.Image")));
			this.tbbtnViewDuplex.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnViewDuplex.ImageTransparentColor = Color.Magenta;
			this.tbbtnViewDuplex.Name = "tbbtnViewDuplex";
			this.tbbtnViewDuplex.Size = new Size(28, 28);
			this.tbbtnViewDuplex.Text = "View Front and Back";
			this.tbbtnViewDuplex.Click += new EventHandler(this.tbbtnViewDuplex_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new Size(6, 31);
			// 
			// tbbtnLinkNavigate
			// 
			this.tbbtnLinkNavigate.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnLinkNavigate.Image = ((Image)(resources.GetObject("tbbtnLinkNavigate.Image")));
			this.tbbtnLinkNavigate.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnLinkNavigate.ImageTransparentColor = Color.Magenta;
			this.tbbtnLinkNavigate.Name = "tbbtnLinkNavigate";
			this.tbbtnLinkNavigate.Size = new Size(28, 28);
			this.tbbtnLinkNavigate.Text = "Navigate to Link";
			this.tbbtnLinkNavigate.ToolTipText = "Navigate to Link";
			this.tbbtnLinkNavigate.Click += new EventHandler(this.tbbtnLinkNavigate_Click);
			// 
			// tbcbLinks
			// 
			this.tbcbLinks.DropDownStyle = ComboBoxStyle.DropDownList;
			this.tbcbLinks.Name = "tbcbLinks";
			this.tbcbLinks.Size = new Size(200, 31);
			this.tbcbLinks.ToolTipText = "Document Links";
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new Size(6, 31);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new Size(6, 31);
			// 
			// tbbtnDisplayAnnotations
			// 
			this.tbbtnDisplayAnnotations.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnDisplayAnnotations.Image = ((Image)(resources.GetObject("tbbtnDisplayAnnotations.Image")));
			this.tbbtnDisplayAnnotations.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnDisplayAnnotations.ImageTransparentColor = Color.Magenta;
			this.tbbtnDisplayAnnotations.Name = "tbbtnDisplayAnnotations";
			this.tbbtnDisplayAnnotations.Size = new Size(28, 28);
			this.tbbtnDisplayAnnotations.Text = "Display Annotations";
			this.tbbtnDisplayAnnotations.Click += new EventHandler(this.tbbtnDisplayAnnotations_Click);
			// 
			// tbbtnSelectAnnotation
			// 
			this.tbbtnSelectAnnotation.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnSelectAnnotation.Image = ((Image)(resources.GetObject("tbbtnSelectAnnotation.Image")));
			this.tbbtnSelectAnnotation.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnSelectAnnotation.ImageTransparentColor = Color.Magenta;
			this.tbbtnSelectAnnotation.Name = "tbbtnSelectAnnotation";
			this.tbbtnSelectAnnotation.Size = new Size(28, 28);
			this.tbbtnSelectAnnotation.Text = "Select Annotation Mode";
			this.tbbtnSelectAnnotation.Click += new EventHandler(this.tbbtnSelectAnnotation_Click);
			// 
			// tbbtnAnnotationTable
			// 
			this.tbbtnAnnotationTable.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnAnnotationTable.Image = ((Image)(resources.GetObject("tbbtnAnnotationTable.Image")));
			this.tbbtnAnnotationTable.ImageTransparentColor = Color.Magenta;
			this.tbbtnAnnotationTable.Name = "tbbtnAnnotationTable";
			this.tbbtnAnnotationTable.Size = new Size(28, 28);
			this.tbbtnAnnotationTable.Text = "Annotation Table";
			this.tbbtnAnnotationTable.Click += new EventHandler(this.tbbtnAnnotationTable_Click);
			// 
			// tbbtnCreateAnnotation
			// 
			this.tbbtnCreateAnnotation.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnCreateAnnotation.Image = ((Image)(resources.GetObject("tbbtnCreateAnnotation.Image")));
			this.tbbtnCreateAnnotation.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnCreateAnnotation.ImageTransparentColor = Color.Magenta;
			this.tbbtnCreateAnnotation.Name = "tbbtnCreateAnnotation";
			this.tbbtnCreateAnnotation.Size = new Size(28, 28);
			this.tbbtnCreateAnnotation.Text = "Insert Annotation";
			this.tbbtnCreateAnnotation.Click += new EventHandler(this.tbbtnCreateAnnotation_Click);
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.ContentPanel.AutoScroll = true;
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitter1);
			this.toolStripContainer1.ContentPanel.Size = new Size(938, 314);
			this.toolStripContainer1.Dock = DockStyle.Fill;
			this.toolStripContainer1.Location = new Point(0, 0);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.Size = new Size(938, 345);
			this.toolStripContainer1.TabIndex = 2;
			this.toolStripContainer1.Text = "toolStripContainer1";
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tbDisplay);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.Location = new Point(3, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.Paint += new PaintEventHandler(this.splitContainer1_Panel1_Paint);
			this.splitContainer1.Panel2.Controls.Add(this.lvAnnotations);
			this.splitContainer1.Size = new Size(935, 314);
			this.splitContainer1.SplitterDistance = 201;
			this.splitContainer1.TabIndex = 1;
			this.splitContainer1.SplitterMoved += new SplitterEventHandler(this.splitContainer1_SplitterMoved);
			// 
			// lvAnnotations
			// 
			this.lvAnnotations.Dock = DockStyle.Fill;
			this.lvAnnotations.FullRowSelect = true;
			this.lvAnnotations.GridLines = true;
			this.lvAnnotations.Location = new Point(0, 0);
			this.lvAnnotations.MultiSelect = false;
			this.lvAnnotations.Name = "lvAnnotations";
			this.lvAnnotations.Size = new Size(935, 109);
			this.lvAnnotations.TabIndex = 0;
			this.lvAnnotations.UseCompatibleStateImageBehavior = false;
			this.lvAnnotations.View = View.Details;
			this.lvAnnotations.ContextMenuStrip = this.mnurcAnnotLv;
			this.lvAnnotations.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.lvAnnotations_ColumnWidthChanged);
			// 
			// splitter1
			// 
			this.splitter1.Location = new Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new Size(3, 314);
			this.splitter1.TabIndex = 0;
			this.splitter1.TabStop = false;
			// 
			// mnurcAnnotLv
			// 
			this.mnurcAnnotLv.Items.AddRange(new ToolStripItem[] {
				this.mnuitAnnotEdit,
				this.mnuitAnnotDelete,
				this.mnuitAnnotExport});
			this.mnurcAnnotLv.Name = "mnurcAnnotLv";
			this.mnurcAnnotLv.Size = new Size(179, 70);
			// 
			// mnuitAnnotEdit
			// 
			this.mnuitAnnotEdit.Name = "mnuitAnnotEdit";
			this.mnuitAnnotEdit.ShortcutKeys = ((Keys)((Keys.Control | Keys.E)));
			this.mnuitAnnotEdit.Size = new Size(178, 22);
			this.mnuitAnnotEdit.Text = "Edit";
			this.mnuitAnnotEdit.Click += new EventHandler(this.mnuitAnnotEdit_Click);
			// 
			// mnuitAnnotDelete
			// 
			this.mnuitAnnotDelete.Name = "mnuitAnnotDelete";
			this.mnuitAnnotDelete.ShortcutKeys = ((Keys)((Keys.Control | Keys.D)));
			this.mnuitAnnotDelete.Size = new Size(178, 22);
			this.mnuitAnnotDelete.Text = "Delete";
			this.mnuitAnnotDelete.Click += new EventHandler(this.mnuitAnnotDelete_Click);
			// 
			// mnuitAnnotExport
			// 
			this.mnuitAnnotExport.Name = "mnuitAnnotExport";
			this.mnuitAnnotExport.Size = new Size(178, 22);
			this.mnuitAnnotExport.Text = "Export Annotations";
			this.mnuitAnnotExport.Click += new EventHandler(this.mnuitAnnotExport_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "duplex-doc-toggle-front-back-24.png");
			this.imageList1.Images.SetKeyName(1, "duplex-doc-toggle-front-back-reversed-24.png");
			this.imageList1.Images.SetKeyName(2, "Send (Email) Forward24.png");
			this.imageList1.Images.SetKeyName(3, "FaxMachine24.png");
			this.imageList1.Images.SetKeyName(4, "Printer24.png");
			// 
			// timer1
			// 
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// timer2
			// 
			this.timer2.Tick += new EventHandler(this.timer2_Tick);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			this.toolStripSeparator8.Size = new Size(6, 31);
			// 
			// tbbtnOptions
			// 
			this.tbbtnOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tbbtnOptions.Image = ((Image)(resources.GetObject("tbbtnOptions.Image")));
			this.tbbtnOptions.ImageScaling = ToolStripItemImageScaling.None;
			this.tbbtnOptions.ImageTransparentColor = Color.Magenta;
			this.tbbtnOptions.Name = "tbbtnOptions";
			this.tbbtnOptions.Size = new Size(28, 28);
			this.tbbtnOptions.Text = "Options";
			this.tbbtnOptions.Click += new EventHandler(this.tbbtnOptions_Click);
			// 
			// uctlViewer
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.Name = "uctlViewer";
			this.Size = new Size(938, 345);
			this.Load += new EventHandler(this.uctlViewer_Load);
			this.Resize += new EventHandler(this.uctlViewer_Resize);
			this.tbDisplay.ResumeLayout(false);
			this.tbDisplay.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.mnurcAnnotLv.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
