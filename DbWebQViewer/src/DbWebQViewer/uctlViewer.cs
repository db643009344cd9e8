/*
 * Hosts an embeddable, COM-registered viewer control that either displays one archived document
 * fetched from a web server or exports a selection of documents by printing, faxing or emailing
 * them. The host sets the string properties first: parameter names and values that get spliced
 * into request URLs, the session id, and file names. The load handler then calls LoadEvent, which
 * picks the path from the command value. On the export path, AssembleSelectedDocuments builds
 * m_documents from the tag properties, UnpackDocuments asks the server for each document's BLOB
 * details, and Print, Fax or Email then download every side. m_dbinisettings must be loaded before
 * any server call, because it supplies the charset and export options those calls use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.InteropServices;

using DbWebQCommon;
using V1DocumentList;
using DListBase = V1DocumentList.DListBase;
using Page = V1DocumentList.Page;
using DbArchiveLib;
using System.Net;
using System.Drawing.Drawing2D;
using System.Security.Cryptography.X509Certificates;
using DbPrint;
using System.Net.Security;
using Microsoft.Win32;

namespace DbWebQViewer
{
    [ProgId("DbWebQViewer.uctlViewer")]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("FE53DC5B-1A9F-37BB-9EF1-EB8B49946F6F")]

    public partial class uctlViewer : UserControl
    {
        /// <summary>
        /// Not used by any member shown here.
        /// </summary>
        private const string m_const_asc_name = "ASCII";
        /// <summary>
        /// The host fills the string properties below before the control loads. Properties ending
        /// in Name hold query-string parameter names, and their Value partners hold the values. For
        /// example, SIDName and SIDValue become "name=value" in every request URL.
        /// </summary>
        public string MIME { get { return m_mime; } set { m_mime = value; } }
        public string Extn { get { return m_extn; } set { m_extn = value; } }
        public string ExecProps { get { return m_execprops; } set { m_execprops = value; } }
        public string LinksFileName { get { return m_linksfilename; } set { m_linksfilename = value; } }
        public string ClientConfigURL { get { return m_clientconfigurl; } set { m_clientconfigurl = value; } }
        public string JavaOut { get { return m_javaout; } set { m_javaout = value; } }

        public string DbWebQHostURL { get { return m_dbwebqhosturl; } set { m_dbwebqhosturl = value; } }
        public string DbWebQURL { get { return m_dbwebqurl; } set { m_dbwebqurl = value; } }

        public string DbQCmdName { get { return m_dbqcmdname; } set { m_dbqcmdname = value; } }
        public string DbQCmdViewValue { get { return m_dbqcmdviewvalue; } set { m_dbqcmdviewvalue = value; } }
        public string DbQCmdSearchValue { get { return m_dbqcmdsearchvalue;  } set { m_dbqcmdsearchvalue = value;  } }
        public string DbQCmdValue { get { return m_dbqcmdvalue; } set { m_dbqcmdvalue = value; } }
        public string SIDName { get { return m_sidname; } set { m_sidname = value; } }
        public string SIDValue { get { return m_sidvalue; } set { m_sidvalue = value; } }
        public string DocIdName { get { return m_docidname; } set { m_docidname = value; } }
        public string DocIdValue { get { return m_docidvalue; } set { m_docidvalue = value; } }
        public string BLOBName { get { return m_blobname; } set { m_blobname = value; } }
        public string BLOBValue { get { return m_blobvalue; } set { m_blobvalue = value; } }
        public string BLOBTypeName { get { return m_blobtypename; } set { m_blobtypename = value; } }
        public string BLOBTypeValue { get { return m_blobtypevalue; } set { m_blobtypevalue = value; } }
        public string ViewToPDFName { get { return m_viewtopdfname; } set { m_viewtopdfname = value; } }
        public string ViewToPDFValue { get { return m_viewtopdfvalue; } set { m_viewtopdfvalue = value; } }
        public string PageIdxName { get { return m_pageidxname; } set { m_pageidxname = value; } }
        public string PageIdxValue { get { return m_pageidxvalue; } set { m_pageidxvalue = value; } }

        /// <summary>
        /// Both are kept as raw strings and are not parsed by any code shown here.
        /// </summary>
        public string MaxNumPages { get { return m_maxnumpages; } set { m_maxnumpages = value; } }
        public string MaxNumSides { get { return m_maxnumsides; } set { m_maxnumsides = value; } }

        public string TagsFileName { get { return m_tagsfilename; } set { m_tagsfilename = value; } }

        public string PermsFileName { get { return m_permsfilename; } set { m_permsfilename = value; } }

        /// <summary>
        /// Comma-separated tag names, matched position by position against each semicolon-separated
        /// group in TagValues; see AssembleSelectedDocuments.
        /// </summary>
        public string TagNames { get { return m_tagnames; } set { m_tagnames = value; } }
        public string TagValues { get { return m_tagvalues; } set { m_tagvalues = value; } }

        public string Locale { get { return m_locale; } set { m_locale = value; } }

        /// <summary>
        /// Returns true when this control or any of its ancestors reports design mode. LoadEvent
        /// uses it so that no server traffic happens inside a form designer.
        /// </summary>
        private bool IsInDesignMode(Control control)
        {
            return ResolveDesignMode(control);
        }

        /// <summary>
        /// DesignMode is protected on Control, so it is read through reflection with NonPublic
        /// binding. The method recurses through every Parent up to the top-level control, and the
        /// results are ORed, so one designer-hosted ancestor is enough to return true.
        /// </summary>
        private bool ResolveDesignMode(Control control)
        {
            // get design mode from parent control
            PropertyInfo propertyInfo = control.GetType().GetProperty("DesignMode", BindingFlags.Instance | BindingFlags.NonPublic);
            bool isInDesignMode = (bool)propertyInfo.GetValue(control, null);

            // stop the probe when we are sure that we are is in design mode
            if (control.Parent != null)
            {
                isInDesignMode |= ResolveDesignMode(control.Parent);
            }

            return isInDesignMode;
        }

        private System.Windows.Forms.ToolStripButton tbbtnFax;
        private System.Windows.Forms.ToolStripSplitButton tbbtnFaxSplit;
        private System.Windows.Forms.ToolStripMenuItem tbmnuFaxSelection;
        private System.Windows.Forms.ToolStripMenuItem tbmnuFaxDocument;
        private System.Windows.Forms.ToolStripButton tbbtnMail;
        private System.Windows.Forms.ToolStripSplitButton tbbtnMailSplit;
        private System.Windows.Forms.ToolStripMenuItem tbmnuMailSelection;
        private System.Windows.Forms.ToolStripMenuItem tbmnuMailDocument;
        private System.Windows.Forms.ToolStrip tbDisplay;
        private System.Windows.Forms.ToolStripButton tbbtnZoomIn;
        private System.Windows.Forms.ToolStripButton tbbtnZoomOut;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tbbtnZoom100;
        private System.Windows.Forms.ToolStripButton tbbtnFitWidth;
        private System.Windows.Forms.ToolStripButton tbbtnFitPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tbbtnRotateLeft;
        private System.Windows.Forms.ToolStripButton tbbtnRotateRight;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tbbtnFirst;
        private System.Windows.Forms.ToolStripButton tbbtnPrevious;
        private System.Windows.Forms.ToolStripButton tbbtnNext;
        private System.Windows.Forms.ToolStripButton tbbtnLast;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSplitButton tbbtnPrintSplit;
        private System.Windows.Forms.ToolStripMenuItem tbmnuPrintSelection;
        private System.Windows.Forms.ToolStripMenuItem tbmnuPrintDocument;
        private System.Windows.Forms.ToolStripButton tbbtnPrint;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tbbtnLinkNavigate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripComboBox tbcbLinks;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton tbbtnDisplayAnnotations;
        private System.Windows.Forms.ToolStripButton tbbtnCreateAnnotation;
        private System.Windows.Forms.ToolStripButton tbbtnSelectAnnotation;
        private ToolStripContainer toolStripContainer1;
        private SplitContainer splitContainer1;
        private Splitter splitter1;
        private ListView lvAnnotations;
        private ToolStripButton tbbtnAnnotationTable;
        private ContextMenuStrip mnurcAnnotLv;
        private ToolStripMenuItem mnuitAnnotEdit;
        private ToolStripMenuItem mnuitAnnotDelete;
        private ToolStripMenuItem mnuitAnnotExport;
        private ToolStripButton tbbtnFrontBack;
        private ToolStripButton tbbtnViewDuplex;
        private ImageList imageList1;
        private System.Windows.Forms.Timer timer1;
        private ToolStripButton tbbtnFindText;
        private System.Windows.Forms.Timer timer2;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton tbbtnOptions;

        /// <summary>
        /// Display surfaces created for the kind of document being shown. All start null and are
        /// not created by any code shown here.
        /// </summary>
        private AxAcroPDFLib.AxAcroPDF pdfBlobDisplay = null;
        private DbImageViewer.uctlImageViewer dbBlobDisplay1 = null;
        private DbImageViewer.uctlImageViewer dbBlobDisplay2 = null;

        private WebBrowser wbBlobDisplay1 = null;
        private System.Windows.Forms.RichTextBox rtxtBlobDisplay = null;

        private string m_dbwebqhosturl = null;
        private string m_dbwebqurl = null;
        private string m_dbqcmdname = null;
        private string m_dbqcmdviewvalue = null;
        private string m_dbqcmdsearchvalue = null;
        private string m_dbqcmdvalue = null;

        private string m_sidname = null;
        private string m_sidvalue = null;
        private string m_docidname = null;
        private string m_docidvalue = null;
        private string m_blobname = null;
        private string m_blobvalue = null;
        private string m_blobtypename = null;
        private string m_blobtypevalue = null;
        private string m_viewtopdfname = null;
        private string m_viewtopdfvalue = null;
        private string m_pageidxname = null;
        private string m_pageidxvalue = null;

        private string m_maxnumpages = null;
        private string m_maxnumsides = null;

        private string m_tagsfilename = null;
        private string m_permsfilename = null;
        private string m_clientconfigurl = null;
        private string m_javaout = null;
        private string m_linksfilename = null;

        private string m_mime = null;
        private string m_extn = null;
        private string m_execprops = null;

        private string m_tagnames = null;
        private string m_tagvalues = null;

        private string m_locale;

        /// <summary>
        /// Client settings such as charset, fax/email options and cleanup flags. ExportDocuments
        /// and LoadEvent load them before they are read.
        /// </summary>
        private DbIniSettings m_dbinisettings = new DbIniSettings();

        private Tags m_tags = new Tags();
        private Links m_links = new Links();
        private int m_perms = 0;

        /// <summary>
        /// m_pagepos is the zero-based side currently shown; DisplayGraphicalAnnotations receives
        /// it in LoadEvent. m_numsides is taken from m_pages once the BLOB structure has loaded.
        /// </summary>
        private int m_printpos = 0;
        private DListBase m_pages = new DListBase();
        private Boolean m_multipageimage = false;
        private System.Drawing.Drawing2D.InterpolationMode m_interpolationmode = System.Drawing.Drawing2D.InterpolationMode.High;

        private int m_pagepos = 0;
        private int m_numsides = 0;
        private int m_blobtype = 0;
        private PrintDocument m_printdoc = new PrintDocument();
        private PageSettings m_pagesettings = new PageSettings();
        private PrinterSettings m_printersettings = new PrinterSettings();

        /// <summary>
        /// Static, so every instance in the process shares a single registered callback. The
        /// constructor swaps the old delegate for a new one on each construction.
        /// </summary>
        private static System.Net.Security.RemoteCertificateValidationCallback m_certificatecallback;

        /// <summary>
        /// Not used by the export methods shown here; FaxDocuments and EmailDocuments build their
        /// own local ImageProcessor instances.
        /// </summary>
        ImageProcessor m_emailattachments = new ImageProcessor();
        ImageProcessor m_faxattachments = new ImageProcessor();

        DocumentAnnotations m_annotations = new DocumentAnnotations();
        Boolean m_annotationsdownloaded = false;

        /// <summary>
        /// Set to true only after LoadEvent returns from uctlViewer_Load, including when it
        /// returned early on an error.
        /// </summary>
        Boolean m_bloaded = false;

        /// <summary>
        /// Filled by AssembleSelectedDocuments. UnpackDocuments then completes each entry with BLOB
        /// value, type, side count and extension, and the Print/Fax/Email methods walk the list in
        /// order.
        /// </summary>
        List<Document> m_documents = new List<Document>();

        /// <summary>
        /// Serves as the PrintDialog's document in PrintDocuments and holds the URL references to
        /// print. Its LogFileName is set during load.
        /// </summary>
        DbPrintHandler m_printhandler = new DbPrintHandler();

        int m_findtextindex = 0;
        String m_findtext = null;

        bool m_v1preservezoom = false;
        bool m_v2preservezoom = false;

        bool m_gbPrintAnnotations = false;

        private System.ComponentModel.IContainer components = null;

        public uctlViewer()
        {
            InitializeComponent();

            // The callback accepts a server certificate only when there are no SSL policy errors.
            // It is kept in a static field, and each new control replaces the one added before in
            // the process-wide ServicePointManager list.
            ServicePointManager.ServerCertificateValidationCallback -= m_certificatecallback;
            m_certificatecallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            ServicePointManager.ServerCertificateValidationCallback += m_certificatecallback;
            // The toolbar and the annotation list start hidden, which keeps them off-screen while
            // the control is constructed.
            tbDisplay.Visible = false;
            lvAnnotations.Visible = false;
            // Panel1MinSize stops the first split panel from being dragged narrower than 160
            // pixels.
            this.Disposed += new EventHandler(uctlViewer_Disposed);
            splitContainer1.Panel1MinSize = 160;
        }

        /// <summary>
        /// Saves the splitter position to the current user's registry only while the annotation
        /// list is shown. When the list is hidden, the last saved value stays as it was.
        /// </summary>
        void uctlViewer_Disposed(object sender, EventArgs e)
        {
            if (lvAnnotations.Visible) QuaneRo.RegEdit.SaveSetting("HKEY_CURRENT_USER\\Software\\ElviRa\\DbWebQ\\MainForm", "Splitter1", splitContainer1.SplitterDistance);
        }

        private void OnDispose(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called by regasm during COM registration. The key arrives as a full path beginning with
        /// HKEY_CLASSES_ROOT\, for example HKEY_CLASSES_ROOT\CLSID\{guid}, and is made relative to
        /// Registry.ClassesRoot before it is opened.
        /// </summary>
        [ComRegisterFunction]
        public static void RegisterClass(string key)
        {
            // Strip off HKEY_CLASSES_ROOT\ from the passed key as I don't need it
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");

            // Open the CLSID\{guid} key for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);

            // And create the 'Control' key - this allows it to show up in
            // the ActiveX control container 
            RegistryKey ctrl = k.CreateSubKey("Control");
            ctrl.Close();

            // Next create the CodeBase entry - needed if not string named and GACced.
            RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);
            // CodeBase records the assembly's location so that COM can load it from there.
            inprocServer32.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
            inprocServer32.Close();

            // Finally close the main key
            k.Close();
        }

        /// <summary>
        /// Mirrors RegisterClass. It removes the Control subkey and the CodeBase value, and a
        /// missing CLSID key is simply ignored.
        /// </summary>
        [ComUnregisterFunction]
        public static void UnregisterClass(string key)
        {
            StringBuilder sb = new StringBuilder(key);
            sb.Replace(@"HKEY_CLASSES_ROOT\", "");
            
            // Open HKCR\CLSID\{guid} for write access
            RegistryKey k = Registry.ClassesRoot.OpenSubKey(sb.ToString(), true);
            if (k == null)
            {
                // Intentionally blank - key does not exist
            }
            else
            {
                // Delete the 'Control' key, but don't throw an exception if it does not exist
                k.DeleteSubKey("Control", false);

                // Next open up InprocServer32
                RegistryKey inprocServer32 = k.OpenSubKey("InprocServer32", true);

                // And delete the CodeBase value, again not throwing if missing
                inprocServer32.DeleteValue("CodeBase", false);

                // Close the InprocServer32 key and the CLSID key
                inprocServer32.Close();
                k.Close();
            }
        }

        /// <summary>
        /// Logs the assembly version, then decides whether the print handler writes a debug log. A
        /// temp log path is kept only when the per-user "debug" registry value is non-zero;
        /// otherwise the path is null.
        /// </summary>
        private void uctlViewer_Load(object sender, EventArgs e)
        {
            Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            string version = thisExe.GetName().Version.ToString();
            
            LogMessage(string.Format("############# DbWebQ Viewer Activated {0} ############", version ));

            string s = FileHandler.GetTempFileName(@"DbWebQ",".log", "DbWebQ");
            if ( s != null)
            {
                int debuglogging = QuaneRo.RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\ElviRa\\DbWebQ\\Settings", "debug", 0);
                if (debuglogging == 0) s = null;
            }

            m_printhandler.LogFileName = s;

            // The view-or-export decision and all server calls happen inside LoadEvent. m_bloaded
            // is set only afterwards.
            LoadEvent(sender, e);
            
            m_bloaded = true;
        }

        /// <summary>
        /// What the page asked for: a command value other than the view value exports the selected
        /// documents; otherwise the document is viewed from side 1.
        /// </summary>
        private void LoadEvent(object sender, EventArgs e)
        {
            string strerrmsg = "";

            if (IsInDesignMode(this)) return;

            // The comparison ignores case, and an empty view value defaults to "VIEW". Example:
            // DbQCmdValue "multiprint" against the default "VIEW" goes to export, and because it
            // is neither MULTIEMAIL nor MULTIFAX it ends in PrintDocuments. An empty DbQCmdValue
            // always views.
            string viewvalue = String.IsNullOrEmpty(m_dbqcmdviewvalue) ? "VIEW" : m_dbqcmdviewvalue;
            if (!String.IsNullOrEmpty(m_dbqcmdvalue) && m_dbqcmdvalue.ToUpper() != viewvalue.ToUpper())
            {
                ExportDocuments();
                return;
            }

            if (!GetViewingParameters(ref strerrmsg))
            {
                MessageBox.Show(strerrmsg, "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The BLOB type must be an integer string. A non-numeric value stops loading before
            // any settings or server data are fetched.
            if (!Int32.TryParse(m_blobtypevalue, out m_blobtype))
            {
                MessageBox.Show("Illegal value for BLOB type", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Settings, permissions, tags and links are loaded before the toolbar and annotation
            // controls are configured, and those settings are read while configuring them.
            LoadDbIniSettings();
            LogDbIniSettings();
            ReadAnnotationsPrint();
            LoadPermissions();
            LoadTags();
            LoadLinks();

            BuildAnnotListColumns();
            LinkControlsConfigure();
            SetEmailToolbarButton();
            SetFaxToolbarButton();
            SetPrintToolbarButton();
            OnLoadDisplayAnnotations();

            // If the BLOB structure cannot be loaded, the control stays with only the configured
            // toolbars and nothing is displayed.
            if (!LoadBLOBStructure()) return;
            m_numsides = m_pages.GetSidesCount();

            ViewBlobDocument();
            SetToolbarStatus();
            SetFrontBackImage();
            SetAnnotationHeader();
            SetAnnotationToolbarButtons();
            SetAnnotationMode();
            FixSizeDbViewer1();
            FixSizeDbViewer2();
            // Annotations are downloaded and drawn for the current side only when the
            // display-annotations button is already checked after configuration.
            if (tbbtnDisplayAnnotations.Checked)
            {
                DownloadAnnotations();
                CorrectionIllegal();
                DisplayGraphicalAnnotations(m_pagepos);
            }
            SetAnnotationTextListControls(true);
            RefreshVisibleAnnotListView();
            // The first side is fitted again once the host has finished laying out the control.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Export path. It validates the parameters, builds the selection, loads settings, unpacks
        /// each document on the server, and then dispatches by command value. LoadDbIniSettings has
        /// to run before UnpackDocuments, which reads the HTML charset from the settings.
        /// </summary>
        private void ExportDocuments()
        {
            String e = "";
            Boolean r = false;

            r = GetMultiExportingParameters(ref e);

            if (r == false)
            {
                MessageBox.Show(e, "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (AssembleSelectedDocuments() == false)
            {
                MessageBox.Show("Failed to parse document selection list from HTML, check logs.", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            LoadDbIniSettings();

            ReadAnnotationsPrint();

            if (UnpackDocuments() == false)
                return;

            LogDbIniSettings();

            // Any command value other than MULTIEMAIL or MULTIFAX, compared without case, falls
            // through to printing.
            if (m_dbqcmdvalue.ToUpper() == "MULTIEMAIL")
                EmailDocuments();
            else if (m_dbqcmdvalue.ToUpper() == "MULTIFAX")
                FaxDocuments();
            else
                PrintDocuments();
        }

        /// <summary>
        /// The page gives the selected documents of one document type: TagNames holds the tag names
        /// separated by commas, TagValues one group of values per document, groups separated by
        /// semicolons and values by commas, in the order of the names.
        /// </summary>
        private Boolean AssembleSelectedDocuments()
        {
            // Example: TagNames "A,B" and TagValues "1,2;3,4;" produce two documents with tags
            // A=1,B=2 and A=3,B=4. The trailing empty group is skipped. Names and values are
            // trimmed before use.
            string[] names = m_tagnames.Split(',');
            m_documents.Clear();
            foreach (string group in m_tagvalues.Split(';'))
            {
                if (String.IsNullOrEmpty(group.Trim())) continue;
                string[] values = group.Split(',');
                // A group whose value count differs from the name count stops parsing. Documents
                // added before it stay in m_documents, but the method returns false.
                if (values.Length != names.Length)
                {
                    LogMessage("Selection " + group + " does not match tag names " + m_tagnames);
                    return false;
                }
                Document doc = new Document();
                // Every document gets the same DocIdValue as its name. The individual documents
                // differ only by their tags.
                doc.Name = m_docidvalue;
                for (int i = 0; i < names.Length; i++)
                    doc.Tags.AddTagData(names[i].Trim(), values[i].Trim());
                m_documents.Add(doc);
            }
            // An empty or all-blank TagValues gives zero documents and counts as failure.
            return m_documents.Count > 0;
        }

        /// <summary>
        /// Asks the server (UNPACK) for each selected document's BLOB, BLOB type, side count and
        /// extension; the reply is the OBJECT/PARAM XML that a view page hosts the control with.
        /// </summary>
        private Boolean UnpackDocuments()
        {
            string error = "";
            foreach (Document currentDoc in m_documents)
            {
                // The document is identified only by its tags, turned into query parameters. The
                // session parameter is added so that the server accepts the request.
                string url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=UNPACK&"
                    + m_sidname + "=" + m_sidvalue + "&" + currentDoc.Tags.TagsToURLPart();
                // The URL is logged through MaskSessionId rather than as built.
                LogMessage(MaskSessionId(url));
                string data = DataTransport.ReadURLData(url, "Unpack", m_dbinisettings.HTMLCharSet, ref error);
                if (data == null)
                {
                    MessageBox.Show(error, "Unpack", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // A reply that the server marks as a processing error ends the whole unpack.
                // Documents earlier in the list keep the values already set on them.
                if (IsServerProcessError(data, "Unpack")) return false;

                int blobvalue = 0, blobtype = 0, numsides = 0;
                string extension = "";
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                try
                {
                    xmlDoc.LoadXml(data);
                }
                catch (Exception ex)
                {
                    // A parse failure is stored in error, which the combined check below then
                    // reports. Because of short-circuiting, the XML helpers run only when error is
                    // still empty.
                    error = ex.Message;
                }
                if (error != "" || !XMLIsDocumentUnpackingSuccessful(xmlDoc, ref error)
                    || !XMLGetDocumentData(xmlDoc, ref blobvalue, ref blobtype, ref numsides, ref extension, ref error))
                {
                    MessageBox.Show(error, "Unpack", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                // These four fields drive every later download: BlobValue and BlobType go into the
                // URLs, TotalSides sets how many PAGEIDX requests are made, and Extension is used
                // by email.
                currentDoc.BlobValue = blobvalue;
                currentDoc.BlobType = blobtype;
                currentDoc.TotalSides = numsides;
                currentDoc.Extension = extension;
            }
            return true;
        }

        /// <summary>
        /// Prints every side of every selected document in one job; text documents print as text.
        /// </summary>
        private Boolean PrintDocuments()
        {
            // The dialog edits the print handler's own settings, so the chosen printer applies to
            // the job built below. On cancel, nothing is queued and the earlier PrintRefs remain.
            PrintDialog dialog = new PrintDialog();
            dialog.Document = m_printhandler;
            if (dialog.ShowDialog() != DialogResult.OK) return false;

            m_printhandler.PrintRefs.Clear();
            foreach (Document currentDoc in m_documents)
            {
                // A text BLOB is fetched as one reference. Other types get one reference per side
                // with a 1-based PAGEIDX, so a document with 3 sides adds PAGEIDX=1, 2 and 3, each
                // printed as a TIFF page.
                int sides = (currentDoc.BlobType == DbArchiveIF.TEXT) ? 1 : currentDoc.TotalSides;
                for (int j = 0; j < sides; j++)
                {
                    string printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE&"
                        + m_sidname + "=" + m_sidvalue + "&"
                        + m_blobname + "=" + currentDoc.BlobValue + "&"
                        + m_blobtypename + "=" + currentDoc.BlobType + "&"
                        + "PAGEIDX=" + (j + 1).ToString();
                    m_printhandler.AddURLRef(printref, (int)((currentDoc.BlobType == DbArchiveIF.TEXT) ? DbPrintType.TEXT : DbPrintType.MULTIPAGETIFF));
                }
            }
            // All documents are queued first, so a single Print call sends them as one job.
            m_printhandler.Print();
            return true;
        }

        private bool FaxDocuments()
        {
            System.Net.HttpWebResponse webresponse = null;
            System.IO.Stream responsestream = null;
            System.IO.StreamReader responsereader = null;

            // imgpdf collects the image sides that are later joined into one fax file. imgraw
            // collects text files, which are sent as they are.
            ImageProcessor imgpdf = new ImageProcessor();
            ImageProcessor imgraw = new ImageProcessor();
            int j;
            string faxUsage = "";
            string download_url;
            string ext = ".tif";
            string error = "";

            foreach (Document currentDoc in m_documents)
            {
                // A text document is downloaded once, from side 1, as a .txt file into the shared
                // DbWebQ\FaxOut temp folder.
                if (currentDoc.BlobType == DbArchiveIF.TEXT)
                {
                    j = 0; ext = ".txt"; faxUsage = "GETBLOBCACHE";
                    download_url = m_dbwebqhosturl + m_dbwebqurl + "?"
                    + m_dbqcmdname + "=" + faxUsage + "&" 
                    + m_sidname + "=" + m_sidvalue + "&"
                    + m_blobname + "=" + currentDoc.BlobValue + "&"
                    + m_blobtypename + "=" + currentDoc.BlobType + "&"
                    + "PAGEIDX=" + (j + 1).ToString();

                    LogMessage("Fax to: " + download_url);

                    webresponse = null;
                    responsestream = null;
                    responsereader = null;
                    string download_path = FileHandler.GetTempFileName(currentDoc.BlobValue  + "_" + (j + 1).ToString(), ext, @"DbWebQ\FaxOut");

                    // On a failed open, the method returns at once. Files already downloaded for
                    // earlier documents stay in their temp folders, and no fax is sent.
                    if (DataTransport.DbHTTPOpenHttpRequest(download_url, ref webresponse, ref responsestream, ref responsereader, ref error) == false)
                    {
                        LogMessage(error);
                        MessageBox.Show(error, "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    try
                    {
                        imgraw.SaveRawFile(responsestream, download_path);
                    }
                    catch (Exception ex)
                    {
                        LogMessage(ex.ToString());
                        MessageBox.Show(ex.ToString(), "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // The request is closed before returning, so the response stream is
                        // released even when saving fails.
                        DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                        return false;
                    }

                    DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                }
                else
                {
                    for (j = 0; j < currentDoc.TotalSides; j++)
                    {

                        ext = ".tif";

                        // Only the first side asks the server to convert (GETBLOBCONVERT). The
                        // following sides are read from the server cache, which assumes the
                        // conversion of side 1 has filled it. Every request carries USAGE=FAX.
                        if (j == 0)
                            faxUsage = "GETBLOBCONVERT";
                        else
                            faxUsage = "GETBLOBCACHE";

                        download_url = m_dbwebqhosturl + m_dbwebqurl + "?"
                        + m_dbqcmdname + "=" + faxUsage + "&" 
                        + m_sidname + "=" + m_sidvalue + "&"
                        + m_blobname + "=" + currentDoc.BlobValue + "&"
                        + m_blobtypename + "=" + currentDoc.BlobType + "&"
                        + "PAGEIDX=" + (j + 1).ToString() + "&"
                        + "USAGE=FAX";

                        LogMessage("Fax to: " + download_url);

                        // Image sides go into a folder named after the BLOB value, with file names
                        // such as "1234_2.tif" for side 2. The DeletePostFax cleanup purges
                        // exactly this folder.
                        string download_path = FileHandler.GetTempFileName(currentDoc.BlobValue + "_" + (j + 1).ToString(), ext, @"DbWebQ\" + currentDoc.BlobValue);

                        webresponse = null;
                        responsestream = null;
                        responsereader = null;

                        if (DataTransport.DbHTTPOpenHttpRequest(download_url, ref webresponse, ref responsestream, ref responsereader, ref error) == false)
                        {
                            LogMessage(error);
                            MessageBox.Show(error, "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }

                        try
                        {
                            imgpdf.SaveRawFile(responsestream, download_path);
                        }
                        catch (Exception ex)
                        {
                            LogMessage(ex.ToString());
                            MessageBox.Show(ex.ToString(), "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                            return false;
                        }

                        DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                    } // next page
                }
            }

            if (imgpdf.FileNames.Count > 0)
            {
                // All image sides of all documents are joined into one output under the FaxOut
                // name, with the flag passed as true. Text files are not part of the join.
                if (JoinAttachments("FaxOut", imgpdf, true, ref error) == false)
                {
                    MessageBox.Show(error, "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            ImageProcessor imgfaxproc = new ImageProcessor();
            // The fax file list puts the joined image output first and the text files after it.
            imgfaxproc.FileNames.AddRange(imgpdf.FileNames);
            imgfaxproc.FileNames.AddRange(imgraw.FileNames);

            if (imgfaxproc.FileNames.Count == 0)
            {
                MessageBox.Show("None of the attachments were successfully processed", "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The fax program path comes from the current user's registry. Without it, the request
            // file is never written.
            var faxexe_path = QuaneRo.RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\VB and VBA Program Settings\\dbclient\\general", "fax_executable_path", "");

            if (string.IsNullOrEmpty(faxexe_path))
            {
                MessageBox.Show("Cannot find faxing application. Unable to send fax.", "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string faxreqtempdir = System.IO.Path.GetTempPath() + "DbWebQ\\FaxOut\\";
            string faxreqtempfilename = faxreqtempdir + "req.tmp";

            // The request file lists the attachments and is always written to req.tmp in the temp
            // DbWebQ\FaxOut folder, so each fax run overwrites the previous request.
            if (GenerateRequestFile(faxreqtempfilename, imgfaxproc.FileNames, "", "", "", "") == false) return false;

            // Send fax request file to the faxing application
            if (m_dbinisettings.OldFaxClient)
            {
                // The two branches differ only in quoting. The newer client gets the whole
                // "RQ:path" quoted, so a temp path with spaces reaches it as one argument.
                TryShellFaxProcess("Fax Document", faxexe_path, "RQ:" + faxreqtempfilename, faxreqtempdir);
            }
            else
            {
                TryShellFaxProcess("Fax Document", faxexe_path, "\"RQ:" + faxreqtempfilename + "\"", faxreqtempdir);
            }

            // CLEANUP
            // remove the files generated in the temp folders
            foreach (Document currentDoc in m_documents)
            {
                // Only the per-document image folders are purged. The text files and req.tmp in
                // FaxOut are left where they are.
                if (m_dbinisettings.DeletePostFax)
                {
                    FileHandler.PurgeFolder(System.IO.Path.GetTempPath() + "DbWebQ\\" + currentDoc.BlobValue);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for the BLOB types the server may convert to a single PDF, and only while
        /// the EmailToPDF setting is on. Every other type is emailed side by side.
        /// </summary>
        private Boolean emailtopdfenabled(int blobtype)
        {
            if (m_dbinisettings.EmailToPDF == true)
            {
                if (blobtype == 1
                    || blobtype == DbArchiveIF.TIFF
                    || blobtype == DbArchiveIF.CTIFF
                    || blobtype == 2
                    || blobtype == DbArchiveIF.JPEG
                    || blobtype == 4
                    || blobtype == DbArchiveIF.TJPEG
                    || blobtype == (int)(257u | DbArchiveIF.BT_CONTAINER)
                    || blobtype == DbArchiveIF.TTIFF
                    || blobtype == (int)(256u | DbArchiveIF.BT_CONTAINER))
                {
                    return true;
                }
            }

            return false;
        }

        private Boolean EmailDocuments()
        {
            System.Net.HttpWebResponse webresponse = null;
            System.IO.Stream responsestream = null;
            System.IO.StreamReader responsereader = null;
            string download_url;
            string ext = "";
            string error = "";

            // imgfinals holds one ImageProcessor per document, in the same order as m_documents.
            // The attachment loop below relies on that order to pair them by index.
            List<ImageProcessor> imgfinals = new List<ImageProcessor>();
            
            foreach (Document currentDoc in m_documents)
            {
                ImageProcessor imgfinal = new ImageProcessor();
                
                imgfinals.Add(imgfinal);
                
                // Convertible types are downloaded once, as a single PDF produced by
                // GETBLOBCONVERT with USAGE=PDF, and saved as "<blob>_1.pdf".
                if (emailtopdfenabled(currentDoc.BlobType))
                {
                    ext = ".pdf";

                    download_url = m_dbwebqhosturl + m_dbwebqurl + "?"
                    + m_dbqcmdname + "=GETBLOBCONVERT&"
                    + m_sidname + "=" + m_sidvalue + "&"
                    + m_blobname + "=" + currentDoc.BlobValue + "&"
                    + m_blobtypename + "=" + currentDoc.BlobType + "&"
                    + "PAGEIDX=1&"
                    + "USAGE=PDF";

                    LogMessage("Email to: " + download_url);

                    string download_path = FileHandler.GetTempFileName(currentDoc.BlobValue + "_1", ext, @"DbWebQ\" + currentDoc.BlobValue);
                    webresponse = null;
                    responsestream = null;
                    responsereader = null;

                    if (DataTransport.DbHTTPOpenHttpRequest(download_url, ref webresponse, ref responsestream, ref responsereader, ref error) == false)
                    {
                        LogMessage(error);
                        MessageBox.Show(error, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }

                    try
                    {
                        imgfinal.SaveRawFile(responsestream, download_path);
                    }
                    catch (System.Exception ex)
                    {
                        LogMessage(ex.ToString());
                        MessageBox.Show(ex.ToString(), "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                        return false;
                    }

                    DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);

                }
                else
                {
                    // The server-reported extension wins. Without one, the three JPEG-like types
                    // get .jpg and every other type gets .tif.
                    ext = "";
                    if (string.IsNullOrEmpty(currentDoc.Extension) == false)
                        ext = currentDoc.Extension;
                    else
                    {
                        if (currentDoc.BlobType == DbArchiveIF.TJPEG || currentDoc.BlobType == DbArchiveIF.JPEG || currentDoc.BlobType == (int)(257u | DbArchiveIF.BT_CONTAINER))
                            ext = ".jpg";
                        else
                            ext = ".tif";
                    }

                    // Every side is fetched from the cache with a 1-based PAGEIDX and saved in the
                    // document's own temp folder.
                    for (int i = 0; i < currentDoc.TotalSides; i++)
                    {

                        download_url = m_dbwebqhosturl + m_dbwebqurl + "?"
                        + m_dbqcmdname + "=GETBLOBCACHE&"
                        + m_sidname + "=" + m_sidvalue + "&"
                        + m_blobname + "=" + currentDoc.BlobValue + "&"
                        + m_blobtypename + "=" + currentDoc.BlobType + "&"
                        + "PAGEIDX=" + (i + 1).ToString();

                        LogMessage("Email to: " + download_url);

                        string download_path = FileHandler.GetTempFileName(currentDoc.BlobValue + "_" + (i + 1).ToString(), ext, @"DbWebQ\" + currentDoc.BlobValue);

                        webresponse = null;
                        responsestream = null;
                        responsereader = null;
                        if (DataTransport.DbHTTPOpenHttpRequest(download_url, ref webresponse, ref responsestream, ref responsereader, ref error) == false)
                        {
                            LogMessage(error);
                            MessageBox.Show(error, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }

                        try
                        {
                            imgfinal.SaveRawFile(responsestream, download_path);
                        }
                        catch (System.Exception ex)
                        {
                            LogMessage(ex.ToString());
                            MessageBox.Show(ex.ToString(), "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);
                            return false;
                        }

                        DataTransport.DbHTTPCloseHttpRequest(ref webresponse, ref responsestream, ref responsereader, ref error);

                    } // next page
                }

                // With EmailToPDF off, the listed TIFF-like types have their side files joined,
                // multipage or not depending on UseTifMulti. JPEG types are not in this list, so
                // they stay attached as one file per side.
                if (m_dbinisettings.EmailToPDF == false)
                {
                    if (currentDoc.BlobType == 1
                        || currentDoc.BlobType == DbArchiveIF.TIFF
                        || currentDoc.BlobType == DbArchiveIF.CTIFF
                        || currentDoc.BlobType == 2
                        || currentDoc.BlobType == 4
                        || currentDoc.BlobType == DbArchiveIF.TTIFF
                        || currentDoc.BlobType == (int)(256u | DbArchiveIF.BT_CONTAINER))
                    {
                        // The document's BLOB value becomes the join name, which keeps each
                        // document's joined output apart from the others.
                        if (JoinAttachments("" + currentDoc.BlobValue, imgfinal, m_dbinisettings.UseTifMulti, ref error) == false)
                        {
                            LogMessage("Joining failed: " + error);
                            MessageBox.Show(error, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                    }
                }
            }

            int fileCount = 0, j = 0;
            string attString = "";
            foreach (Document currentDoc in m_documents)
            {
                // j walks imgfinals alongside m_documents, so document number j uses processor
                // number j.
                ImageProcessor img = imgfinals[j];
                foreach (string sAtt in img.FileNames)
                {
                    // Attachment paths are joined with CRLF separators and counted. MailSend
                    // receives both the joined string and the count.
                    attString = attString + sAtt + "\r\n"; fileCount++;
                }
                j++;
            } // next
            
            if (fileCount == 0)
            {
                MessageBox.Show("None of the attachments were successfully processed", "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            int iMapiRet;
            // Recipient and subject are left empty, so the mail program opens with only the
            // attachments and the fixed message text filled in.
            const string emailToAddress = "", emailCcAddress = "", emailSubject = "";
            const string emailMessage = "Attached are the documents that have been retrieved from the DbArchive system.";            
            iMapiRet = MapiIf.MailSend(emailToAddress, emailCcAddress, emailSubject, emailMessage, attString, fileCount);
            
            // Return codes 0 and 1 are both accepted. Any other code is shown to the user, and the
            // temp files are kept.
            if ((iMapiRet != 0) && (iMapiRet != 1))
            {
                MessageBox.Show("Mapi error with code " + iMapiRet, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            
            /* CLEANUP
             * Remove the files generated in the email temp folders, one per document.
             */
            foreach (Document currentDoc in m_documents)
            {
                // Each document's temp folder is purged only when DeletePostEmail is set, and only
                // after the mail call has been accepted.
                string path = System.IO.Path.GetTempPath() + "DbWebQ\\" + currentDoc.BlobValue;
                {
                    if (m_dbinisettings.DeletePostEmail)
                        FileHandler.PurgeFolder(path);
                }
            }
            return true;
        }
    }
}
