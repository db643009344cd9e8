using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace DbImageViewer
{
    /// <summary>
    /// Signature shared by the AnnotationCreated and AnnotationDeleted events. idx is the
    /// annotation's position in the Annotations collection when the event is raised; it stays valid
    /// because deleted annotations are only marked, never removed.
    /// </summary>
    public delegate void AnnotationCreated(Annotation annot, int idx);
    /// <summary>
    /// Raised after a drag has moved or resized an annotation, or after a note's text has been
    /// replaced.
    /// </summary>
    public delegate void AnnotationEdited(Annotation annot, int idx);
    /// <summary>
    /// Raised on mouse release over an enabled annotation in the two edit banding modes; e carries
    /// PictureBox client coordinates and the released button.
    /// </summary>
    public delegate void AnnotationSelected(object sender, MouseEventArgs e, Annotation annot, int idx);
    /// <summary>
    /// Raised on double click over an annotation that is not a note; notes open the text dialog
    /// instead.
    /// </summary>
    public delegate void AnnotationDoubleClicked(object sender, EventArgs e, Annotation annot, int idx);
    /// <summary>
    /// Raised after a zoom drag has been applied; it carries no data, so subscribers read the new
    /// state through the control's properties.
    /// </summary>
    public delegate void ZoomRegionDrawn();

    #region Public Enums
    public partial class uctlImageViewer : UserControl
    {
        /// <summary>
        /// Meaning of a mouse drag. ZOOM and SELECTONLY both run the zoom branches of the mouse
        /// handlers and differ only in cursor. ADDEDIT edits an annotation under the pointer or
        /// starts a new one elsewhere. EDITONLY edits only when the drag starts on an annotation.
        /// </summary>
        public enum BandingEnums
        {
            ZOOM,
            ADDEDIT,
            SELECTONLY,
            EDITONLY
        }
        /// <summary>
        /// Annotation kinds, stored as int in Annotation.Type. Painting distinguishes only NOTE,
        /// drawn with text, from every other value, drawn by DrawRectangle. Creation makes a NOTE
        /// in NOTE mode and a RECTTRANSPARENT in any other mode.
        /// </summary>
        public enum AnnotationEnum
        {
            LINE = 0,
            STAMP = 1,
            TEXT = 2,
            NOTE = 3,
            RECTOPAQUE = 4,
            RECTTRANSPARENT = 5,
            HIGHLIGHT = 6
        }

        /// <summary>
        /// Quarter turns clockwise. The integer value is kept in m_rotation, where 1 and 3 swap the
        /// displayed width and height.
        /// </summary>
        public enum RotationEnums
        {
            ROTATE_NO,
            ROTATE_RIGHT,
            ROTATE_DOWN,
            ROTATE_LEFT
        }
    #endregion

        #region Private Enums
        /// <summary>
        /// Drag operation chosen at mouse down. EntityOnPoint picks a resize edge or corner from
        /// the grabber under the pointer, or MOVE inside the body; ADD marks a new rectangle.
        /// RubberbandAnnotSave reads it to decide which edges follow the mouse, and
        /// AnnotationAdjustToImage reads it to keep the size on moves.
        /// </summary>
        enum AnnotationOpEnum
        {
            ANNOT_ADD,
            ANNOT_MOVE,
            ANNOT_RESIZE_LEFT,
            ANNOT_RESIZE_TOP,
            ANNOT_RESIZE_BOTTOM,
            ANNOT_RESIZE_RIGHT,
            ANNOT_RESIZE_TOPLEFT,
            ANNOT_RESIZE_TOPRIGHT,
            ANNOT_RESIZE_BOTTOMLEFT,
            ANNOT_RESIZE_BOTTOMRIGHT
        }
        /// <summary>
        /// Tells NoteEntryDeActivate whether finishing inline text entry reports a creation or an
        /// edit. Tells NoteEntryActivate whether to take the font from the note or from the
        /// control's defaults.
        /// </summary>
        enum NoteOpEnum
        {
            NOTE_ADD,
            NOTE_EDIT
        }

        #endregion

        /// <summary>
        /// Container for the designer-created ImageList and context menu; the designer's Dispose
        /// override disposes it.
        /// </summary>
        System.ComponentModel.IContainer components = null;	//!< Required Component infrastructure
        /// <summary>
        /// Zoom cursor built from the image list at Load. When null, CursorDisplay falls back to
        /// the default cursor in ZOOM mode.
        /// </summary>
        Cursor m_cursorzoom = null;				//!< Cursor to use when zooming image
        /// <summary>
        /// Bitmap currently painted, unrotated. The control owns it and disposes it whenever it is
        /// replaced. Null means no image, and most handlers return early on null.
        /// </summary>
        Bitmap m_bitmap1 = null;	//!< Bitmap in bitmap file
        string m_filename = "";                 //!< Filename passed in constructor
        bool m_fitpage = true;				//!< Should page be fitted to viewport
        /// <summary>
        /// Valid values are 0..3. Every coordinate conversion branches on 1, 2 and 3 and treats
        /// anything else as no rotation.
        /// </summary>
        int m_rotation = 0;                     //!< Page rotation 0,1,2,3 is up, right, down, left
        /// <summary>
        /// Rubber band corners, in PictureBox client pixels. While dragging, right may be left of
        /// left and bottom above top, so consumers normalise before use.
        /// </summary>
        int m_rubberbandleft = 0;				//!< Left of rubberband rectangle in screen space
        int m_rubberbandtop = 0;				//!< Top of rubberband rectangle in screen space
        int m_rubberbandright = 0;				//!< Right of rubberband rectangle in screen space
        int m_rubberbandbottom = 0;				//!< Bottom of rubberband rectangle in screen space
        int m_rubberbandwidth = 0;				//!< Width of rubberband rectangle in screen space
        int m_rubberbandheight = 0;				//!< Height of rubberband rectangle in screen space
        /// <summary>
        /// Pointer position at the previous mouse event. Drag code adds the difference from the
        /// current position, so this must be refreshed after every move.
        /// </summary>
        int m_prevmousex = 0;				//!< Mouse x ordinate in screen space
        int m_prevmousey = 0;				//!< Mouse y ordinate in screen space
        /// <summary>
        /// Half size, in screen pixels, of each grabber square, and the margin by which hit testing
        /// extends an annotation's rectangle.
        /// </summary>
        int m_grabberoffset = 4;                //!< Offset of annotation grabber point to annotation extent
        /// <summary>
        /// Viewport in printer space, meaning bitmap pixels after rotation, so with rotation 1 or 3
        /// its horizontal extent runs along the bitmap height. Left and top give the printer point
        /// drawn at the PictureBox origin.
        /// </summary>
        int m_printervprtleft = 0;				//!< left of viewport in printer space
        int m_printervprttop = 0;				//!< Top of viewport in printer space
        int m_printervprtright = 0;				//!< Right of viewport in printer space
        int m_printervprtbottom = 0;				//!< Bottom of viewport in printer space
        int m_printervprtwidth = 0;				//!< Width of viewport in printer space
        int m_printervprtheight = 0;				//!< Height of viewport in printer space
        /// <summary>
        /// Screen pixels per printer pixel. Zoom and fit methods accept a new value only inside
        /// 0.01..1000; ActualSize sets it to 1.
        /// </summary>
        float m_fscale = 1;					//!< Controls image to window scale factor
        /// <summary>
        /// Set by FileName. Makes the next RefreshImage reload from m_filename and restart at the
        /// first page.
        /// </summary>
        bool m_updatefilerequest = false;       //!< Update of image due to a file change has been requested
        /// <summary>
        /// True between a press inside the bitmap and the next mouse up. Moves and releases after a
        /// press elsewhere are therefore ignored.
        /// </summary>
        bool m_picmousedown = false;				//!< We keep track of whether mousedown occurred on the pic window
        BandingEnums m_bandingmode = BandingEnums.ZOOM;	//!< Controls rubberbanding during mouse drag
        /// <summary>
        /// Created once in the constructor and exposed read-only by the Annotations property, so
        /// callers share this instance for the control's lifetime.
        /// </summary>
        Annotations m_annotations = null;				//!< Annotation collection
        AnnotationEnum m_newannotationmode = AnnotationEnum.NOTE;	//!< Controls type of new annotation
        AnnotationOpEnum m_annotoperation;			//!< Annotation operation in progress during mouse drag
        bool m_displayannotations = false;	//!< If true then annotation will be displayed
        /// <summary>
        /// Set on the first drag move in an edit mode. MouseUp uses it to tell a drag from a click,
        /// and MouseMove skips hover updates while it is set.
        /// </summary>
        bool m_AnnotationEdited = false;			//!< This gets set true if annotation has been edited
        /// <summary>
        /// When false, the scrollbars stay hidden whatever SetScrollbarsVisibility is asked, and
        /// SizeControls gives their space to the PictureBox.
        /// </summary>
        bool m_scrollbarsvisible = true;		//!< If true then the scrollbars are visisble
        InterpolationMode m_interpolationmode = InterpolationMode.Default; //!< Controls how io is displayed

        /// <summary>
        /// Press position kept for the DoubleClick handler, whose EventArgs carry no coordinates.
        /// </summary>
        int m_mousedownx = 0;				//!< used for double click detection
        int m_mousedowny = 0;				//!< used for double click detection
        /// <summary>
        /// Set when a note has just been created, so the same MouseUp does not immediately end
        /// inline text entry. That MouseUp clears it again at its end.
        /// </summary>
        bool m_notelockedforedit = false;		//!< True if a note annotation has been created and single not is adding text
        /// <summary>
        /// Note attached to the inline txtEntry box. NoteEntryActivate sets it, and
        /// NoteEntryDeActivate resets it to null when entry closes.
        /// </summary>
        Annotation m_noteannot = null;			//!< Pointer to note that is being added or edited
        int m_noteannotidx = 0;				//!< index to note annotation  that is being added or edited
        NoteOpEnum m_noteoperation = NoteOpEnum.NOTE_EDIT; //!< controls whether note is being added or edited.
        bool m_annotationcontextmenu = true;                //!< If true then a context menu will be available for editing
        bool m_displayheader = true;            //!< If true then the note header will be visible with created date and time of the note
        /// <summary>
        /// Point size given to new notes. Drawing multiplies the stored size by 3, in bitmap units.
        /// </summary>
        int m_fontsize = 20;                       //!< Font size for annotation text
        string m_fontname = "Arial";		    //!< Font name for annotation text
        Color m_noteforecolor = Color.Black;    //!< Forecolor for newly created annotation object
        Color m_notebackcolor = Color.Yellow;   //!< Backcolor for newly created annotation object
        /// <summary>
        /// Whole multi-frame source, kept alive after loading so another page can be selected
        /// without reopening. Null when MultiPage is off.
        /// </summary>
        Image m_image = null;                   //!< If image contains multiple pages then image contains a reference to image pages
        /// <summary>
        /// Frame dimension taken from the source's first listed dimension; used together with
        /// m_image to select a page.
        /// </summary>
        FrameDimension m_framedimensions = null;//!< multiframe dimensions
        /// <summary>
        /// Set by PageIdx and FileName. Makes the next RefreshImage rebuild m_bitmap1 for
        /// m_pageidx.
        /// </summary>
        bool m_updateimagerequest = false;       //!< Update of image due to a page change has been requested
        int m_pageidx = 0;                    //!< Index of current page
        int m_pagescount = 0;                 //!< Number of pages
        bool m_multipage = false;               //!< If True then allow multipage images
        bool m_highlightannotations = false;    //!< If true then highlight annotations on mouse over
        int m_highlightalpha = 100;              //!< Transparency used for highlighted annotations
        /// <summary>
        /// In EDITONLY mode, a drag edits only when a press on an annotation set this flag.
        /// </summary>
        bool m_mousedownannotation = false;    //!< True if mouse down occured whilst over an annotation
        /// <summary>
        /// False until a file name or image is supplied. While it is false, RefreshImage releases
        /// the image and hides the viewer.
        /// </summary>
        bool m_viewingenabled = false;           //!< If this flag is false then image cannot be viewed


        #region Properties
        public event AnnotationCreated AnnotationCreated;
        public event AnnotationCreated AnnotationDeleted;
        public event AnnotationEdited AnnotationEdited;
        public event AnnotationSelected AnnotationSelected;
        public event AnnotationDoubleClicked AnnotationDoubleClicked;
        public event ZoomRegionDrawn ZoomRegionDrawn;
        /// <summary>
        /// Alpha in the range 0..255, used for the hover overlay. Color.FromArgb throws at paint
        /// time for values outside that range.
        /// </summary>
        public int HighlightAlpha
        {
            get { return m_highlightalpha; }
            set { m_highlightalpha = value; }
        }
        public bool HighlightAnnotations	//!< If true then highlight annotations on mouse over
        {
            get { return m_highlightannotations; }
            set { m_highlightannotations = value; }
        }
        public bool MultiPage               //!< If True then allow multipage images
        {
            get { return m_multipage; }
            set { m_multipage = value; }
        }
        /// <summary>
        /// Loading overwrites this with the real frame count. PageIdx clamps against whatever value
        /// it holds.
        /// </summary>
        public int PagesCount               //!< Number of pages
        {
            get { return m_pagescount; }
            set { m_pagescount = value; }
        }
        /// <summary>
        /// Clamps the index to 0..PagesCount-1 and defers the page change to the next RefreshImage.
        /// With 5 pages, 7 becomes 4 and -2 becomes 0. With PagesCount 0 the upper clamp runs last
        /// and leaves -1.
        /// </summary>
        public int PageIdx                  //!< Index of current page
        {
            set 
            {
                m_updateimagerequest = true;
                m_pageidx = value;
                if (m_pageidx < 0) m_pageidx = 0;
                if (m_pageidx > m_pagescount-1)
                    m_pageidx = m_pagescount-1;
            }
            get { return m_pageidx; }
        }
        public System.Drawing.Color NoteForeColor   //!< Forecolor for newly created annotation object
        {
            get { return m_noteforecolor; }
            set { m_noteforecolor = value; }
        }
        public System.Drawing.Color NoteBackColor   //!< Backcolor for newly created annotation object
        {
            get { return m_notebackcolor; }
            set { m_notebackcolor = value; }
        }
        public int FontSize                 //!< Font size for annotation text
        {
            get { return m_fontsize; }
            set { m_fontsize = value; }
        }
        public string FontName              //!< Font name for annotation text
        {
            get { return m_fontname; }
            set { m_fontname = value; }
        }
        public bool DisplayHeader           //!< If true then the note header will be visible with created date and time of the note
        {
            get { return m_displayheader; }
            set { m_displayheader = value; }
        }
        public bool AnnotationContextMenu   //!< If true then a context menu will be available for editing
        {
            get { return m_annotationcontextmenu; }
            set { m_annotationcontextmenu = value; }
        }
        /// <summary>
        /// Only records the name. An empty name disables viewing and any other name enables it.
        /// Both request flags are raised, so the next RefreshImage checks that the file exists,
        /// reloads it and goes back to page 0.
        /// </summary>
        public string FileName              //!< filename of image
        {
            get { return m_filename; }
            set 
            { 
                m_filename = value;
                if (string.IsNullOrEmpty(m_filename))
                    m_viewingenabled = false;
                else
                    m_viewingenabled = true;

                m_updatefilerequest = true;
                m_updateimagerequest = true;
            }
        }
        /// <summary>
        /// Reads the image at once through OpenImage, which also clears the request flags, so
        /// RefreshImage only refits, shows the controls and repaints. OpenImage has already shown
        /// any error, so the message text is dropped here and the caller only sees false.
        /// </summary>
        public bool LoadBitmapFromStream(Stream objstream)
        {
            string strerrmsg = "";
            if (!OpenImage(objstream, ref strerrmsg))
            {
                return false;
            }
            else if (!RefreshImage())
                return false;
            else
                return true;
        }
        /// <summary>
        /// Applied to the Graphics on every paint, so a change shows at the next repaint.
        /// </summary>
        public InterpolationMode InterpolationMode
        {
            get { return m_interpolationmode; }
            set { m_interpolationmode = value; }
        }
        public Annotations Annotations
        {
            get { return m_annotations; }
        }
        public bool DisplayAnnotations
        {
            get { return m_displayannotations; }
            set { m_displayannotations = value; }
        }
        public BandingEnums BandingMode
        {
            get { return m_bandingmode; }
            set { m_bandingmode = value; }
        }
        public AnnotationEnum NewAnnotationMode
        {
            get { return m_newannotationmode; }
            set { m_newannotationmode = value; }
        }
        /// <summary>
        /// While true, Paint recomputes the scale on every repaint so the whole page stays visible
        /// after resizes. Zoom, actual-size and fit-to-width calls set it false.
        /// </summary>
        public bool FitPage
        {
            get { return m_fitpage; }
            set { m_fitpage = value; }
        }
        /// <summary>
        /// Stores the enum value directly and takes effect at the next paint. Unlike Rotate, it
        /// leaves the scale and viewport as they are.
        /// </summary>
        public RotationEnums Rotation
        {
            get { return (RotationEnums)m_rotation; }
            set 
            { 
                m_rotation %= 4;
                m_rotation = (int)value;
            }
        }
        /// <summary>
        /// Width of the unrotated bitmap in pixels, or -1 when no image is loaded.
        /// </summary>
        public int ImageWidth
        {
            get { if (m_bitmap1 == null) return -1;
                return m_bitmap1.Width; }
        }
        public int ImageHeight
        {
            get { if (m_bitmap1 == null) return -1;
                return m_bitmap1.Height; }
        }
        #endregion
        /// <summary>
        /// The collection is created before InitializeComponent wires the handlers. The viewer
        /// stays hidden until RefreshImage shows an image.
        /// </summary>
        public uctlImageViewer()
        {
            m_annotations = new Annotations();
            InitializeComponent();
            SizeControls();
            SetControlsVisibility(false);
        }
        /// <summary>
        /// Shows or hides the PictureBox and, subject to m_scrollbarsvisible, both scrollbars
        /// together.
        /// </summary>
        private void SetControlsVisibility(bool bvisible)
        {
            picViewer1.Visible = bvisible;
            SetScrollbarsVisibility(bvisible);
        }
        private void SetScrollbarsVisibility(bool bvisible)
        {
            if (m_scrollbarsvisible)
            {
                vScrollBar1.Visible = bvisible;
                hScrollBar1.Visible = bvisible;
            }
            else
            {
                vScrollBar1.Visible = false;
                hScrollBar1.Visible = false;
            }
        }
        /// <summary>
        /// Places the PictureBox at the client origin, docks the scrollbars to the right and bottom
        /// edges, and gives the PictureBox the rest. With a 637x446 client, 16-pixel bars and both
        /// bars visible, the PictureBox becomes 621x430. The mouse handlers rely on its origin
        /// matching the control's own client origin.
        /// </summary>
        private void SizeControls()
        {
            picViewer1.Left = this.ClientRectangle.Left;
            picViewer1.Top = this.ClientRectangle.Top;
            vScrollBar1.Top = picViewer1.Top;
            hScrollBar1.Left = picViewer1.Left;
            vScrollBar1.Left = this.ClientRectangle.Width - vScrollBar1.Width;
            hScrollBar1.Top = this.ClientRectangle.Height - hScrollBar1.Height;
            vScrollBar1.Height = this.ClientRectangle.Height - hScrollBar1.Height;
            hScrollBar1.Width = this.ClientRectangle.Width - vScrollBar1.Width;

            int nheight = 0;
            if (hScrollBar1.Visible && m_scrollbarsvisible)
                nheight = this.ClientRectangle.Height - hScrollBar1.Height;
            else
                nheight = this.ClientRectangle.Height;
            // A collapsed control gives zero or negative sizes. These are skipped, so the
            // PictureBox keeps its last size.
            if (nheight > 0)
                picViewer1.Height = nheight;

            int nwidth = 0;
            if (vScrollBar1.Visible && m_scrollbarsvisible)
                nwidth = this.ClientRectangle.Width - vScrollBar1.Width;
            else
                nwidth = this.ClientRectangle.Width;
            if (nwidth > 0)
                picViewer1.Width = nwidth;
        }

        /// <summary>
        /// Loads from a stream into locals and swaps them in only on success, so a failed load
        /// leaves the current image showing. With MultiPage on, the whole source is kept for later
        /// pages and frame 0 becomes the bitmap; otherwise a single bitmap is read and the page
        /// count is 1. GDI+ needs the stream to stay open while images read from it are in use, and
        /// this method does not close it.
        /// </summary>
        public bool OpenImage(Stream objstream, ref string strerrmsg)
        {
            bool bretval = false;
            Bitmap objbitmap = null;
            Image objimage = null;
            FrameDimension framedimensions = null;
            int npagescount = 0;
            int npageidx = 0;

            if (m_multipage)
            {
                if (!TryCreateImage(objstream, ref objimage, ref framedimensions, 
                    ref npagescount, ref strerrmsg))
                {
                    MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            if (m_multipage)
                bretval = TryCreateBitmap(objimage, ref objbitmap, framedimensions, npageidx, ref strerrmsg);
            else
                bretval = TryCreateBitmap(objstream, ref objbitmap, ref strerrmsg);
            if (!m_multipage)
                npagescount = 1;
            // Disposes only the source created by this call; the image already on show is
            // untouched.
            if (!bretval)
            {
                if (objimage != null) objimage.Dispose();
                MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            else
            {
                // The previous bitmap and source are disposed before being replaced, because the
                // control owns both.
                m_pageidx = npageidx;
                m_pagescount = npagescount;
                if (m_bitmap1 != null)
                {
                    m_bitmap1.Dispose();
                    m_bitmap1 = null;
                }
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
                m_bitmap1 = objbitmap;
                m_image = objimage;
                m_framedimensions = framedimensions;
                // No file name is kept for a stream image. A later page change therefore selects
                // frames from m_image, while a FileName change reloads from disk.
                m_filename = "";
                m_viewingenabled=true;
                // Clearing both requests stops the next RefreshImage from reloading over the image
                // just read.
                m_updatefilerequest = false;
                m_updateimagerequest = false;
            }
            return true;
        }
        /// <summary>
        /// File counterpart of the stream overload, with the same swap-on-success rule. It also
        /// checks the name and the file's existence first, and remembers the name. GDI+ keeps a
        /// file opened this way locked until the bitmap or image is disposed.
        /// </summary>
        public bool OpenImage(string filename, ref string strerrmsg)
        {
            bool bretval = false;
            Bitmap objbitmap = null;
            Image objimage = null;
            FrameDimension framedimensions = null;
            int npagescount = 0;
            int npageidx = 0;

            if (string.IsNullOrEmpty(filename))
            {
                MessageBox.Show("Illegal file name has been supplied", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (!File.Exists(filename))
            {
                MessageBox.Show("File does not exist", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            if (m_multipage)
            {
                if (!TryCreateImage(filename, ref objimage, ref framedimensions, 
                    ref npagescount, ref strerrmsg))
                {
                    MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            if (m_multipage)
                bretval = TryCreateBitmap(objimage, ref objbitmap, framedimensions, npageidx, ref strerrmsg);
            else
                bretval = TryCreateBitmap(filename, ref objbitmap, ref strerrmsg);
            if (!m_multipage)
                npagescount = 1;
            if (!bretval)
            {
                if (objimage != null) objimage.Dispose();
                MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            else
            {
                m_pageidx = npageidx;
                m_pagescount = npagescount;
                if (m_bitmap1 != null)
                {
                    m_bitmap1.Dispose();
                    m_bitmap1 = null;
                }
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
                m_bitmap1 = objbitmap;
                m_image = objimage;
                m_framedimensions = framedimensions;
                m_filename = filename;
                m_viewingenabled=true;
                m_updatefilerequest = false;
                m_updateimagerequest = false;
            }
            return true;
        }
        /// <summary>
        /// Maps a rectangle from bitmap pixels into printer space for the current rotation,
        /// swapping width and height on quarter turns; it needs a loaded bitmap when rotated.
        /// Example with a 200x100 bitmap and rotation 1: left 10, top 20, width 30, height 40
        /// becomes left 40 (100-60), top 10, width 40, height 30. With rotation 2 the same
        /// rectangle becomes left 160, top 40, width 30, height 40.
        /// </summary>
        public void TransformToPrinter(ref int left, ref int top, ref int width, ref int height)
        {
            int mleft=0,mtop=0,mbottom=0,mright=0,mwidth=0,mheight=0;
            int rbottom=0, rright=0;

            rbottom = top + height;             //!< Calculate right and bottom coordinates of viewport
            rright = left + width;
            if (m_rotation==3)              //!< Transform left,top,width,height of viewport to printer space in image axes
            {                               
                mleft = top;
                mright = rbottom;
                mtop = m_bitmap1.Width - rright;
                mbottom = m_bitmap1.Width - left;
            }
            else if (m_rotation==2)
            {
                mleft = m_bitmap1.Width - rright;
                mtop = m_bitmap1.Height - rbottom;
                mright = m_bitmap1.Width - left;
                mbottom = m_bitmap1.Height - top;
            }
            else if (m_rotation==1)
            {
                mleft = m_bitmap1.Height - rbottom;
                mright = m_bitmap1.Height - top;
                mtop = left;
                mbottom = rright;
            }
            else
            {
                mleft = left;
                mright = rright;
                mtop = top;
                mbottom = rbottom;
            }
            mwidth = mright - mleft;
            mheight = mbottom - mtop;
            left = mleft;
            top = mtop;
            height = mheight;
            width = mwidth;

        }
        /// <summary>
        /// Scrolls the printer viewport so a rectangle given in bitmap pixels comes into view, with
        /// margins of 100 horizontally and 60 vertically. Rectangles reaching outside the rotated
        /// bitmap are ignored.
        /// </summary>
        public void AdjustViewPort(int left, int top, int width, int height)
        {
            int right, bottom, width_printer_bitmap = 0, height_printer_bitmap = 0;
            int leftoffset = 100;
            int topoffset = 60;

            right = left + width;
            bottom = top + height;

            TransformToPrinter(ref left, ref top, ref width, ref height);
            right = left + width;
            bottom = top + height;
            printerbitmapextents(ref width_printer_bitmap, ref height_printer_bitmap);

            // Past these checks, the rectangle lies wholly within the rotated bitmap extents.
            if (left<0 || right<0) return;
            if (left>width_printer_bitmap || right>width_printer_bitmap) return;
            if (top<0 || bottom<0) return;
            if (top>height_printer_bitmap || bottom>height_printer_bitmap) return;

            // Rectangle is left of the view, so its left edge is placed 100 inside. Viewport
            // 500..900 and rectangle 300..350 give 350-100 < 500, so the viewport becomes
            // 200..600.
            if (right-leftoffset < m_printervprtleft)
            {
                m_printervprtleft = left - leftoffset;
                if (m_printervprtleft<0) m_printervprtleft = 0;
                m_printervprtright = m_printervprtleft + m_printervprtwidth;
            }
            // Rectangle is right of the view, so the viewport shifts until the rectangle's right
            // edge lands 100 inside. Viewport 0..400 and rectangle 450..500 give shiftright 50 and
            // a new left of 0+50+50+100 = 200, so the viewport becomes 200..600.
            if (left+leftoffset > m_printervprtright)
            {
                int shiftright = left-m_printervprtright;
                m_printervprtleft = m_printervprtleft+shiftright+width+leftoffset;
                if (m_printervprtleft<0) m_printervprtleft = 0;
                m_printervprtright = m_printervprtleft + m_printervprtwidth;
            }
            // The same two rules, applied vertically with a margin of 60.
            if (bottom-topoffset < m_printervprttop)
            {
                m_printervprttop = top - topoffset;
                if (m_printervprttop<0) m_printervprttop = 0;
                m_printervprtbottom = m_printervprttop + m_printervprtheight;
            }
            if (top+topoffset > m_printervprtbottom)
            {
                int shiftdown = top-m_printervprtbottom;
                m_printervprttop = m_printervprttop+shiftdown+height+topoffset;
                if (m_printervprttop<0) m_printervprttop = 0;
                m_printervprtbottom = m_printervprttop + m_printervprtheight;
            }

            m_printervprtwidth = m_printervprtright - m_printervprtleft;
            m_printervprtheight = m_printervprtbottom - m_printervprttop;
            Console.WriteLine(" !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! m_printervprttop="+m_printervprttop.ToString()+" m_printervprtbottom="+m_printervprtbottom.ToString() );
        }
        /// <summary>
        /// Applies pending requests and redraws. When a file or page change is pending, it rebuilds
        /// m_bitmap1 from m_filename or from the kept multi-frame source. In fit mode it then
        /// recomputes scale and viewport, shows the controls and resets the scrollbars; when
        /// viewing is disabled it releases everything instead. Returns false only when loading
        /// fails, after showing a message and hiding the viewer.
        /// </summary>
        public bool RefreshImage()
        {
            string strerrmsg = "";
            bool bresult = false;

            // Any open inline note entry is committed first, because its box is positioned for the
            // current view.
            if (m_bitmap1 != null)
                NoteEntryDeActivate();      //!< Deactivate note entry if it is currently active

            if (m_viewingenabled)
            {

                #region Display Page
                if (m_updatefilerequest || m_updateimagerequest)
                {
                    // A file change discards the multi-frame source so it is reopened from the new
                    // name. A page change keeps the source and only selects another frame.
                    if (m_image != null && m_updatefilerequest)
                    {
                        m_image.Dispose();
                        m_image = null;
                    }
                    // A file change restarts at the first page; a page change keeps m_pageidx and
                    // reselects that frame of the loaded image, which may come from a stream.
                    // Either way the bitmap shown so far is released.
                    if (m_updatefilerequest)
                    {
                        m_pageidx = 0;
                        m_pagescount = 0;
                    }
                    if (m_bitmap1 != null)
                    {
                        m_bitmap1.Dispose();
                        m_bitmap1 = null;
                    }
                    if (m_updatefilerequest)
                    {
                        if (!File.Exists(m_filename))
                        {
                            MessageBox.Show("File does not exist", "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            SetControlsVisibility(false);
                            m_bitmap1 = null;
                            return false;
                        }
                    }
                    // Reached after a file change with MultiPage on, or whenever no source is kept
                    // yet. The frame count then comes from the reopened file.
                    if (m_multipage && m_image == null)
                    {
                        if (!TryCreateImage(m_filename, ref m_image, ref m_framedimensions, 
                            ref m_pagescount, ref strerrmsg))
                        {
                            MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            SetControlsVisibility(false);
                            m_bitmap1 = null;
                            return false;
                        }
                    }
                    // For page changes this depends on m_image. A stream-loaded image therefore
                    // keeps paging, because its source is kept.
                    if (m_multipage)
                        bresult = TryCreateBitmap(m_image, ref m_bitmap1, m_framedimensions, m_pageidx, ref strerrmsg);
                    else
                        bresult = TryCreateBitmap(m_filename, ref m_bitmap1, ref strerrmsg);
                    if (!m_multipage)
                    {
                        m_pageidx = 0;
                        m_pagescount = 1;
                    }
                    if (!bresult)
                    {
                        MessageBox.Show(strerrmsg, "Open Image", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        SetControlsVisibility(false);
                        m_bitmap1 = null;
                        return false;
                    }

                    int nwidth = 0;
                    int nheight = 0;
                    printerbitmapextents(ref nwidth, ref nheight);
                    // A viewport without area, as before the first fit, cannot be scrolled or
                    // zoomed, so fit-to-page is forced.
                    if (m_printervprtwidth <= 0)
                        m_fitpage = true;
                    if (m_printervprtheight <= 0)
                        m_fitpage = true;

                    // Requests are cleared only after a successful load; every failure path above
                    // returns with them still set.
                    m_updateimagerequest = false;
                    m_updatefilerequest = false;
                }

                #endregion

                // Fit sequence: pick the scale that shows the whole rotated bitmap, set the
                // viewport to the full extents, then widen it to cover the whole PictureBox at
                // that scale.
                if (m_fitpage)
                {
                    SetFitToPageScale();
                    SetViewportPrinterMaximise();
                    printerfittopage();
                }

                SetControlsVisibility(true);
                ScrollBarsConfigure();
            }

            // Runs whenever viewing is disabled. Page state resets and the image and bitmap are
            // released; the viewer is hidden only if a bitmap had been shown.
            if (!m_viewingenabled)
            {
                m_pageidx = 0;
                m_pagescount = 0;
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
                if (m_bitmap1 != null)
                {
                    m_bitmap1.Dispose();
                    m_bitmap1 = null;
                    SetControlsVisibility(false);
                }
            }


            // Annotations are repainted too. The result is true even when nothing is shown.
            picViewer1.Invalidate();
            return true;
        }
        /// <summary>
        /// Releases the image and hides the viewer, but only when a bitmap is loaded. The
        /// annotation collection is left as it is.
        /// </summary>
        public void CloseImage() //!< closes image
        {
            if (m_bitmap1 != null)
            {
                NoteEntryDeActivate();      //!< Deactivate note entry if it is currently active

                m_bitmap1.Dispose();
                m_bitmap1 = null;
                if (m_image != null)
                {
                    m_image.Dispose();
                    m_image = null;
                }
                SetControlsVisibility(false);
                m_viewingenabled=false;
                m_filename = "";
            }
        }

        #region Mouse movement event handling
        /// <summary>
        /// Starts a drag. Presses outside the bitmap return before m_picmousedown is set, so the
        /// matching move and release do nothing. The right button selects the enabled annotation
        /// under the pointer and stores its screen rectangle for the context menu. The left button
        /// grabs an annotation and records the operation in the edit modes, starts a new rubber
        /// band in ADDEDIT when nothing is hit, and starts a zoom band in the other modes.
        /// </summary>
        private void picViewer1_MouseDown(object sender, MouseEventArgs e)
        {
            int idx = 0;
            bool bontopic = false;               //!< if it is on top of an annotation
            m_mousedownannotation = false;
            System.Console.WriteLine("dbimageviewer picViewer1_mousedown started");

            if (m_bitmap1 == null) return;

            // Cleared at every press, so only moves within this drag can mark an edit.
            m_AnnotationEdited = false;
            m_mousedownx = e.X;                 //!< Mouse down position
            m_mousedowny = e.Y;

            int actualx = e.X;
            int actualy = e.Y;
            // Converted to bitmap pixels only to test the bounds. With viewport origin 0 and scale
            // 0.5, e.X 500 becomes 1000, which is outside an 800-wide bitmap.
            ScreenToActual(ref actualx, ref actualy);
            if (actualx<0) return;
            if (actualy<0) return;
            if (actualx>m_bitmap1.Width) return;
            if (actualy>m_bitmap1.Height) return;

            m_picmousedown = true;
            if (e.Button == MouseButtons.Right)
            {
                bontopic = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation, true);
                if (bontopic)
                {
                    // Selection is exclusive: all other annotations are deselected before this one
                    // is selected.
                    m_annotations.DeselectAnnotations();
                    Annotation objannot = m_annotations[idx];
                    int rubberbandleft  = objannot.Left;
                    int rubberbandtop = objannot.Top;
                    int rubberbandright = objannot.Left + objannot.Width;
                    int rubberbandbottom = objannot.Top + objannot.Height;
                    // The rubber band starts as the annotation's own screen rectangle. Later
                    // resize and move deltas apply to it, and EditNoteAnnotation places its dialog
                    // at its corner.
                    ActualToScreen(ref rubberbandleft,ref rubberbandtop, ref rubberbandright,ref rubberbandbottom);
                    m_rubberbandleft = rubberbandleft;
                    m_rubberbandtop = rubberbandtop;
                    m_rubberbandright = rubberbandright;
                    m_rubberbandbottom = rubberbandbottom;
                    m_annotations[idx].Selected = true;
                    picViewer1.Invalidate();
                }
            }
            else
            {
                if (m_bandingmode == BandingEnums.ADDEDIT || 
                    m_bandingmode == BandingEnums.EDITONLY)
                {
                    // Also sets m_annotoperation according to where on the annotation the press
                    // fell.
                    bontopic = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation, true);
                    if (bontopic)
                    {
                        m_mousedownannotation = true;
                        m_annotations.DeselectAnnotations();
                        Annotation objannot = m_annotations[idx];
                        m_annotations[idx].Selected = true;
                        int rubberbandleft  = objannot.Left;
                        int rubberbandtop = objannot.Top;
                        int rubberbandright = objannot.Left + objannot.Width;
                        int rubberbandbottom = objannot.Top + objannot.Height;
                        ActualToScreen(ref rubberbandleft,ref rubberbandtop, ref rubberbandright,ref rubberbandbottom);
                        m_rubberbandleft = rubberbandleft;
                        m_rubberbandtop = rubberbandtop;
                        m_rubberbandright = rubberbandright;
                        m_rubberbandbottom = rubberbandbottom;
                        picViewer1.Invalidate();
                   }
                    else if (m_bandingmode == BandingEnums.ADDEDIT)         //!< else may still want to draw new annotation
                    {
                        // Empty area in ADDEDIT: a zero-size band at the pointer whose right and
                        // bottom edges then follow the drag.
                        m_annotoperation = AnnotationOpEnum.ANNOT_ADD;		//!< indicate new annotation
                        m_rubberbandleft = e.X;
                        m_rubberbandtop = e.Y;
                        m_rubberbandright = e.X;
                        m_rubberbandbottom = e.Y;
                    }
                }
                else        //!< else not add/edit banding mode
                {
                    // Zoom band anchored at the press point.
                    m_rubberbandleft = e.X;
                    m_rubberbandtop = e.Y;
                    m_rubberbandright = e.X;
                    m_rubberbandbottom = e.Y;
                }
                // Baseline for the first MouseMove delta.
                m_prevmousex = e.X;
                m_prevmousey = e.Y;
                System.Console.WriteLine("dbimageviewer picViewer1_mousedown ended");
            }
        }
        /// <summary>
        /// Finds the topmost annotation under the point for hover highlighting, searching from the
        /// end of the collection, which is drawn last. Only the exact screen rectangle counts, with
        /// no grabber margin, and selected, hidden and deleted annotations are skipped. Returns
        /// false at once when highlighting is off, leaving idx 0. After an unsuccessful search idx
        /// is -1, or 0 for an empty collection.
        /// </summary>
        bool EntityHighlightOnPoint(int x, int y, ref int idx)
        {
            idx = 0;
            Annotation objannot;
            int left=0, top=0, right=0, bottom=0;

            if (!m_highlightannotations) return false;
            if (m_annotations.Count == 0) return false;

            idx = m_annotations.Count - 1;
            for (; idx >= 0; idx--)
            {
                objannot = m_annotations[idx];
                if (!objannot.Deleted)
                {
                    if (objannot.Visible)
                    {
                        if (!objannot.Selected)
                        {
                            left = objannot.Left;
                            top = objannot.Top;
                            right = objannot.Left+ objannot.Width;
                            bottom = objannot.Top+ objannot.Height;
                            ActualToScreen(ref left, ref top, ref right, ref bottom);
                            int ycenter = top + (bottom-top)/2;
                            int xcenter = left + (right-left)/2;
                            if (x >= left && x <= right)
                            {
                                if (y >= top && y <= bottom)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Hit test for annotations. It walks from the last annotation down, so the one painted on
        /// top wins, and accepts a point up to m_grabberoffset outside an annotation's screen
        /// rectangle. On a hit it sets idx and picks the operation from the grabber zone; on a
        /// miss, annotoperation keeps its value. With bonlyenabled false, disabled annotations also
        /// match.
        /// </summary>
        bool EntityOnPoint(int x, int y, ref int idx, 
            ref AnnotationOpEnum annotoperation, bool bonlyenabled)
        {
            #region executable code
            idx = 0;
            Annotation objannot;
            int left=0, top=0, right=0, bottom=0;

            if (m_annotations.Count == 0) return false;

            idx = m_annotations.Count - 1;
			for(;idx>=0;idx--)
			{
				objannot = m_annotations[idx];
                // True when disabled annotations are allowed or this one is enabled.
                bool b = !bonlyenabled | objannot.Enabled;
				if (!objannot.Deleted)
				{
					if (objannot.Visible)
					{
                        if (b)
                        {
                            left = objannot.Left;
                            top = objannot.Top;
                            right = objannot.Left+ objannot.Width;
                            bottom = objannot.Top+ objannot.Height;
                            // Compared in screen pixels, so the grabber zones keep the same size
                            // at every zoom.
                            ActualToScreen(ref left, ref top, ref right, ref bottom);
                            int ycenter = top + (bottom-top)/2;
                            int xcenter = left + (right-left)/2;
                            if (x >= left-m_grabberoffset && x <= right+m_grabberoffset)
                            {
                                if (y >= top-m_grabberoffset && y <= bottom+m_grabberoffset)
                                {
                                    // Corners are tested before edge midpoints, and the body last.
                                    // Example for a screen rectangle 100,100 to 200,150 with
                                    // offset 4: point 198,152 gives BOTTOMRIGHT; 150,101 gives TOP
                                    // because xcenter is 150; 130,120 gives MOVE.
                                    if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                        y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOPLEFT;
                                    else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                        y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOPRIGHT;
                                    else if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                        y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOMLEFT;
                                    else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                        y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOMRIGHT;
                                    else if (x >= xcenter-m_grabberoffset && x <= xcenter+m_grabberoffset &&
                                        y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_TOP;
                                    else if (x >= xcenter-m_grabberoffset && x <= xcenter+m_grabberoffset &&
                                        y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_BOTTOM;
                                    else if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                        y >= ycenter-m_grabberoffset && y <= ycenter+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_LEFT;
                                    else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                        y >= ycenter-m_grabberoffset && y <= ycenter+m_grabberoffset)
                                            annotoperation = AnnotationOpEnum.ANNOT_RESIZE_RIGHT;
                                    else
                                        annotoperation = AnnotationOpEnum.ANNOT_MOVE;
                                    System.Console.WriteLine("Entity found on point!!!!!!!!");
                                    return true;
                                }
                            }
                        }
					}
				}
			}
			return false;
            #endregion
        }
        /// <summary>
        /// Zoom band: the press corner stays fixed and the opposite corner follows the pointer by
        /// its change since the last event.
        /// </summary>
        void RubberbandZoomSave(MouseEventArgs e)
        {
            m_rubberbandright += (e.X-m_prevmousex);
            m_rubberbandbottom += (e.Y-m_prevmousey);
        }
        /// <summary>
        /// Moves the band edges named by m_annotoperation by the pointer's change since the last
        /// event; MOVE shifts all four edges. ADD and BOTTOMRIGHT fall through to the last branch
        /// and move right and bottom. With RESIZE_LEFT, a pointer going from x 100 to 90 moves the
        /// left edge 10 pixels left.
        /// </summary>
        void RubberbandAnnotSave(MouseEventArgs e)
        {
			if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_TOPLEFT)
            {
                m_rubberbandleft += (e.X-m_prevmousex);
                m_rubberbandtop += (e.Y-m_prevmousey);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_TOPRIGHT)
            {
                m_rubberbandright += (e.X-m_prevmousex);
                m_rubberbandtop += (e.Y-m_prevmousey);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_BOTTOMLEFT)
            {
                m_rubberbandleft += (e.X-m_prevmousex);
                m_rubberbandbottom += (e.Y-m_prevmousey);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_LEFT)
            {
                m_rubberbandleft += (e.X-m_prevmousex);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_TOP)
            {
                m_rubberbandtop += (e.Y-m_prevmousey);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_RIGHT)
            {
                m_rubberbandright += (e.X-m_prevmousex);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_RESIZE_BOTTOM )
            {
                m_rubberbandbottom += (e.Y-m_prevmousey);
            }
			else if (m_annotoperation==AnnotationOpEnum.ANNOT_MOVE)
			{
                m_rubberbandleft += (e.X-m_prevmousex);
                m_rubberbandtop += (e.Y-m_prevmousey);
                m_rubberbandright += (e.X-m_prevmousex);
                m_rubberbandbottom += (e.Y-m_prevmousey);
			}
			else
            {
                m_rubberbandright += (e.X-m_prevmousex);
                m_rubberbandbottom += (e.Y-m_prevmousey);
            }
        }
        /// <summary>
        /// Draws a dashed XOR frame directly on screen, so drawing the same rectangle again erases
        /// it. MouseMove erases the old band and draws the new one, and MouseUp erases the last
        /// one. The band is normalised and clipped to the PictureBox before conversion; the same
        /// clipping on both calls keeps the erase exact.
        /// </summary>
        void DrawRubberBand(int rubberbandleft, int rubberbandtop, 
            int rubberbandright, int rubberbandbottom)
        {
            Rectangle rect;
            rect = new Rectangle();
            Control objcontrol = this.picViewer1;
            NormaliseRect(ref rubberbandleft, 
                    ref rubberbandtop, ref rubberbandright, ref rubberbandbottom);

            if (rubberbandleft<picViewer1.ClientRectangle.Left) rubberbandleft = 0;
            if (rubberbandtop<picViewer1.ClientRectangle.Top) rubberbandtop = 0;
            if (rubberbandright>picViewer1.ClientRectangle.Width) rubberbandright=picViewer1.ClientRectangle.Width;
            if (rubberbandbottom>picViewer1.ClientRectangle.Height) rubberbandbottom=picViewer1.ClientRectangle.Height;

            Point point = objcontrol.PointToScreen(
                            new Point(rubberbandleft,rubberbandtop));
            Point point2 = objcontrol.PointToScreen(
                            new Point(rubberbandright,rubberbandbottom));
            rect.X = point.X;
            rect.Y = point.Y;
            rect.Width = point2.X-point.X;
            rect.Height = point2.Y-point.Y;
            // ControlPaint.DrawReversibleFrame works in screen coordinates, which is why both
            // corners go through PointToScreen.
            ControlPaint.DrawReversibleFrame(rect, Color.Black, FrameStyle.Dashed);
        }
        /// <summary>
        /// Chooses the pointer for a position: the zoom cursor in ZOOM, the default cursor in
        /// SELECTONLY or when nothing is selected, and in the edit modes a sizing cursor over the
        /// grabbers of the selected annotation. Zones are tested in the same order as
        /// EntityOnPoint, so the cursor shown predicts the operation a press will start.
        /// </summary>
        void CursorDisplay(int x, int y)
        {
            int idx=0;
            if (m_bitmap1 == null) return;
            int bitmap_width = m_bitmap1.Width;
            int bitmap_height = m_bitmap1.Height;

            Annotation objannot = m_annotations.GetSelected(ref idx);

            if (m_bandingmode == BandingEnums.ZOOM)
            {
                if(m_cursorzoom != null)
                    picViewer1.Cursor = m_cursorzoom;
                else	
                    picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
            }
            else if (m_bandingmode == BandingEnums.SELECTONLY)
            {
                picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
            }
            else if (objannot == null)
            {
                picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
            }
            else
            {
                int left, top, right, bottom;

                left = objannot.Left;
                top = objannot.Top;
                right = objannot.Left+ objannot.Width;
                bottom = objannot.Top+ objannot.Height;
                // An annotation whose left or right edge lies beyond the bitmap width, or whose
                // top lies below the bitmap height, gets the default cursor.
                if (left>bitmap_width || right>bitmap_width ||
                        top>bitmap_height || top>bitmap_height)
                {
                    picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    ActualToScreen(ref left, ref top, ref right, ref bottom);
                    int ycenter = top + (bottom-top)/2;
                    int xcenter = left + (right-left)/2;
                    if (x >= left-m_grabberoffset && x <= right+m_grabberoffset)
                    {
                        if (y >= top-m_grabberoffset && y <= bottom+m_grabberoffset)
                        {
                            // Corners pair diagonally: top-left and bottom-right give SizeNWSE,
                            // top-right and bottom-left give SizeNESW. Edge midpoints give SizeNS
                            // or SizeWE.
                            if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                            else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNESW;
                            else if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNESW;
                            else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
                            else if (x >= xcenter-m_grabberoffset && x <= xcenter+m_grabberoffset &&
                                y >= top-m_grabberoffset && y <= top+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNS;
                            else if (x >= xcenter-m_grabberoffset && x <= xcenter+m_grabberoffset &&
                                y >= bottom-m_grabberoffset && y <= bottom+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeNS;
                            else if (x >= left-m_grabberoffset && x <= left+m_grabberoffset &&
                                y >= ycenter-m_grabberoffset && y <= ycenter+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeWE;
                            else if (x >= right-m_grabberoffset && x <= right+m_grabberoffset &&
                                y >= ycenter-m_grabberoffset && y <= ycenter+m_grabberoffset)
                                    picViewer1.Cursor = System.Windows.Forms.Cursors.SizeWE;
                            else
                            {
                                picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
                            }
                        }
                        else
                            picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
                    }
                    else
                        picViewer1.Cursor = System.Windows.Forms.Cursors.Default;
                }
            }
        }

        /// <summary>
        /// First updates hover feedback, unless a drag edit is in progress. Then, if the press
        /// started on the bitmap and the left button is held, it advances the rubber band and
        /// redraws it as an XOR frame. The previous pointer position is stored at the end of every
        /// call, with or without a button.
        /// </summary>
        private void picViewer1_MouseMove(object sender, MouseEventArgs e)
        {
            int l1=0,t1=0,r1=0,b1=0;
            int idx = 0;
            bool bontopic = false;
            if (m_bitmap1 == null) return;

            if (!m_AnnotationEdited)
            {
                CursorDisplay(e.X, e.Y);
                //!< Check for motion over topic
                if (m_bandingmode == BandingEnums.ADDEDIT  || 
                    m_bandingmode == BandingEnums.EDITONLY )
                {
                    if (m_highlightannotations)
                    {
                        // Highlight state is rebuilt on each move: remember the old highlighted
                        // annotation, clear all highlights, then mark the one under the pointer if
                        // its Highlight flag allows. A repaint is requested only when the
                        // highlighted annotation changes, so moving within one annotation causes
                        // none.
                        bool bstatechanged = false;
                        Annotation objhighlighted = m_annotations.GetHighlighted(ref idx);
                        m_annotations.UnHighlightAnnotations();
                        bontopic = EntityHighlightOnPoint(e.X, e.Y, ref idx);
                        if (bontopic)
                        {
                            Annotation objtopic = m_annotations[idx];
                            if (objtopic.Highlight)
                            {
                                if (objhighlighted == null) bstatechanged = true;
                                else if (objhighlighted != objtopic) bstatechanged = true;
                                objtopic.IsHighlighted = true;
                            }
                        }
                        else
                        {
                            if (objhighlighted != null)
                                bstatechanged = true;
                        }
                        if (bstatechanged)
                        {
                            System.Console.WriteLine("Refresh drawing as highlight state has changed");
                            picViewer1.Invalidate();
                        }
                    }
                }
            }
            if (!m_picmousedown) return;
            if (e.Button == MouseButtons.Left)
            {
                // The old band is copied before the update, because erasing an XOR frame needs
                // exactly the rectangle that was drawn.
                Control objcontrol = this.picViewer1;
                //!< Save previous rubberband rectangle so that we can undraw it later
                l1 = m_rubberbandleft;
                t1 = m_rubberbandtop;
                r1 = m_rubberbandright;
                b1 = m_rubberbandbottom;

                if (m_bandingmode == BandingEnums.ADDEDIT  || 
                        m_bandingmode == BandingEnums.EDITONLY )
                {
                    if (m_bandingmode == BandingEnums.EDITONLY)
                    {
                        // EDITONLY ignores drags that began off an annotation.
                        if (m_mousedownannotation)
                        {
                            m_AnnotationEdited = true;
                            RubberbandAnnotSave(e);
                            //!< undraw old rubberband
                            DrawRubberBand(l1, t1, r1, b1);
                            DrawRubberBand(m_rubberbandleft, m_rubberbandtop, 
                                m_rubberbandright, m_rubberbandbottom);
                        }
                    }
                    else
                    {
                        // ADDEDIT always edits: either the grabbed annotation or the new band
                        // started at the press.
                        m_AnnotationEdited = true;
                        RubberbandAnnotSave(e);
                        //!< undraw old rubberband
                        DrawRubberBand(l1, t1, r1, b1);
                        DrawRubberBand(m_rubberbandleft, m_rubberbandtop, 
                            m_rubberbandright, m_rubberbandbottom);
                    }
                }
                else
                {
                    // ZOOM and SELECTONLY drags grow the zoom band.
                    RubberbandZoomSave(e);
                    //!< undraw old rubberband
                    DrawRubberBand(l1, t1, r1, b1);
                    DrawRubberBand(m_rubberbandleft, m_rubberbandtop, 
                        m_rubberbandright, m_rubberbandbottom);
                }
            }
            m_prevmousex = e.X;
            m_prevmousey = e.Y;
        }

        /// <summary>
        /// Ends a drag. With the left button in the edit modes, a drag that moved is erased and
        /// given its final position. If it is larger than 2 pixels each way, it becomes a new
        /// annotation or an edit of the selected one. In the other modes the band becomes a zoom.
        /// The annotation under the release point is then reported through AnnotationSelected; a
        /// right release over an annotation shows its context menu.
        /// </summary>
        private void picViewer1_MouseUp(object sender, MouseEventArgs e)
        {
            bool bontopic = false;
            int idx = 0;
            System.Console.WriteLine("dbimageviewer picViewer1_mouseup started");
            if (m_bitmap1 == null) return;

            if (!m_picmousedown) return;
            if (e.Button == MouseButtons.Left)
            {
                if (m_bandingmode == BandingEnums.ADDEDIT  || 
                        m_bandingmode == BandingEnums.EDITONLY )
                {
                    if (m_AnnotationEdited)
                    {
                        DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);
                        // Adds any pointer movement between the last MouseMove and the release.
                        RubberbandAnnotSave(e);
                        int left = m_rubberbandleft;
                        int right = m_rubberbandright;
                        int top = m_rubberbandtop;
                        int bottom = m_rubberbandbottom;
                        NormaliseRect(ref left, ref top, ref right, ref bottom);

                        // Tiny drags are ignored: a band from 100,100 to 101,150 is 1 pixel wide
                        // and changes nothing.
                        if ((right - left) > 2 && (bottom - top) > 2)
                        {
                            if (m_annotoperation == AnnotationOpEnum.ANNOT_ADD)
                                CreateAnnotation(sender, e);
                            else
                                EditAnnotation(sender, e);
                        }
                    }
                }
                else
                {
                    DrawRubberBand(m_rubberbandleft, m_rubberbandtop, m_rubberbandright, m_rubberbandbottom);
                    RubberbandZoomSave(e);
                    ZoomToRegion();
                    try
                    {
                        // ZoomRegionDrawn is invoked directly. With no subscriber this throws and
                        // the catch logs it; the zoom itself is already done by then.
                        ZoomRegionDrawn();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }

                if (m_bandingmode == BandingEnums.ADDEDIT  || 
                        m_bandingmode == BandingEnums.EDITONLY )
                {
                    // Hit tests again at the release point. This overwrites m_annotoperation,
                    // which is no longer needed once the drag is over.
                    bontopic = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation, true);
                    if (bontopic)
                    {
                        Annotation objannot = m_annotations[idx];
                        try
                        {
                            AnnotationSelected(sender, e, objannot, idx);
                        }
                        catch
                        {
                        }
                    }
                }

                // Cleared so the next MouseMove resumes hover feedback.
                m_AnnotationEdited = false;		//!< Clear flag
                picViewer1.Invalidate();
                // A release ends any inline note entry, except the release that has just created a
                // note.
                if (!m_notelockedforedit) NoteEntryDeActivate();
                m_notelockedforedit = false;
                System.Console.WriteLine("dbimageviewer picViewer1_mouseup ended");
            }
            // Right release: the menu acts on the annotation at the release point, normally the
            // one the right press selected.
            if (e.Button == MouseButtons.Right)
            {
                if (m_bandingmode == BandingEnums.ADDEDIT  || 
                        m_bandingmode == BandingEnums.EDITONLY )
                {
                    bontopic = EntityOnPoint(e.X, e.Y, ref idx, ref m_annotoperation, true);
                    if (bontopic) 
                    {
                        Annotation objannot = m_annotations[idx];
                        ShowAnnotationContextMenu(objannot, e.X, e.Y);
                        try
                        {
                            AnnotationSelected(sender, e, objannot, idx);
                        }
                        catch
                        {
                        }
                    }
                }
                picViewer1.Invalidate();
            }
            // Cleared for every button, so stray moves cannot continue a finished drag.
            m_picmousedown = false;
        }
        /// <summary>
        /// Opens the annotation menu at a PictureBox point. The conversion goes through the control
        /// itself, which gives the same screen point because SizeControls places the PictureBox at
        /// the client origin. Edit and its separator show only for notes, while Delete is always
        /// present. Does nothing when AnnotationContextMenu is off.
        /// </summary>
        void ShowAnnotationContextMenu(Annotation objannot, Int32 X, Int32 Y)
        {
            if (!m_annotationcontextmenu) return;
            Control control = this;
            Point point = control.PointToScreen(new Point(X,Y));
            if (objannot.Type != (int)uctlImageViewer.AnnotationEnum.NOTE)
            {
                this.mnuEditAnnot.Visible = false;
                this.mnuAnnotSep1.Visible = false;
            }
            else
            {
                this.mnuEditAnnot.Visible = true;
                this.mnuAnnotSep1.Visible = true;
            }
            this.rcmnuAnnotation.Show(point);
        }

        #endregion

        #region Operation edit annotation
        /// <summary>
        /// Writes the dragged band back into the selected annotation. The band is converted to
        /// bitmap pixels and clamped to the bitmap, then stored as left, top, width and height
        /// before AnnotationEdited is raised. Does nothing when no annotation is selected.
        /// </summary>
        void EditAnnotation(object sender, MouseEventArgs e)
        {
            int idx = 0;
            Annotation objannot = m_annotations.GetSelected(ref idx);
            if (objannot == null) return;

            int actualleft = m_rubberbandleft;
            int actualtop = m_rubberbandtop;
            int actualright = m_rubberbandright;
            int actualbottom = m_rubberbandbottom;
            // ScreenToActual also normalises, so a band dragged past its opposite edge still gives
            // a positive width.
            ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);
            AnnotationAdjustToImage(ref actualleft,  ref actualtop, ref actualright, ref actualbottom);

            objannot.Left =  actualleft;
            objannot.Top = actualtop;
            objannot.Width = actualright - actualleft;
            objannot.Height = actualbottom - actualtop;

            try
            {
                AnnotationEdited(objannot, idx);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Keeps an annotation inside the bitmap, fixing left and top first, then right and bottom.
        /// For MOVE the opposite edge follows to keep the size; for resizes the edge is only
        /// clipped. On an 800-wide bitmap, a move to -30..70 becomes 0..100 and a move to 750..850
        /// becomes 700..800. A resize to -30..70 becomes 0..70.
        /// </summary>
        void AnnotationAdjustToImage(ref int actualleft, ref int actualtop, 
                ref int actualright, ref int actualbottom)
        {
            int width = actualright - actualleft;
            int height = actualbottom - actualtop;

            if (actualleft < 0) 
            {
                actualleft = 0;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    actualright = actualleft + width;
                    width = actualright - actualleft;
                }
            }
            if (actualtop < 0) 
            {
                actualtop = 0;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    actualbottom = actualtop + height;
                    height = actualbottom - actualtop;
                }
            }
            if (actualright > m_bitmap1.Width)
            {
                actualright = m_bitmap1.Width;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    // A moved annotation wider than the bitmap ends up pinned at 0 and cut at the
                    // bitmap edge.
                    if (actualright-width < 0)
                        actualleft = 0;
                    else
                        actualleft = actualright - width;
                }
            }
            if (actualbottom > m_bitmap1.Height)
            {
                actualbottom = m_bitmap1.Height;
                if (m_annotoperation == AnnotationOpEnum.ANNOT_MOVE)
                {
                    if (actualbottom-height < 0)
                        actualtop = 0;
                    else
                        actualtop = actualbottom - height;
                }
            }
        }
        #endregion
        #region Create annotation
        void CreateAnnotation(object sender, MouseEventArgs e)
        {
            // NOTE mode makes a note; any other mode makes a transparent rectangle.
            if (m_newannotationmode == AnnotationEnum.NOTE)     //!< Create note
                CreateNoteAnnotation(sender, e);
            else
                CreateFilledRectangleAnnotation(sender, e);
        }
        /// <summary>
        /// Builds a note from the band and asks for its text in a dialog at the band's top-left
        /// corner. Only if the user confirms non-empty text is the note added to the collection and
        /// AnnotationCreated raised. The size test is in bitmap pixels before clipping: at scale
        /// 0.5 the drag must cover at least 50x50 screen pixels.
        /// </summary>
        void CreateNoteAnnotation(object sender, MouseEventArgs e)
        {
			int actualleft = m_rubberbandleft;
			int actualtop = m_rubberbandtop;
			int actualright = m_rubberbandright;
			int actualbottom = m_rubberbandbottom;
            int idx=0;

            // Commits any open inline entry, so it is not left attached to another note.
            NoteEntryDeActivate();		//!< Deactivate note entry if it is currently active
			Annotation objannot = new Annotation();
			ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);

            if (actualright-actualleft < 100) return;
            if (actualbottom-actualtop < 100) return;
            AnnotationAdjustToImage(ref actualleft,  ref actualtop, ref actualright, ref actualbottom);

            objannot.Left =  actualleft;
            objannot.Top = actualtop;
            objannot.Width = actualright - actualleft;
            objannot.Height = actualbottom - actualtop;
            objannot.Type = (int)m_newannotationmode;
            objannot.BorderColor = Color.Black;
            objannot.BorderVisible = true;
            objannot.BackColor = m_notebackcolor;
            objannot.ForeColor = m_noteforecolor;
            objannot.Type = (int)uctlImageViewer.AnnotationEnum.NOTE;
            objannot.Transparency = 100;
            objannot.Visible = true;
            objannot.Enabled = true;
            objannot.Selected = true;
            // Date and time are stored as local, culture-formatted strings; DrawNote shows them in
            // the header.
            DateTime dtnow = DateTime.Now;
            objannot.Date = dtnow.ToShortDateString();
            objannot.Time = dtnow.ToLongTimeString();
            Control control = this.picViewer1;
            Point pointtl = control.PointToScreen(new Point(m_rubberbandleft,m_rubberbandtop));
            Point pointbr = control.PointToScreen(new Point(m_rubberbandright,m_rubberbandbottom));
            string strentry = objannot.Text;

            // Modal dialog. The annotation is not yet in the collection, so cancelling leaves no
            // trace.
            DialogResult result = InputBox("Note", "Enter Text", pointtl.X,pointtl.Y, ref strentry);
			if (result != DialogResult.OK) return;
			if (strentry == "") return;

            m_annotations.Add(objannot);
            // The index reported is the new last position.
            idx = m_annotations.Count-1;
            // Keeps the current MouseUp from closing inline entry. It also makes a later
            // NoteEntryDeActivate for this note report a creation.
            m_notelockedforedit = true;
            m_noteoperation = NoteOpEnum.NOTE_ADD;
            objannot.Text = strentry;

            try
            {
                AnnotationCreated(objannot, idx);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Replaces a note's text through the dialog and raises AnnotationEdited. The dialog sits
        /// at the current band's top-left corner, which MouseDown set to the note's screen corner.
        /// Cancelled or empty input changes nothing.
        /// </summary>
        void EditNoteAnnotation(Annotation objannot, int annotidx)
        {
            
            Control control = this.picViewer1;
            Point pointtl = control.PointToScreen(new Point(m_rubberbandleft,m_rubberbandtop));
            Point pointbr = control.PointToScreen(new Point(m_rubberbandright,m_rubberbandbottom));
            string strentry = objannot.Text;

            DialogResult result = InputBox("Note", "Enter Text", pointtl.X,pointtl.Y, ref strentry);
			if (result != DialogResult.OK) return;
			if (strentry == "") return;
            objannot.Text = strentry;

            try
            {
                AnnotationEdited(objannot, annotidx);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds and shows a small modal text prompt at a given screen position. value receives
        /// the box's text even on Cancel, so callers must check the result. Enter and Escape
        /// trigger OK and Cancel through AcceptButton and CancelButton, and the form is disposed
        /// before returning.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, int left, int top, ref string value) {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;

            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor = textBox.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // The first client size lays out the anchored controls at width 396. The second sets
            // the final width: at least 300, or the label's right edge plus 10. With a short label
            // the width drops by 96, so the right-anchored text box shrinks from 372 to 276 and
            // the buttons move to x 132 and 213.
            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.Left = left;
            form.Top = top;
            // A manual start position is needed for Left and Top to be used instead of the default
            // placement.
            form.StartPosition = FormStartPosition.Manual;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            value = textBox.Text;
            form.Dispose();
            return dialogResult;
        }
        /// <summary>
        /// Focus leaving the inline box commits its text.
        /// </summary>
        private void txtEntry_LostFocus(object sender, EventArgs e)
        {
            NoteEntryDeActivate();
        }
        /// <summary>
        /// Opens inline text entry: the hidden txtEntry box is laid over the band rectangle, given
        /// the note's colours and text, and focused. Its font size is the note's size times the
        /// view scale times 3, matching DrawNote's size under the scaled Graphics; size 20 at scale
        /// 0.5 gives 30. For a new note, the control's default font is used and stored into the
        /// note.
        /// </summary>
        void NoteEntryActivate(Annotation objannot, int annotidx)
        {
            m_noteannot = objannot;
            m_noteannotidx = annotidx;
            Control control = this.picViewer1;
            Point pointtl = control.PointToScreen(new Point(m_rubberbandleft,m_rubberbandtop));
            Point pointbr = control.PointToScreen(new Point(m_rubberbandright,m_rubberbandbottom));

            int pointsize = 3;
            float emSize;
            Font objfont;
            if (m_noteoperation == NoteOpEnum.NOTE_EDIT)
            {
                emSize = m_noteannot.FontSize*m_fscale*pointsize;
                objfont = new Font(m_noteannot.FontName, emSize, FontStyle.Regular);
                txtEntry.Font = objfont;
            }
            else
            {
                emSize = m_fontsize*m_fscale*pointsize;
                string strfontname;
                if (m_fontname=="") strfontname = this.Font.Name; else strfontname = m_fontname;
                objfont = new Font(strfontname, emSize, FontStyle.Regular);
                txtEntry.Font = objfont;
                m_noteannot.FontName = txtEntry.Font.Name;
                m_noteannot.FontSize = m_fontsize;
            }
            txtEntry.ForeColor = objannot.ForeColor;
            txtEntry.BackColor = objannot.BackColor;
            
            // Band coordinates are PictureBox pixels. They equal the control's own coordinates
            // because the PictureBox sits at its origin.
            txtEntry.Left = m_rubberbandleft;
            txtEntry.Top = m_rubberbandtop;
            txtEntry.Width = pointbr.X - pointtl.X;
            txtEntry.Height = pointbr.Y - pointtl.Y;
            txtEntry.Visible = true;
            // Focusing can fail when the control cannot take focus; the box then stays visible
            // without focus.
            try
            {
                this.ActiveControl = txtEntry;
            }
            catch
            {
            }
            txtEntry.Text = objannot.Text;
        }
        /// <summary>
        /// Closes inline entry: hides the box and copies its text into the note, using EMPTY when
        /// blank. It then raises AnnotationCreated or AnnotationEdited according to m_noteoperation
        /// and detaches the note. Does nothing unless entry is open, so it can be called freely
        /// before scrolling, zooming or reloading.
        /// </summary>
        void NoteEntryDeActivate()
        {
            int idx = 0;
            if (m_noteannot == null) return;
            if (!txtEntry.Visible) return;
            // The box is hidden before anything else. If hiding moves focus and raises LostFocus,
            // the nested call stops at the visibility check, so no event is raised twice.
            txtEntry.Visible = false;
            if (string.IsNullOrEmpty(txtEntry.Text))
                m_noteannot.Text = "EMPTY";
            else
                m_noteannot.Text = txtEntry.Text;

            if (m_noteoperation == NoteOpEnum.NOTE_ADD)
            { 
                try
                {
                    AnnotationCreated(m_noteannot, m_noteannotidx);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            if (m_noteoperation == NoteOpEnum.NOTE_EDIT)
            { 
                try
                {
                    AnnotationEdited(m_noteannot, m_noteannotidx);
                }
                catch
                {
                }
            }
            m_noteannot = null;
        }
        /// <summary>
        /// Creates a transparent rectangle annotation from the band: clamped to the bitmap, lime
        /// green fill at alpha 100 of 255, black border, selected, and stamped with the current
        /// date and time. It is added at once and reported with its index. There is no minimum size
        /// beyond MouseUp's 2-pixel test.
        /// </summary>
        void CreateFilledRectangleAnnotation(object sender, MouseEventArgs e)
        {
			int actualleft = m_rubberbandleft;
			int actualtop = m_rubberbandtop;
			int actualright = m_rubberbandright;
			int actualbottom = m_rubberbandbottom;
			Annotation objannot = new Annotation();
			ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);
            AnnotationAdjustToImage(ref actualleft,  ref actualtop, ref actualright, ref actualbottom);

            objannot.Left =  actualleft;
            objannot.Top = actualtop;
            objannot.Width = actualright - actualleft;
            objannot.Height = actualbottom - actualtop;
            objannot.BorderColor = Color.Black;
            objannot.BorderVisible = true;
            objannot.BackColor = Color.LimeGreen;
            objannot.Type = (int)uctlImageViewer.AnnotationEnum.RECTTRANSPARENT;
            objannot.BackAlpha = 100;
            objannot.Transparency = 100;
            objannot.Visible = true;
            objannot.Enabled = true;
            objannot.Selected = true;
            DateTime dtnow = DateTime.Now;
            objannot.Date = dtnow.ToShortDateString();
            objannot.Time = dtnow.ToLongTimeString();

            m_annotations.Add(objannot);
            try
            {
                AnnotationCreated(objannot, m_annotations.Count-1);
            }
            catch
            {
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Empties the collection without raising events or repainting; the change shows at the
        /// next paint.
        /// </summary>
        public void ClearAnnotations()            //!< Clears all annotations
        {
            m_annotations.Clear();
        }
        #endregion
        #region Operation Zoom region
        //=======================================================================
        void ZoomToRegion()
        //=======================================================================
        {
            #region private variables
            // Zooms so the dragged region fills the view. The band is normalised, clipped to the
            // bitmap through a round trip to bitmap pixels, then turned into printer coordinates
            // by dividing by the scale and adding the viewport origin. The larger side sets the
            // new scale as old viewport size over region size. Example with scale 0.5, a 1200x800
            // viewport at 0,0 and band 100,50..300,150: the region is 200..600 by 100..300, width
            // 400 wins, the factor is 1200/400 = 3, and the scale becomes 1.5.
            float newscale = 1;
            int fwidth, fheight;
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            int left1 = 1;
            int top1 = 1;
            int right1 = 1;
            int bottom1 = 1;
            int width1 = 1;
            int height1 = 1;
            int width = 1;
            int height = 1;
            #endregion

            NormaliseRect(ref m_rubberbandleft, ref m_rubberbandtop, 
                    ref m_rubberbandright, ref m_rubberbandbottom);
            int actualleft = m_rubberbandleft;
            int actualtop = m_rubberbandtop;
            int actualright = m_rubberbandright;
            int actualbottom = m_rubberbandbottom;
            ScreenToActual(ref actualleft, ref actualtop, ref actualright, ref actualbottom);
            // Clipping in bitmap pixels keeps a band that overshoots the image from zooming into
            // blank space.
            if (actualleft<0) actualleft = 0;
            if (actualtop<0) actualtop = 0;
            if (actualright>m_bitmap1.Width) actualright = m_bitmap1.Width;
            if (actualbottom>m_bitmap1.Height) actualbottom = m_bitmap1.Height;
            m_rubberbandleft = actualleft;
            m_rubberbandtop = actualtop;
            m_rubberbandright = actualright;
            m_rubberbandbottom = actualbottom;
            ActualToScreen(ref m_rubberbandleft, ref m_rubberbandtop, 
                    ref m_rubberbandright, ref m_rubberbandbottom);
            m_rubberbandwidth = m_rubberbandright - m_rubberbandleft;
            m_rubberbandheight = m_rubberbandbottom - m_rubberbandtop;
            left = m_printervprtleft;
            top = m_printervprttop;
            right = m_printervprtright;
            bottom = m_printervprtbottom;
            fwidth = right-left;
            fheight = bottom-top;

            // Screen offsets become printer offsets; the region's origin is then added to the
            // current viewport origin.
            left1 = Convert.ToInt32(m_rubberbandleft/m_fscale);
            right1 = Convert.ToInt32(m_rubberbandright/m_fscale);
            top1 = Convert.ToInt32(m_rubberbandtop/m_fscale);
            bottom1 = Convert.ToInt32(m_rubberbandbottom/m_fscale);
            width1 = right1-left1;
            height1 = bottom1-top1;

            left += left1;
            top += top1;
            right = left+width1;
            bottom = top+height1;

            width = right-left;
            height = bottom-top;

            //!< test for small viewports
            if (width<100) return;
            // Together with the width test before it, this ignores regions under 100 printer
            // pixels in either direction, which limits how far one drag can zoom in.
            if (height<100) return;

			m_printervprtleft = left;
			m_printervprttop = top;
			m_printervprtright = right;
			m_printervprtbottom = bottom;
            Console.WriteLine("ZoomToRegion m_printervprtwidth="+m_printervprtwidth);
			// The viewport keeps the region's size; the scale change below makes that size fill
			// the PictureBox.
			m_printervprtwidth = m_printervprtright-left;
			m_printervprtheight = m_printervprtbottom-top;
            if (m_printervprtleft < 0) m_printervprtleft = 0;
            if (m_printervprttop < 0) m_printervprttop = 0;
            if (width>height)
                newscale = (float)fwidth / (float)width;
            else
                newscale = (float)fheight / (float)height;

            float tstscale = m_fscale*newscale;
            // Outside 0.01..1000 the scale is kept, although the viewport has already moved.
            if (tstscale >= 0.01 && tstscale <= 1000)
                m_fscale = tstscale;
            m_fitpage = false;
            Console.WriteLine("ZoomToRegion m_fscale changed to "+m_fscale);
            // Scrollbar ranges depend on the new scale and origin.
            ScrollBarsConfigure();
            Console.WriteLine("mouse up m_fscale="+m_fscale+" m_printervprtleft="+m_printervprtleft+" m_printervprttop="+m_printervprttop+" m_printervprtright="+m_printervprtright+" m_printervprtbottom="+m_printervprtbottom);
        }
        //=======================================================================
        void ActualToScreen(ref int left, ref int top, ref int right, ref int bottom)
        //=======================================================================
        {
            // Maps a rectangle from bitmap pixels to PictureBox pixels. It rotates into printer
            // space exactly as Paint does, subtracts the viewport origin, multiplies by the scale
            // and normalises, since rotation swaps which corner is top-left. Example for rotation
            // 1 with a bitmap 100 high: point 10,20 is translated to 10,-80, then rotated to
            // 80,10; with viewport origin 0 and scale 2 it lands at 160,20.
            Matrix objmatrix;
            Point[] pt;

            if (m_rotation==1)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                // Matrix calls prepend, so the translation is applied to the points before the
                // rotation.
                objmatrix.Rotate(90.0f);
                objmatrix.Translate(0.0f, (float)-m_bitmap1.Height);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==2)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(180.0f);
                objmatrix.Translate((float)-m_bitmap1.Width, (float)-m_bitmap1.Height);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==3)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(270.0f);
                objmatrix.Translate((float)-m_bitmap1.Width, 0.0f);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
            left = Convert.ToInt32((left - m_printervprtleft)*m_fscale);
            top = Convert.ToInt32((top - m_printervprttop)*m_fscale);
            right = Convert.ToInt32((right - m_printervprtleft)*m_fscale);
            bottom = Convert.ToInt32((bottom - m_printervprttop)*m_fscale);
            NormaliseRect(ref left, ref top, ref right, ref bottom);
        }
        /// <summary>
        /// Point form: the point is passed as both corners, and after normalisation x and y hold
        /// its converted position.
        /// </summary>
        void ScreenToActual(ref int x, ref int y)
        {
            int left = x;
            int top = y;
            ScreenToActual(ref x, ref y, ref left,  ref top);
        }
        /// <summary>
        /// Same inverse mapping as the four-value overload, with the scale supplied by the caller
        /// instead of m_fscale.
        /// </summary>
        void ScreenToActual(ref int left, ref int top, 
                ref int right, ref int bottom, float fscale)
        {
            Console.WriteLine("ScreenToActual m_fscale="+fscale);
            left = Convert.ToInt32(left/fscale + m_printervprtleft);
            top = Convert.ToInt32(top/fscale + m_printervprttop);
            right = Convert.ToInt32(right/fscale + m_printervprtleft);
            bottom = Convert.ToInt32(bottom/fscale + m_printervprttop);

            Matrix objmatrix;
            Point[] pt;
            if (m_rotation==1)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(270.0f);
                objmatrix.Translate((float)-m_bitmap1.Height, 0.0f);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==2)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(180.0f);
                objmatrix.Translate((float)-m_bitmap1.Width, (float)-m_bitmap1.Height);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==3)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(90.0f);
                objmatrix.Translate(0.0f, (float)-m_bitmap1.Width);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            NormaliseRect(ref left, ref top, ref right, ref bottom);
        }
        /// <summary>
        /// Inverse of ActualToScreen: divide by the scale, add the viewport origin, then undo the
        /// rotation and normalise. Continuing the rotation 1 example, printer point 80,10 is
        /// translated to -20,10 and rotated by 270 degrees back to 10,20.
        /// </summary>
        void ScreenToActual(ref int left, ref int top,
            ref int right, ref int bottom)
        {
            Console.WriteLine("ScreenToActual m_fscale="+m_fscale);
            left = Convert.ToInt32(left/m_fscale + m_printervprtleft);
            top = Convert.ToInt32(top/m_fscale + m_printervprttop);
            right = Convert.ToInt32(right/m_fscale + m_printervprtleft);
            bottom = Convert.ToInt32(bottom/m_fscale + m_printervprttop);

            Matrix objmatrix;
            Point[] pt;
            if (m_rotation==1)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                // Rotating by 270 after translating by minus the bitmap height undoes
                // ActualToScreen's 90-degree rotation. Rotations 2 and 3 pair up the same way.
                objmatrix.Rotate(270.0f);
                objmatrix.Translate((float)-m_bitmap1.Height, 0.0f);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==2)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(180.0f);
                objmatrix.Translate((float)-m_bitmap1.Width, (float)-m_bitmap1.Height);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            else if (m_rotation==3)
            {
                objmatrix = new Matrix();
                pt = new Point[] {
                        new Point(left, top), 
                        new Point(right, bottom)};
                objmatrix.Rotate(90.0f);
                objmatrix.Translate(0.0f, (float)-m_bitmap1.Width);
                objmatrix.TransformPoints(pt);
                left = pt[0].X; top = pt[0].Y; right = pt[1].X; bottom = pt[1].Y;
            }
            NormaliseRect(ref left, ref top, ref right, ref bottom);
        }
        #endregion
        /// <summary>
        /// Paints the bitmap and annotations through one transform: scale, then the viewport
        /// offset, then the rotation that places the bitmap in printer space. Annotations are
        /// therefore drawn in plain bitmap pixels and follow every zoom, scroll and turn. In fit
        /// mode the scale and viewport are recomputed at each paint; the viewport origin is then 0,
        /// so no offset is applied.
        /// </summary>
        private void picViewer1_Paint(object sender, PaintEventArgs e)
        {
            if (m_bitmap1 == null) return;

            Graphics g = e.Graphics;
            g.InterpolationMode = m_interpolationmode;

            if (m_fitpage)			//!< Fit to page
            {
                SetFitToPageScale();
                g.ScaleTransform(m_fscale, m_fscale);
                printerfittopage();
            }
            else
            {
                g.ScaleTransform(m_fscale, m_fscale);
                g.TranslateTransform((float)-m_printervprtleft, (float)-m_printervprttop);
            }

			if (m_rotation>0)
			{
				if (m_rotation==1)
				{
					// Rotation 1: with prepend order the rotation acts first, mapping x,y to -y,x,
					// and the translation then gives H-y,x. This is the same mapping as
					// ActualToScreen.
					g.TranslateTransform((float)m_bitmap1.Height, 0.0f);
					g.RotateTransform(90.0f);
				}
				else if (m_rotation==2)
				{
					// Two quarter turns make the half turn, after the origin is moved to the
					// opposite corner.
					g.TranslateTransform((float)m_bitmap1.Width, (float)m_bitmap1.Height);
					g.RotateTransform(90.0f);
					g.RotateTransform(90.0f);
				}
				else if (m_rotation==3)
				{
					g.TranslateTransform(0.0f, (float)m_bitmap1.Width);
					g.RotateTransform(270.0f);			//( -90 )
				}
			}

            // An explicit destination rectangle draws one bitmap pixel per unit, whatever
            // resolution the file records.
            g.DrawImage(m_bitmap1, new RectangleF(0, 0, m_bitmap1.Width, m_bitmap1.Height));

            // Selection handles are drawn after all annotations, so they stay on top.
            if (m_displayannotations)    //!< If true then display annotations
            {
                DrawAnnotations(g);
                DrawSelectionBox(g);
            }
        }
        /// <summary>
        /// Draws the selection frame for the selected annotation without DrawSelectionBox's bounds
        /// test.
        /// </summary>
        void DrawSelectionStatus(Graphics g)
        {
            int idx = 0;
            Annotation objselannot = m_annotations.GetSelected(ref idx);
            if (objselannot== null) return;
            DrawSelectionStatus(g, objselannot);

        }
        /// <summary>
        /// Draws the selection frame only when the selected annotation overlaps the bitmap.
        /// </summary>
        void DrawSelectionBox(Graphics g)
        {
            int idx = 0;
            int bitmap_width = 0;
            int bitmap_height = 0;
            bitmap_width = m_bitmap1.Width;
            bitmap_height = m_bitmap1.Height;

            Annotation objselannot = m_annotations.GetSelected(ref idx);
            if (objselannot== null) return;
            //!< Only draw selection if annotation is highlighted
            if (objselannot.Left <= bitmap_width &&
                    objselannot.Top <= bitmap_height &&
                    objselannot.Top+objselannot.Height >= 0 &&
                    objselannot.Left+objselannot.Width >= 0)
            {
                DrawSelectionStatus(g, objselannot);
            }
        }
        /// <summary>
        /// Draws a frame with eight square grabbers at the corners and edge midpoints, the same
        /// zones EntityOnPoint tests. Pen width and grabber size are divided by the scale so they
        /// stay about 2 and 8 screen pixels. At scale 0.5 the pen is 4 bitmap pixels wide and each
        /// square is 16.
        /// </summary>
        void DrawSelectionStatus(Graphics g, Annotation objannot)
        {
            if (objannot == null) return;
            int right = objannot.Left+objannot.Width;
            int bottom = objannot.Top+objannot.Height;
			int pensize = Convert.ToInt32(2/m_fscale);
			int grabberoffset = Convert.ToInt32(m_grabberoffset/m_fscale);
			Pen pen = new Pen(Color.Black,pensize);
			g.DrawRectangle(pen, 
				objannot.Left, objannot.Top, objannot.Width, objannot.Height);
			pen.Dispose();
			g.FillRectangle(Brushes.Black, 
				objannot.Left-grabberoffset, objannot.Top-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				objannot.Left-grabberoffset, bottom-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				right-grabberoffset, objannot.Top-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				right-grabberoffset, bottom-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				objannot.Left+objannot.Width/2-grabberoffset, objannot.Top-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				objannot.Left-grabberoffset, objannot.Top+objannot.Height/2-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				right-grabberoffset, objannot.Top+objannot.Height/2-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
			g.FillRectangle(Brushes.Black, 
				objannot.Left+objannot.Width/2-grabberoffset, bottom-grabberoffset, 
                grabberoffset*2, grabberoffset*2);
        }
        /// <summary>
        /// Draws the annotations in collection order, so later ones cover earlier ones, matching
        /// the reverse search of the hit tests. Deleted, hidden and wholly off-bitmap annotations
        /// are skipped. Notes get text, all other types a filled rectangle, and a hovered
        /// annotation gets a translucent overlay.
        /// </summary>
        void DrawAnnotations(Graphics g)
        {
            AnnotationEnum enumannottype;
            int bitmap_width = 0;
            int bitmap_height = 0;
            bitmap_width = m_bitmap1.Width;
            bitmap_height = m_bitmap1.Height;

            foreach (Annotation objannot in m_annotations)
            {
                if (!objannot.Deleted && objannot.Visible)
                {
                    enumannottype = (uctlImageViewer.AnnotationEnum)objannot.Type;
                    //!< Only draw annotation if it is visible
                    if (objannot.Left <= bitmap_width &&
                            objannot.Top <= bitmap_height &&
                            objannot.Top+objannot.Height >= 0 &&
                            objannot.Left+objannot.Width >= 0)
                    {
                        if (objannot.Type == (int)uctlImageViewer.AnnotationEnum.NOTE)
                            DrawNote(g, objannot);                    //!<Note
                        else
                            DrawRectangle(g, objannot);


                        if (objannot.IsHighlighted)
                        {
                            DrawHighlight(g, objannot.Left, objannot.Top, objannot.Width, objannot.Height, objannot.BackColor);
                            System.Console.WriteLine("draw highlight");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Out-of-range indexes are ignored.
        /// </summary>
        public void Delete(int idx)
        {
            if (idx<0 ||  idx > m_annotations.Count-1) return;
            Annotation objannot = m_annotations[idx];
            Delete(objannot,idx);
        }
        /// <summary>
        /// Looks the annotation up by name; unknown names are ignored.
        /// </summary>
        public void Delete(string name)
        {
            int idx = 0;
            Annotation objannot = m_annotations.FindAnnotation(name, ref idx);
            if (objannot == null) return;
            Delete(objannot,idx);
        }
        /// <summary>
        /// Deletes the selected annotation; the context menu's Delete item uses this.
        /// </summary>
        public void Delete()
        {
            int idx = 0;
            Annotation objannot = m_annotations.GetSelected(ref idx);
            if (objannot == null) return;
            Delete(objannot,idx);
        }
        /// <summary>
        /// Marks the annotation deleted rather than removing it, so the indexes of the others stay
        /// valid. It also deselects it, raises AnnotationDeleted and repaints. From then on,
        /// painting and hit testing skip it.
        /// </summary>
        void Delete(Annotation objannot, int annotidx)
        {
            if (objannot == null) return;

            objannot.MarkForDelete();
            objannot.Selected = false;
            try
            {
                AnnotationDeleted(objannot, annotidx);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            picViewer1.Invalidate();
        }
        /// <summary>
        /// Overlays a rectangle in the annotation's colour at HighlightAlpha.
        /// </summary>
        void DrawHighlight(Graphics g, int left, int top, int width, int height, Color color)
        {
            Color objcolor = System.Drawing.Color.FromArgb(m_highlightalpha, color);
            g.FillRectangle(new SolidBrush(objcolor), left,top,width,height);
        }
        /// <summary>
        /// Fills with the back colour at BackAlpha and, when the border is enabled, outlines with
        /// an opaque pen. The border width is in bitmap pixels, so it scales with zoom.
        /// </summary>
        void DrawRectangle(Graphics g, Annotation objannot)
        {
            int thickness = objannot.BorderThickness;
            Color objcolor = System.Drawing.Color.FromArgb(objannot.BackAlpha, objannot.BackColor);
            g.FillRectangle(new SolidBrush(objcolor),
                        objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            if (objannot.BorderVisible)
            {
                Color pencolor = System.Drawing.Color.FromArgb(255, objannot.BorderColor);
                g.DrawRectangle(new Pen(pencolor, thickness), 
                    objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            }
        }
        /// <summary>
        /// Paints a note: opaque fill, then header and text, then the border. When the view is
        /// rotated, the Graphics is turned back so the text reads upright, and the layout rectangle
        /// is re-expressed in that turned frame. The Graphics state is saved and restored around
        /// this, so the border uses the normal transform. The font size is the stored size times 3,
        /// in bitmap units.
        /// </summary>
        void DrawNote(Graphics g, Annotation objannot)
        {
            int thickness = objannot.BorderThickness;
            Rectangle layoutRect = new Rectangle(
                objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            Color objcolor = objannot.BackColor;
            g.FillRectangle(new SolidBrush(objcolor),
                objannot.Left, objannot.Top, objannot.Width, objannot.Height);
			GraphicsState objgraphicsstate = null;
			if (m_rotation>0)
			{
				objgraphicsstate = g.Save();
			}

            int pointsize = 3;
            Font objfont;
            float emSize = objannot.FontSize*pointsize;
            string fontname = "";
            if (string.IsNullOrEmpty(objannot.FontName))
                fontname = this.Font.Name;
            else
                fontname = objannot.FontName;
            objfont = new Font(fontname, emSize, FontStyle.Regular);
            Console.WriteLine(objfont.SizeInPoints);
			int left,right;
			// Rotation 1 adds 270 degrees to the view's 90, making a full turn; in that frame,
			// point a,b is bitmap point b,-a. A note at 10,20 sized 100x50 gets layout X -70, Y
			// 10, width 50 and height 100.
			if (m_rotation==1)
			{
				left = layoutRect.X;
				layoutRect.X = -(layoutRect.Y + layoutRect.Height);
				layoutRect.Y = left;
				right = layoutRect.Width;
				layoutRect.Width = layoutRect.Height;
				layoutRect.Height = right;

				g.RotateTransform(270.0f);			//!< 90+180
			}
			else if (m_rotation==2)
			{
				// Half turn: the rectangle is mirrored through the origin and keeps its size.
				left = layoutRect.X;
				layoutRect.X = -(layoutRect.X + layoutRect.Width);
				layoutRect.Y = -(layoutRect.Y + layoutRect.Height);
				g.RotateTransform(180.0f);			//!< 90+90
			}
			else if (m_rotation==3)
			{
				// Rotation 3 adds 90 to the view's 270: X and Y trade places with Y mirrored, and
				// width and height swap.
				left = layoutRect.Y;
				layoutRect.Y = -(layoutRect.X + layoutRect.Width);
				layoutRect.X = left;
				right = layoutRect.Width;
				layoutRect.Width = layoutRect.Height;
				layoutRect.Height = right;
				g.RotateTransform(90.0f);			//!< 90+0
			}

            // The header joins UserData, date and time with spaces, and is placed above the text
            // after a line break when DisplayHeader is on.
            string displaytext = objannot.Text;
            string headertext = "";
            headertext = objannot.UserData;
            if (!string.IsNullOrEmpty(objannot.Date))
            {
                if (headertext != "")
                    headertext += " ";
                headertext += objannot.Date;
            }
            if (!string.IsNullOrEmpty(objannot.Time))
            {
                if (headertext != "")
                    headertext += " ";
                headertext += objannot.Time;
            }
            if (m_displayheader && !string.IsNullOrEmpty(headertext))
                displaytext = headertext+"\r\n"+objannot.Text;
            g.DrawString(
                    displaytext,                    
                    objfont,
                    new SolidBrush(objannot.ForeColor),
                    layoutRect);
            objfont.Dispose();

			if (objgraphicsstate != null)		//!< If graphics state was saved
				g.Restore(objgraphicsstate);

            if (objannot.BorderVisible)
            {
                //!< Draw border
                Color pencolor = System.Drawing.Color.FromArgb(255, objannot.BorderColor);
                g.DrawRectangle(new Pen(pencolor, thickness), 
                    objannot.Left, objannot.Top, objannot.Width, objannot.Height);
            }
        }
        /// <summary>
        /// Rebuilds the viewport from the PictureBox's current client area at the current scale,
        /// keeping the origin; resize uses this when not fitting. The client rectangle goes to
        /// bitmap pixels and then into printer space. With rotation 0, origin 50,30, scale 2 and a
        /// 400x300 client, the viewport becomes 50..250 by 30..180.
        /// </summary>
        void RefreshPrinterPort()
        {
            int left = picViewer1.ClientRectangle.Left;      //!< Calculate new viewport in image pixel space
            int top = picViewer1.ClientRectangle.Top;
            int right = picViewer1.ClientRectangle.Left +
                picViewer1.ClientRectangle.Width;
            int bottom = picViewer1.ClientRectangle.Top + 
                picViewer1.ClientRectangle.Height;
            ScreenToActual(ref left, ref top, 
                    ref right, ref bottom);
            int width = right-left;
            int height = bottom-top;
            TransformToPrinter(ref left, ref top, ref width, ref height);     //!< Map rectangle into printer space
            right = left + width;
            bottom = top + height;
            if (left < 0) left = 0;
            if (top < 0) top = 0;

            m_printervprtleft = left;
            m_printervprttop = top;
            m_printervprtright = right;
            m_printervprtbottom = bottom;

            m_printervprtwidth = m_printervprtright - m_printervprtleft;
            m_printervprtheight = m_printervprtbottom - m_printervprttop;

            Console.WriteLine("qqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqqm_printervprtleft= "+m_printervprtleft+" m_printervprttop="+m_printervprttop+" m_printervprtright="+m_printervprtright+" m_printervprtbottom="+m_printervprtbottom);
        }
        /// <summary>
        /// On resize outside fit mode, the viewport is first resized to the new client area.
        /// RefreshImage then refits in fit mode, resets the scrollbars and repaints.
        /// </summary>
        private void picViewer1_Resize(object sender, EventArgs e)
        {
            if (m_fitpage)      //!< If we are in fit to page mode 
            {
                if (m_bitmap1 != null)
                {
                    m_fitpage = true;
                }
            }

            if (!m_fitpage)         //!< If not fitting to page
                RefreshPrinterPort();
            RefreshImage();
        }
        /// <summary>
        /// Scrollbar units are printer pixels: the range is the rotated bitmap extent, a page is
        /// the visible part, and the value is the viewport origin. A rotated width of 2000, a
        /// 600-pixel client and scale 0.5 give LargeChange 1200 and SmallChange 400.
        /// ScrollBar.Value throws when set outside Minimum..Maximum, so the origin must stay inside
        /// the extents.
        /// </summary>
        void ScrollBarsConfigure()
        {
            int width = 0;
            int height = 0;
            Console.WriteLine(
                    "picViewer1.ClientRectangle.Height="+picViewer1.ClientRectangle.Height+" m_fscale="+m_fscale);

            printerbitmapextents(ref width, ref height);
            //!< Configure vertical scrollbar
            vScrollBar1.Minimum = 0;
            vScrollBar1.Maximum = height;
            vScrollBar1.LargeChange = (int)(picViewer1.ClientRectangle.Height / m_fscale);
            vScrollBar1.SmallChange = vScrollBar1.LargeChange / 3;
            vScrollBar1.Value = m_printervprttop;

            //!< Configure horizontal scrollbar
            hScrollBar1.Minimum = 0;
            hScrollBar1.Maximum = width;
            hScrollBar1.LargeChange = (int)(picViewer1.ClientRectangle.Width / m_fscale);
            hScrollBar1.SmallChange = hScrollBar1.LargeChange / 3;
            hScrollBar1.Value = m_printervprtleft;
        }
        /// <summary>
        /// Size of the bitmap in printer space: an 800x600 bitmap at rotation 1 or 3 is 600 wide
        /// and 800 high.
        /// </summary>
        void printerbitmapextents(ref int nwidth, ref int nheight)
        {
            if (m_rotation == 1 || m_rotation == 3)
            {
				nheight = m_bitmap1.Width;
				nwidth = m_bitmap1.Height;
            }
            else
            {
				nwidth = m_bitmap1.Width;
				nheight = m_bitmap1.Height;
            }
        }
        /// <summary>
        /// Turns a full-page viewport into one that covers the whole PictureBox at the fitting
        /// scale, with origin 0. With extents 800x600 and a 400x400 client, the scale is min(0.5,
        /// 0.667) = 0.5 and the viewport becomes 0..800 by 0..800; the part below the page draws
        /// blank. Repeating it, as Paint does, is stable: 800x800 on a 400x400 client keeps 0.5 and
        /// the same viewport. Returns early for an empty client area.
        /// </summary>
        void printerfittopage()
        {
            Matrix obj1 = new Matrix();
            Matrix objmatrix1 = new Matrix();
            Matrix objmatrix2 = new Matrix();
            Matrix objmatrix3 = new Matrix();
            float fscalex = 1.0f;
            float fscaley = 1.0f;
            float fscale = 1.0f;
            int width = 0;
            int height = 0;

            width = picViewer1.ClientRectangle.Width;
            height = picViewer1.ClientRectangle.Height;

            Console.WriteLine(
                "printerfittopage screenheight="+height);
            if (width <=0 || height <=0) return;


            fscalex = (float)width / (float)m_printervprtwidth;
            fscaley = (float)height / (float)m_printervprtheight;
            if (fscalex < fscaley)
                fscale = fscalex;
            else
                fscale = fscaley;
            // Only the scaling matrix changes the point; it turns the client size in screen pixels
            // into printer pixels.
            objmatrix3.Scale(1/fscale, 1/fscale);
            obj1.Multiply(objmatrix3, MatrixOrder.Append);
            obj1.Multiply(objmatrix1, MatrixOrder.Append);
            Point[] pt = { new Point(width, height), 
                    };
            obj1.TransformPoints(pt);
            width = m_printervprtleft + pt[0].X;
            height = m_printervprttop + pt[0].Y;
            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = width;
            m_printervprtbottom = height;
            m_printervprtwidth = m_printervprtright;
            m_printervprtheight = m_printervprtbottom;
            Console.WriteLine("###### printerfittopage m_printervprtwidth="+m_printervprtwidth);
        }
        /// <summary>
        /// Viewport covering the whole rotated bitmap, from origin 0.
        /// </summary>
        void SetViewportPrinterMaximise()
        {
            m_printervprtleft = 0;		//!< Maximise printer viewport
            m_printervprttop = 0;
            printerbitmapextents(ref m_printervprtwidth, ref m_printervprtheight);
            m_printervprtright = m_printervprtleft +  m_printervprtwidth;
            m_printervprtbottom = m_printervprttop + m_printervprtheight;
        }
        /// <summary>
        /// Scale that makes the rotated bitmap exactly as wide as the client area; kept only inside
        /// 0.01..1000.
        /// </summary>
        void SetFitToWidthScale()
        {
            float fscale=1.0f;

            if (m_rotation == 1 || m_rotation == 3)
                fscale = (float)picViewer1.ClientRectangle.Width / (float)m_bitmap1.Height; else
                fscale = (float)picViewer1.ClientRectangle.Width / (float)m_bitmap1.Width;

            if (fscale >= 0.01f && fscale <= 1000.0f)
                m_fscale = fscale;
            Console.WriteLine("SetFitToWidthScale m_fscale="+m_fscale);
        }
        /// <summary>
        /// Scale that shows the whole rotated bitmap: the smaller of the width and height ratios. A
        /// 400x300 client and an 800x1200 bitmap give 0.5 and 0.25, so 0.25. At rotation 1 the
        /// ratios are 400/1200 and 300/800, so 0.333.
        /// </summary>
        void SetFitToPageScale()
        {
            float fscale=1.0f;
            float fscale1=1.0f;
            float fscale2=1.0f;

            if (m_rotation == 1 || m_rotation == 3)
            {
                fscale1 = (float)picViewer1.ClientRectangle.Width / (float)m_bitmap1.Height;
                fscale2 = (float)picViewer1.ClientRectangle.Height / (float)m_bitmap1.Width;
            }
            else
            {
                fscale1 = (float)picViewer1.ClientRectangle.Width / (float)m_bitmap1.Width;
                fscale2 = (float)picViewer1.ClientRectangle.Height / (float)m_bitmap1.Height;
            }

            if (fscale1 < fscale2)
                fscale = fscale1;
            else
                fscale = fscale2;

            if (fscale >= 0.01f && fscale <= 1000.0f)
                m_fscale = fscale;
            Console.WriteLine("SetFitToPageScale m_fscale="+m_fscale);
        }
        /// <summary>
        /// Swaps coordinates so that left &lt;= right and top &lt;= bottom.
        /// </summary>
        void NormaliseRect(ref int left, ref int top, ref int right, 
            ref int bottom)
        {
            int temp;
            if (left>right)
            {
                temp = right;
                right=left;
                left=temp;
            }
            if (top>bottom)
            {
                temp = bottom;
                bottom=top;
                top=temp;
            }
        }
        /// <summary>
        /// Any exception from creating the bitmap is caught and reported through strerrmsg with its
        /// full text.
        /// </summary>
        bool TryCreateBitmap(Stream objstream, ref Bitmap bitmap, ref string strerrmsg)  
        {
            try
            {
                bitmap = new Bitmap(objstream);
                return true;
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }
        }
        bool TryCreateBitmap(string filename, ref Bitmap bitmap, ref string strerrmsg)
        {
            try
            {
                bitmap = new Bitmap(filename);
                return true;
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Selects the requested frame on the shared source, then builds a separate Bitmap from it.
        /// The page bitmap can then be disposed while the source stays open for other pages.
        /// </summary>
        bool TryCreateBitmap(Image image, ref Bitmap bitmap, FrameDimension framedimensions, 
            int pageidx, ref string strerrmsg)
        {
            try
            {
                image.SelectActiveFrame(framedimensions, pageidx);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }
            try
            {
                bitmap = new Bitmap(image);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }

            return true;
        }
        /// <summary>
        /// Opens a multi-frame source and counts its pages along the first frame dimension. A
        /// failure to read the dimension only records a message; the frame count step then decides.
        /// A count of 0 or less is also a failure, and on any failure the source is disposed and
        /// set to null so the caller holds nothing.
        /// </summary>
        bool TryCreateImage(Stream objstream, ref Image image, ref FrameDimension framedimensions, 
            ref int pagescount, ref string strerrmsg)
        {
            try
            {
                image = Image.FromStream(objstream);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }
            framedimensions = null;
            try
            {
                framedimensions = new FrameDimension(image.FrameDimensionsList[0]);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
            }

            int framecount = 0;
            try
            {
                framecount = image.GetFrameCount(framedimensions);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                image.Dispose();
                image = null;
                return false;
            }
            if (framecount <= 0)
            {
                strerrmsg = "Unable to deduce number of image pages";
                image.Dispose();
                image = null;
                return false;
            }
            else
                pagescount = framecount;
            return true;
        }
        /// <summary>
        /// File form of the source loader, following the same rules. Image.FromFile keeps the file
        /// locked until the image is disposed.
        /// </summary>
        bool TryCreateImage(string filename, ref Image image, ref FrameDimension framedimensions, 
            ref int pagescount, ref string strerrmsg)
        {
            try
            {
                image = Image.FromFile(filename);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                return false;
            }
            framedimensions = null;
            try
            {
                framedimensions = new FrameDimension(image.FrameDimensionsList[0]);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
            }
            int framecount = 0;
            try
            {
                framecount = image.GetFrameCount(framedimensions);
            }
            catch (Exception ex)
            {
                strerrmsg = string.Format("Unable to interpret file compression!\n\r{0}", ex.ToString());
                image.Dispose();
                image = null;
                return false;
            }
            if (framecount <= 0)
            {
                strerrmsg = "Unable to deduce number of image pages";
                image.Dispose();
                image = null;
                return false;
            }
            else
                pagescount = framecount;
            return true;
        }

        /// <summary>
        /// Turns the first image-list entry into a cursor through its icon handle. Any failure
        /// leaves the zoom cursor null, so the default cursor is used.
        /// </summary>
        void LoadZoomIcon()
        {
                try
                {
                    IntPtr h = ((Bitmap)imageList1.Images[0]).GetHicon();
                    m_cursorzoom = new Cursor(h);
                }
                catch
                {
                    m_cursorzoom = null;
                }
        }
        /// <summary>
        /// The cursor is created when the control loads, so the default cursor shows until then.
        /// </summary>
        private void uctlImageViewer_Load(object sender, EventArgs e)
        {
            LoadZoomIcon();

        }

        private void picViewer1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Moves the viewport by the change in scrollbar value while keeping its size: going from
        /// 100 to 300 adds 200 to both top and bottom. Inline note entry is committed first, since
        /// its box does not scroll.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            NoteEntryDeActivate();
            int change = e.NewValue-e.OldValue;
            m_printervprttop += change;
            m_printervprtbottom += change;
            picViewer1.Invalidate();
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            NoteEntryDeActivate();
            int change = e.NewValue-e.OldValue;
            m_printervprtleft += change;
            m_printervprtright += change;
            picViewer1.Invalidate();
        }

        #region Functions for menu and keypresses

        /// <summary>
        /// Shows the bitmap at one screen pixel per printer pixel from the top-left corner, with a
        /// viewport the size of the client area.
        /// </summary>
        public void ActualSize()
        {
            if (m_bitmap1 == null) return;
            NoteEntryDeActivate();		//!< Deactivate note entry if it is currently active

            m_fitpage = false;
            m_fscale = 1;
            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = picViewer1.ClientRectangle.Width;
            m_printervprtbottom = picViewer1.ClientRectangle.Height;
            m_printervprtwidth = m_printervprtright - m_printervprtleft;
            m_printervprtheight = m_printervprtbottom - m_printervprttop;
            Console.WriteLine("zoom actual m_printervprtleft="+m_printervprtleft+" m_printervprttop="+m_printervprttop+" m_printervprtwidth="+m_printervprtwidth+" m_printervprtheight="+m_printervprtheight);

            ScrollBarsConfigure();
            picViewer1.Invalidate();
        }
        /// <summary>
        /// Multiplies the scale by ffact around the viewport centre. A 1000x800 viewport at 0,0
        /// zoomed by 2 has centre 500,400, becomes 500x400 and starts at 250,200. The origin is
        /// kept at 0 or more, and is reset to 0 when the viewport would reach beyond 1.25 times the
        /// extent: with extent 800, left 700 and width 400 give 1100 &gt; 1000, so left becomes 0.
        /// Factors that put the scale outside 0.01..1000, including 0, return after only committing
        /// note entry and leaving fit mode.
        /// </summary>
        public void ZoomBy(float ffact)
        {
            int centrex = 0;
            int centrey = 0;
            int width_printer_bitmap = 0;
            int height_printer_bitmap = 0;
            if (m_bitmap1 == null) return;
            NoteEntryDeActivate();		//!< Deactivate note entry if it is currently active

            printerbitmapextents(ref width_printer_bitmap, ref height_printer_bitmap);

            m_fitpage = false;
            float dz = m_fscale*ffact;
            if (dz < 0.01f || dz > 1000.0f) return;

            m_fscale = dz;
            Console.WriteLine("ZoomBy m_fscale changed to "+m_fscale);
            centrex = m_printervprtleft + Convert.ToInt32(m_printervprtwidth/2);
            centrey = m_printervprttop + Convert.ToInt32(m_printervprtheight/2);
            m_printervprtwidth = Convert.ToInt32(m_printervprtwidth/ffact);
            m_printervprtheight = Convert.ToInt32(m_printervprtheight/ffact);
            m_printervprtleft = centrex - m_printervprtwidth/2;
            m_printervprttop = centrey - m_printervprtheight/2;
            m_printervprtright = m_printervprtleft + m_printervprtwidth;
            m_printervprtbottom = m_printervprttop + m_printervprtheight;

            NormaliseRect(ref m_printervprtleft, ref m_printervprttop, 
                ref m_printervprtright, ref m_printervprtbottom);
            if (m_printervprtleft < 0) m_printervprtleft = 0;
            if (m_printervprttop < 0) m_printervprttop = 0;
            if (m_printervprtleft + m_printervprtwidth > width_printer_bitmap*1.25)
                m_printervprtleft = 0;
            if (m_printervprttop + m_printervprtheight > height_printer_bitmap*1.25)
                m_printervprttop = 0;
            m_printervprtright = m_printervprtleft + m_printervprtwidth;
            m_printervprtbottom = m_printervprttop + m_printervprtheight;


            ScrollBarsConfigure();
            picViewer1.Invalidate();
            Console.WriteLine("zoom by m_printervprtleft="+m_printervprtleft+" m_printervprttop="+m_printervprttop+" m_printervprtwidth="+m_printervprtwidth+" m_printervprtheight="+m_printervprtheight);
        }	//!< ZoomBy()
        /// <summary>
        /// Fits the rotated bitmap's width to the client area and starts at the top. The viewport
        /// spans the full width and as many printer rows as the PictureBox height holds. A
        /// 1000-wide bitmap in a 500-wide client gives scale 0.5, and a 400-high PictureBox then
        /// gives a viewport 800 high.
        /// </summary>
        public void FitToWidth()
        {
            int nwidth = 0;
            int nheight = 0;
            if (m_bitmap1 == null) return;
            NoteEntryDeActivate();		//!< Deactivate note entry if it is currently active

            //!< Fit to width
            m_fitpage = false;
            printerbitmapextents(ref nwidth, ref nheight);
            SetFitToWidthScale();

            m_printervprtleft = 0;
            m_printervprttop = 0;
            m_printervprtright = nwidth;
            m_printervprtbottom = (int)((float)picViewer1.Height/m_fscale);
            m_printervprtwidth = m_printervprtright;
            m_printervprtheight = m_printervprtbottom;


            ScrollBarsConfigure();
            picViewer1.Invalidate();
            Console.WriteLine("FitToWidth m_printervprtleft="+m_printervprtleft+" m_printervprttop="+m_printervprttop+" m_printervprtwidth="+m_printervprtwidth+" m_printervprtheight="+m_printervprtheight);
        }  //!< FitToWidth()
        /// <summary>
        /// Steps the rotation by a quarter turn, wrapping 0 to 3 counter-clockwise and 3 to 0
        /// clockwise. The old viewport belongs to the previous orientation, so the view is refitted
        /// in fit mode or reset to actual size otherwise.
        /// </summary>
        public void Rotate(bool bclockwise)
        {
            if (m_bitmap1 == null) return;
            if (bclockwise) m_rotation++;
            else
            {
                m_rotation--;
                if (m_rotation < 0) m_rotation = 3;
            }
            m_rotation = m_rotation % 4;
            
            if (m_fitpage)
            {
                m_fitpage = true; 
                RefreshImage();
            }
            else
                ActualSize();
        }
        #endregion

        /// <summary>
        /// Double click in the edit modes hit tests at the press position, including disabled
        /// annotations. It uses a local operation variable, so the drag state is untouched. Notes
        /// open the text dialog; other annotations are reported through AnnotationDoubleClicked.
        /// </summary>
        private void picViewer1_DoubleClick(object sender, EventArgs e)
        {
            bool bontopic = false;
            int idx = 0;
            AnnotationOpEnum enumannotoption = AnnotationOpEnum.ANNOT_MOVE;
            System.Console.WriteLine("dbimageviewer picViewer1_DoubleClick started");

            if (m_bandingmode == BandingEnums.ADDEDIT  || 
                    m_bandingmode == BandingEnums.EDITONLY )
            {
                bontopic =
                    EntityOnPoint(m_mousedownx, m_mousedowny, ref idx, ref enumannotoption, false);
                if (bontopic)
                {
                    m_AnnotationEdited = false;
                    Annotation objannot = m_annotations[idx];
                    if (objannot.Type == (int)uctlImageViewer.AnnotationEnum.NOTE)
                    {  //!< Display not in edit mode
                        m_noteoperation = NoteOpEnum.NOTE_EDIT;
                        EditNoteAnnotation(objannot, idx);
                        Console.WriteLine("About to edit annotation "+objannot.Name);
                    }
                    else
                    {
                        try
                        {
                            AnnotationDoubleClicked(sender, e, objannot, idx);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            System.Console.WriteLine("dbimageviewer picViewer1_DoubleClick ended");
        }	//! end of picViewer_DblClick routine
        private void txtEntry_Leave(object sender, EventArgs e)
        {
        }

        private void txtEntry_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Leaving the control commits an open inline note entry.
        /// </summary>
        private void uctlImageViewer_Leave(object sender, EventArgs e)
        {
            if (txtEntry.Visible)
                NoteEntryDeActivate();		//!< Finish off editing
        }

        /// <summary>
        /// Deletes the selected annotation, which the right press normally selected.
        /// </summary>
        private void mnuDeleteAnnot_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Commits any inline entry, then opens the text dialog for the selected annotation. The
        /// menu shows Edit only for notes.
        /// </summary>
        private void mnuEditAnnot_Click(object sender, EventArgs e)
        {
            int idx = 0;
            if (m_noteannot != null)
            {
                NoteEntryDeActivate();
            }
            Annotation objannot = m_annotations.GetSelected(ref idx);
            if (objannot == null) return;
            m_noteoperation = NoteOpEnum.NOTE_EDIT;
            EditNoteAnnotation(objannot, idx);
            Console.WriteLine("About to edit annotation "+objannot.Name);
        }

        private void rcmnuAnnotation_Opened(object sender, EventArgs e)
        {
            System.Console.WriteLine("rcmnuAnnotation_Opened");
        }

        private void rcmnuAnnotation_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            System.Console.WriteLine("rcmnuAnnotation_Closed");
        }

        private void uctlImageViewer_VisibleChanged(object sender, EventArgs e)
        {
        }
    }
}
