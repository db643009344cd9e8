/*
 * Builds and refreshes the parts of the viewer control that show a document. These are the
 * annotation list and its columns, the mail, fax and print toolbar buttons, the link combo box,
 * and the display controls: front and back image viewers, web browser, PDF control and rich text
 * box. Each display control is created on first use and placed in splitContainer1.Panel1. LoadPage
 * builds a GETBLOBCACHE request URL for one page and hands it to the PDF, web or text loader, or
 * sends it down the image path. Every HTTP loader opens the request, loads the stream into its
 * control and closes the request again. Graphical annotations in the shared m_annotations list are
 * clamped to the image size and filtered per page side into the image viewers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace DbWebQViewer
{
    public partial class uctlViewer : UserControl
    {
        /// <summary>
        /// Rebuilds the annotation rows from m_annotations. Deleted entries are skipped but still
        /// counted in ndocannotidx, so a row's Tag is the annotation's position in the full list
        /// while its visible number counts only shown rows. Example: annotations A, B (deleted), C
        /// give row "1" with Tag "0" and row "2" with Tag "2".
        /// </summary>
        private void UpdateAnnotListView()
        {
            int ndocannotidx = 0;
            int nannotnumbercounter = 1;
            // Redraw is suspended while rows are added and resumes at EndUpdate below.
            lvAnnotations.BeginUpdate();
            lvAnnotations.Items.Clear();
            List<ListViewItem> lvitems = new List<ListViewItem>();
            lvitems.Clear();
            ListViewItem lvitem;
            float fFontsize;
            // Every GraphicalData must be a DbImageViewer.Annotation, or the casts below throw.
            foreach (DbWebQCommon.DocumentAnnotation docannotation in m_annotations.Annotations)
            {
                if (docannotation.IsDeleted == false)
                {
                    lvitem = lvAnnotations.Items.Add(nannotnumbercounter.ToString());
                    lvitem.Tag = ndocannotidx.ToString();
                    // The subitems follow the column order built by BuildAnnotListColumns: date,
                    // time, user, description.
                    lvitem.SubItems.Add(((DbImageViewer.Annotation)docannotation.GraphicalData).Date);
                    lvitem.SubItems.Add(((DbImageViewer.Annotation)docannotation.GraphicalData).Time);
                    lvitem.SubItems.Add(((DbImageViewer.Annotation)docannotation.GraphicalData).UserData);
                    lvitem.SubItems.Add(((DbImageViewer.Annotation)docannotation.GraphicalData).Text);
                    fFontsize = 8.25f;
                    // Each row gets its own Arial 8.25 regular font object.
                    lvitem.Font = new Font("Arial", fFontsize, FontStyle.Regular);
                    nannotnumbercounter++;
                }
                ndocannotidx++;
            }
            lvAnnotations.EndUpdate();
        }
        /// <summary>
        /// Builds the five annotation columns when annotations are enabled; otherwise the existing
        /// columns stay untouched. Each width comes from the registry key "&lt;tag&gt;_Width" under
        /// sectionname, with 120 when it is absent. Example: the Date column reads Date_Width. The
        /// column order must match the subitem order in UpdateAnnotListView.
        /// </summary>
        private void BuildAnnotListColumns()
        {
            if (AnnotationsEnabled() == false) return;

            lvAnnotations.Columns.Clear();
            ColumnHeader lvheader;
            int i = 0;
            //* read in annotationlistview column widths
            string cname = "";
            string ctag = "";
            string inikey;
            string sectionname = "HKEY_CURRENT_USER\\Software\\ElviRa\\DbWebQ\\MainForm\\AnnotationListColumns\\";

            cname = "Number"; //ctag is alias for 'columnname' in case column 'displayname' must change in future
            ctag = "AnnotIndex";
            inikey = ctag + "_Width";
            i = QuaneRo.RegEdit.GetSetting(sectionname, inikey, 120);
            lvheader = lvAnnotations.Columns.Add(cname, i, HorizontalAlignment.Left);
            // The header Tag carries the key name so code that works with the columns can find the
            // setting without relying on the display text.
            lvheader.Tag = ctag;

            cname = "Create Date";
            ctag = "Date";
            inikey = ctag + "_Width";
            i = QuaneRo.RegEdit.GetSetting(sectionname, inikey, 120);
            lvheader = lvAnnotations.Columns.Add(cname, i, HorizontalAlignment.Left);
            lvheader.Tag = ctag;

            cname = "Create Time";
            ctag = "Time";
            inikey = ctag + "_Width";
            i = QuaneRo.RegEdit.GetSetting(sectionname, inikey, 120);
            lvheader = lvAnnotations.Columns.Add(cname, i, HorizontalAlignment.Left);
            lvheader.Tag = ctag;

            cname = "User Name";
            ctag = "UserName";
            inikey = ctag + "_Width";
            i = QuaneRo.RegEdit.GetSetting(sectionname, inikey, 120);
            lvheader = lvAnnotations.Columns.Add(cname, i, HorizontalAlignment.Left);
            lvheader.Tag = ctag;

            cname = "Description";
            ctag = "Description";
            inikey = ctag + "_Width";
            i = QuaneRo.RegEdit.GetSetting(sectionname, inikey, 120);
            lvheader = lvAnnotations.Columns.Add(cname, i, HorizontalAlignment.Left);
            lvheader.Tag = ctag;
            
        }
        /// <summary>
        /// Copies the ini annotation header to whichever image viewers exist now. A viewer created
        /// later by LoadDbViewer1 or LoadDbViewer2 does not get the header unless this runs again.
        /// </summary>
        private void SetAnnotationHeader()
        {
            if (dbBlobDisplay1 != null)
             dbBlobDisplay1.DisplayHeader =  m_dbinisettings.AnnotationHeader;
            if (dbBlobDisplay2 != null)
             dbBlobDisplay2.DisplayHeader = m_dbinisettings.AnnotationHeader;
        }
        /// <summary>
        /// Creates the mail button on first call, then enables whichever kind exists. It is enabled
        /// only when email is enabled in the ini and bit 4096 of m_perms is set. Example: m_perms
        /// 4097 enables it; 4095 does not.
        /// </summary>
        private void SetEmailToolbarButton()
        {
            LoadMailButton();
            if (tbbtnMail != null)
                tbbtnMail.Enabled = ((m_dbinisettings.EmailEnabled == true) && ((m_perms & 4096) > 0));
            if (tbbtnMailSplit != null)
                tbbtnMailSplit.Enabled = ((m_dbinisettings.EmailEnabled == true) && ((m_perms & 4096) > 0));
        }
        /// <summary>
        /// Same rule as mail: the ini fax flag and bit 4096 of m_perms must both hold.
        /// </summary>
        private void SetFaxToolbarButton()
        {
            LoadFaxButton();
            if (tbbtnFax != null)
                tbbtnFax.Enabled = ((m_dbinisettings.FaxEnabled == true) && ((m_perms & 4096) > 0));
            if (tbbtnFaxSplit != null)
                tbbtnFaxSplit.Enabled = ((m_dbinisettings.FaxEnabled == true) && ((m_perms & 4096) > 0));
        }
        /// <summary>
        /// Print has no m_perms check; only the ini PrintEnabled flag decides.
        /// </summary>
        private void SetPrintToolbarButton()
        {
            LoadPrintButton();
            if (tbbtnPrint != null)
                tbbtnPrint.Enabled = (m_dbinisettings.PrintEnabled == true);
            if (tbbtnPrintSplit != null)
                tbbtnPrintSplit.Enabled = (m_dbinisettings.PrintEnabled == true);
            
        }
        /// <summary>
        /// Client sending gets a split button whose Selection item sends the current side and
        /// whose Document item (or the button itself) sends every side; server sending gets a
        /// plain button. Images 2 to 4 of imageList1 are the mail, fax and printer icons. The
        /// buttons go before the Options separator, once.
        /// </summary>
        private void LoadMailButton()
        {
            // The guard makes repeat calls do nothing. The kind of button chosen first stays even
            // if EmailType changes later.
            if (tbbtnMail != null || tbbtnMailSplit != null) return;
            // The comparison ignores case, so "server" or "Server" also select the plain button.
            // EmailType must not be null.
            if (m_dbinisettings.EmailType.ToUpper() == "SERVER")
                tbbtnMail = (ToolStripButton)AddToolbarButton(new ToolStripButton(), "Email", 2, delegate { EMailDocument(); });
            else
            {
                // Clicking the main part of the split button runs EMailDocument, as the plain
                // button does.
                tbbtnMailSplit = (ToolStripSplitButton)AddToolbarButton(new ToolStripSplitButton(), "Email", 2, delegate { EMailDocument(); });
                // Selection passes true to EmailClient and Document passes false.
                tbmnuMailSelection = (ToolStripMenuItem)tbbtnMailSplit.DropDownItems.Add("Selection", null, delegate { EmailClient(true); });
                tbmnuMailDocument = (ToolStripMenuItem)tbbtnMailSplit.DropDownItems.Add("Document", null, delegate { EmailClient(false); });
            }
        }
        /// <summary>
        /// Follows the same pattern as LoadMailButton with image 3. The main part runs FaxDocument,
        /// which for a non-server FaxType ends in FaxClient(false), the same call as the Document
        /// item.
        /// </summary>
        private void LoadFaxButton()
        {
            if (tbbtnFax != null || tbbtnFaxSplit != null) return;
            if (m_dbinisettings.FaxType.ToUpper() == "SERVER")
                tbbtnFax = (ToolStripButton)AddToolbarButton(new ToolStripButton(), "Fax", 3, delegate { FaxDocument(); });
            else
            {
                tbbtnFaxSplit = (ToolStripSplitButton)AddToolbarButton(new ToolStripSplitButton(), "Fax", 3, delegate { FaxDocument(); });
                tbmnuFaxSelection = (ToolStripMenuItem)tbbtnFaxSplit.DropDownItems.Add("Selection", null, delegate { FaxClient(true); });
                tbmnuFaxDocument = (ToolStripMenuItem)tbbtnFaxSplit.DropDownItems.Add("Document", null, delegate { FaxClient(false); });
            }
        }
        /// <summary>
        /// A text document prints whole, so it gets the plain button as server printing does.
        /// </summary>
        private void LoadPrintButton()
        {
            // Only one print button is ever created, on the first call.
            if (tbbtnPrint != null || tbbtnPrintSplit != null) return;
            // Server printing or a TEXT blob gives the plain button, which runs PrintDocument.
            if (m_dbinisettings.PrintImageType.ToUpper() == "SERVER" || m_blobtype == DbArchiveLib.DbArchiveIF.TEXT)
                tbbtnPrint = (ToolStripButton)AddToolbarButton(new ToolStripButton(), "Print", 4, delegate { PrintDocument(); });
            else
            {
                // The main part of the split button and the Document item both run
                // PrintClientImage(false).
                tbbtnPrintSplit = (ToolStripSplitButton)AddToolbarButton(new ToolStripSplitButton(), "Print", 4, delegate { PrintClientImage(false); });
                // The Selection item runs PrintDocument, not a client image print.
                tbmnuPrintSelection = (ToolStripMenuItem)tbbtnPrintSplit.DropDownItems.Add("Selection", null, delegate { PrintDocument(); });
                tbmnuPrintDocument = (ToolStripMenuItem)tbbtnPrintSplit.DropDownItems.Add("Document", null, delegate { PrintClientImage(false); });
            }
        }
        /// <summary>
        /// Sets up an image-only toolbar item from imageList1, wires its click handler and inserts
        /// it into tbDisplay. The image is shown unscaled.
        /// </summary>
        private ToolStripItem AddToolbarButton(ToolStripItem item, string text, int image, EventHandler click)
        {
            item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            item.Image = imageList1.Images[image];
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.Text = text;
            // A split button gets its handler on ButtonClick, so clicking the drop-down arrow
            // opens the menu without running the handler.
            if (item is ToolStripSplitButton)
                ((ToolStripSplitButton)item).ButtonClick += click;
            else
                item.Click += click;
            // Each new item goes just before toolStripSeparator8. Later items therefore sit right
            // of earlier ones: mail, fax, print, separator. If the separator were not in
            // tbDisplay, IndexOf would return -1 and Insert would throw.
            tbDisplay.Items.Insert(tbDisplay.Items.IndexOf(toolStripSeparator8), item);
            return item;
        }
        /// <summary>
        /// Chooses by the ini FaxType as EMailDocument does for mail: SERVER faxes through the
        /// server, anything else sends every side to the fax program.
        /// </summary>
        private void FaxDocument()
        {
            if (m_dbinisettings.FaxType.ToUpper() == "SERVER")
                FaxServer();
            else
                FaxClient(false);
        }
        /// <summary>
        /// Only ever turns the annotations button on; an ini value of false leaves it as it was.
        /// </summary>
        private void OnLoadDisplayAnnotations()
        {
            if ((AnnotationsEnabled()) && (m_dbinisettings.AnnotationsDisplay))
                tbbtnDisplayAnnotations.Checked = true;
        }
        /// <summary>
        /// TEXT blobs never use graphical annotations, whatever the ini says.
        /// </summary>
        private bool GraphicalAnnotationsMode()
        {
            if (m_blobtype == DbArchiveLib.DbArchiveIF.TEXT)
                return false;
            else
                return m_dbinisettings.AnnotationsGraphical;
        }
        /// <summary>
        /// Pushes annotations for the shown side or sides into the image viewers. The page found
        /// for npageindex and the duplex and FrontBack buttons pick the case. For each viewer it
        /// sets the display flag from the annotations button, clamps that side's annotations to the
        /// viewer's image size, filters them into the viewer and redraws.
        /// </summary>
        private void DisplayGraphicalAnnotations(int npageindex)
        {
            if (AnnotationsEnabled() == false)
                return;

            if (GraphicalAnnotationsMode() == false)
                return;

            bool bsidefound = false;
            // The found flag is not read; only a null page or an empty BackName decides the
            // fallback.
            V1DocumentList.Page pageobj = m_pages.GetPageBySidePosition(npageindex, ref bsidefound);

            // Duplex with a back side: the back viewer gets BackPosition and the front viewer
            // FrontPosition.
            if ((pageobj != null) && (!string.IsNullOrEmpty(pageobj.BackName)) && (tbbtnViewDuplex.Checked))
            {
                if (dbBlobDisplay2 != null)
                {
                    dbBlobDisplay2.DisplayAnnotations = tbbtnDisplayAnnotations.Checked;                    
                    // Clamping runs before filtering so the viewer receives the corrected
                    // coordinates.
                    CorrectionOutofBounds(dbBlobDisplay2, pageobj.BackPosition);
                    m_annotations.FilterAnnotations(dbBlobDisplay2.Annotations, pageobj.BackPosition);
                    dbBlobDisplay2.RefreshImage();
                }

                if (dbBlobDisplay1 != null)
                {
                    dbBlobDisplay1.DisplayAnnotations = tbbtnDisplayAnnotations.Checked;
                    CorrectionOutofBounds(dbBlobDisplay1, pageobj.FrontPosition);
                    m_annotations.FilterAnnotations(dbBlobDisplay1.Annotations, pageobj.FrontPosition);
                    dbBlobDisplay1.RefreshImage();
                }
            }
            else if ((pageobj != null) && (!string.IsNullOrEmpty(pageobj.BackName)) && (tbbtnViewDuplex.Checked == false) && (tbbtnFrontBack.Checked))
            {
                if (dbBlobDisplay1 != null)
                {
                    dbBlobDisplay1.DisplayAnnotations = tbbtnDisplayAnnotations.Checked;
                    CorrectionOutofBounds(dbBlobDisplay1, pageobj.BackPosition);
                    m_annotations.FilterAnnotations(dbBlobDisplay1.Annotations, pageobj.BackPosition);
                    dbBlobDisplay1.RefreshImage();
                }
            }
            else if ((pageobj != null) && (!string.IsNullOrEmpty(pageobj.BackName)) && (tbbtnViewDuplex.Checked == false) && (tbbtnFrontBack.Checked == false))
            {
                if (dbBlobDisplay1 != null)
                {
                    dbBlobDisplay1.DisplayAnnotations = tbbtnDisplayAnnotations.Checked;
                    CorrectionOutofBounds(dbBlobDisplay1, pageobj.FrontPosition);
                    m_annotations.FilterAnnotations(dbBlobDisplay1.Annotations, pageobj.FrontPosition);
                    dbBlobDisplay1.RefreshImage();
                }
            }
            else
            {
                if (dbBlobDisplay1 != null)
                {
                    dbBlobDisplay1.DisplayAnnotations = tbbtnDisplayAnnotations.Checked;
                    CorrectionOutofBounds(dbBlobDisplay1, npageindex);
                    m_annotations.FilterAnnotations(dbBlobDisplay1.Annotations, npageindex);
                    dbBlobDisplay1.RefreshImage();
                }
            }
        }
        /// <summary>
        /// Marks as deleted every annotation whose width and height are both 0. One zero dimension
        /// alone keeps it. Entries are flagged, not removed, so list positions and the Tags set in
        /// UpdateAnnotListView stay valid.
        /// </summary>
        private void CorrectionIllegal()
        {
            foreach (DbWebQCommon.DocumentAnnotation docannotation in m_annotations.Annotations)
            {
                if (((DbImageViewer.Annotation)docannotation.GraphicalData).Width == 0 && ((DbImageViewer.Annotation)docannotation.GraphicalData).Height == 0)
                {
                    docannotation.IsDeleted = true;
                    continue;
                }
            }
        }
        //*** to correct drawing of annotations outside the image bounds
        private void CorrectionOutofBounds(DbImageViewer.uctlImageViewer objviewer, int pageidx)
        {
            // Only annotations of the given page are checked. Four independent tests then move an
            // offending edge to 0 and shrink the size to the image size when it is larger, marking
            // the entry dirty.
            foreach (DbWebQCommon.DocumentAnnotation docannotation in m_annotations.Annotations)
            {
                if (docannotation.PageIdx != pageidx) continue;

                // Example with ImageWidth 1000: Left 900 and Width 300 reach 1200, so Left becomes
                // 0 and Width stays 300 because 300 is not above 1000.
                if (((DbImageViewer.Annotation)docannotation.GraphicalData).Left > objviewer.ImageWidth ||
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Left + ((DbImageViewer.Annotation)docannotation.GraphicalData).Width > objviewer.ImageWidth)
                {
                    ((DbImageViewer.Annotation)docannotation.GraphicalData).Left = 0;
                    if (((DbImageViewer.Annotation)docannotation.GraphicalData).Width > objviewer.ImageWidth)
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Width = objviewer.ImageWidth;
                    docannotation.IsDirty = true;
                }

                // Example: Left -50 and Width 200 fails only this test; Left becomes 0 and Width
                // stays 200.
                if (((DbImageViewer.Annotation)docannotation.GraphicalData).Left < 0 || (((DbImageViewer.Annotation)docannotation.GraphicalData).Left + ((DbImageViewer.Annotation)docannotation.GraphicalData).Width) < 0)
                {
                    ((DbImageViewer.Annotation)docannotation.GraphicalData).Left = 0;
                    if (((DbImageViewer.Annotation)docannotation.GraphicalData).Width > objviewer.ImageWidth)
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Width = objviewer.ImageWidth;
                    docannotation.IsDirty = true;
                }

                // Same rule for the vertical axis against ImageHeight.
                if (((DbImageViewer.Annotation)docannotation.GraphicalData).Top > objviewer.ImageHeight ||
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Top + ((DbImageViewer.Annotation)docannotation.GraphicalData).Height > objviewer.ImageHeight)
                {
                    ((DbImageViewer.Annotation)docannotation.GraphicalData).Top = 0;
                    if (((DbImageViewer.Annotation)docannotation.GraphicalData).Height > objviewer.ImageHeight)
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Height = objviewer.ImageHeight;
                    docannotation.IsDirty = true;
                }

                if (((DbImageViewer.Annotation)docannotation.GraphicalData).Top < 0 || (((DbImageViewer.Annotation)docannotation.GraphicalData).Top + ((DbImageViewer.Annotation)docannotation.GraphicalData).Height) < 0)
                {
                    ((DbImageViewer.Annotation)docannotation.GraphicalData).Top = 0;
                    if (((DbImageViewer.Annotation)docannotation.GraphicalData).Height > objviewer.ImageHeight)
                        ((DbImageViewer.Annotation)docannotation.GraphicalData).Height = objviewer.ImageHeight;
                    docannotation.IsDirty = true;
                }
            }
        }
        /// <summary>
        /// Gives the link controls one of three states. They are hidden when links are disabled and
        /// greyed out when the document has none. Otherwise the combo is filled with one
        /// description per link, in DocumentLinks order, and the first is selected. The combo index
        /// therefore matches the DocumentLinks index. The filling branch leaves Enabled and Visible
        /// as they are.
        /// </summary>
        private void LinkControlsConfigure()
        {
            if (m_dbinisettings.LinksEnabled == false)
            {
                tbbtnLinkNavigate.Visible = false;
                tbcbLinks.Visible = false;
                toolStripSeparator5.Visible = false;
            }
            else if (m_links.DocumentLinks.Count == 0)
            {
                tbbtnLinkNavigate.Enabled = false;
                tbcbLinks.Enabled = false;
            }
            else
            {
                tbcbLinks.Items.Clear();
                foreach (DbWebQCommon.Link link in m_links.DocumentLinks)
                {
                    tbcbLinks.Items.Add(link.Description);
                }
                tbcbLinks.SelectedIndex = 0;
            }
        } 
        /// <summary>
        /// Non-container blobs load their structure directly; containers load it through
        /// LoadBLOBStructureFromDL. The result is whichever loader's return value.
        /// </summary>
        private bool LoadBLOBStructure()
        {
            bool bRet = false;
            if (DbArchiveLib.Common.BLOBIsContainer(m_blobtype) == false)
                bRet = LoadBLOBStructureDirect();
            else
                bRet = LoadBLOBStructureFromDL();
            return bRet;
        }
        
        /// <summary>
        /// Creates the browser on first use. Navigate starts the load asynchronously, so true means
        /// the navigation started, not that the page arrived.
        /// </summary>
        private bool LoadWebBrowserPage(string url)
        {
            if (wbBlobDisplay1 == null)
            {
                LoadWebBrowser();
            }
            try
            {
                wbBlobDisplay1.Navigate(url);
                return true;
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        /// <summary>
        /// Fetches text from url and returns it as lines. It returns null when the transport fails,
        /// after showing and logging the error, or when IsServerProcessError flags the reply. The
        /// error box title is fixed; title goes only to the transport and error check.
        /// </summary>
        private string[] ReadURLDataLines(string url, string title, string charset)
        {
            string sErrorMsg = "";
            string sDataXml = "";
            string[] sDataLines = null;

            sDataXml = DbWebQCommon.DataTransport.ReadURLData(url, title, charset, ref sErrorMsg);
            if (sDataXml == null)
            {
                MessageBox.Show(sErrorMsg, "Load Viewer Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                LogMessage(sErrorMsg);
                return null;
            }
            if (IsServerProcessError(sDataXml, title))
                return null;
            // Splitting on '\n' and trimming '\r' handles both CRLF and LF. Example: "a\r\nb\n"
            // gives "a", "b" and an empty last line.
            sDataLines = sDataXml.Split('\n');
            int i = 0;
            for (; i < sDataLines.Length; i++)
            {
                sDataLines[i] = sDataLines[i].TrimEnd('\r');
            }
            return sDataLines;
        }
        /// <summary>
        /// Loads one image page into the back viewer when bback is set, otherwise into the front
        /// viewer. It returns true only when the bitmap loaded. A reply that ImageRequestError
        /// flags skips loading and returns false.
        /// </summary>
        private bool LoaddbViewPage(string url, int rotation, bool bback)
        {
            HttpWebResponse myResp = null;
            Stream HTTPStream = null;
            StreamReader myReader = null;
            string sErrorMsg = "";
            bool bError = false;

            // If the request cannot be opened, the error is logged and shown and nothing needs
            // closing.
            if (DbWebQCommon.DataTransport.DbHTTPOpenHttpRequest(url, ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg) == false)
            {
                LogMessage(sErrorMsg);
                MessageBox.Show(sErrorMsg, "View Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (ImageRequestError(HTTPStream, myResp, "View Image") == false)
            {
                if (bback)
                    bError = LoaddbViewPage2(HTTPStream, url, rotation);
                else
                    bError = LoaddbViewPage1(HTTPStream, url, rotation);
            }
            // The close runs whenever the open succeeded, whether the image loaded or the reply
            // was an error.
            DbWebQCommon.DataTransport.DbHTTPCloseHttpRequest(ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg);
            return bError;
        }
        /// <summary>
        /// Returns true when the reply is an error text rather than image data. Any text/plain
        /// reply counts, whatever its body. A body that IsServerProcessError does not recognise
        /// gets the unsupported-format message. The comparison is exact apart from case, so a
        /// ContentType carrying parameters such as a charset does not count as text.
        /// </summary>
        private bool ImageRequestError(Stream HTTPStream, HttpWebResponse WebResp, string title)
        {
            string sErrorMsg = "";
            if (WebResp.ContentType.ToUpper() == "TEXT/PLAIN")
            {
                string sDataXml = DbWebQCommon.DataTransport.ReadURLStream(HTTPStream, title, "binary", ref sErrorMsg);
                if (sDataXml == null)
                    MessageBox.Show("Image request error:" + sErrorMsg, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    if (IsServerProcessError(sDataXml, title) == false)
                        MessageBox.Show("Unsupported response format from web server", title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Opens the request, loads the PDF from the stream and closes the request. It returns
        /// false when the open fails or the load does.
        /// </summary>
        private bool LoadpdfViewPage(string url)
        {
            HttpWebResponse myResp = null;
            Stream HTTPStream = null;
            StreamReader myReader = null;
            string sErrorMsg = "";
            bool bError = false;

            if (DbWebQCommon.DataTransport.DbHTTPOpenHttpRequest(url, ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg) == false)
            {
                LogMessage(sErrorMsg);
                MessageBox.Show(sErrorMsg, "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            bError = LoadpdfViewPage(HTTPStream);
            DbWebQCommon.DataTransport.DbHTTPCloseHttpRequest(ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg);
            return bError;
        }
        /// <summary>
        /// Creates the PDF control on first use and gives up when that fails. It then writes the
        /// stream to a temp .pdf file derived from m_blobvalue and loads that file. A save failure
        /// returns false before LoadFile is tried.
        /// </summary>
        private bool LoadpdfViewPage(Stream HTTPStream)
        {
            bool bSuccess = false;
            
//there is a known issue with the pdf activeX control not being able to load from
//a stream - work is in progress in this area but until things become clearer this will
//have to use the save to temp file approach - we can check the call to the viewer anyway here just in case
            if (pdfBlobDisplay == null)
            {
                if (LoadpdfViewer() == false)
                    return false;
            }
            
            string GeneratedTempPDFFile = DbArchiveLib.FileHandler.GetTempFileName(m_blobvalue, ".pdf", "DbWebQ\\" + m_blobvalue);
            
            DbWebQCommon.ImageProcessor objImageProcessor = new DbWebQCommon.ImageProcessor();
            try
            {
                objImageProcessor.SaveRawFile(HTTPStream, GeneratedTempPDFFile);
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            try
            {
                pdfBlobDisplay.LoadFile(GeneratedTempPDFFile);
                bSuccess = true;
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return bSuccess;
        }
        /// <summary>
        /// Same open, load and close pattern as the PDF loader, for the rich text view.
        /// </summary>
        private bool LoadrtxtViewPage(string url)
        {
            HttpWebResponse myResp = null;
            Stream HTTPStream = null;
            StreamReader myReader = null;
            string sErrorMsg = "";
            bool bError = false;

            if (DbWebQCommon.DataTransport.DbHTTPOpenHttpRequest(url, ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg) == false)
            {
                LogMessage(sErrorMsg);
                MessageBox.Show(sErrorMsg, "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            bError = LoadrtxtViewPage(HTTPStream);
            DbWebQCommon.DataTransport.DbHTTPCloseHttpRequest(ref myResp, ref HTTPStream, ref myReader, ref sErrorMsg);
            return bError;
            
        }
        /// <summary>
        /// Creates the text box on first use, then loads the whole reply into it.
        /// </summary>
        private bool LoadrtxtViewPage(Stream HTTPStream)
        {
            bool bSuccess = false;
            if (rtxtBlobDisplay == null)
                LoadRichTextViewer();

            try
            {

                // LoadFile needs the stream's length, which an HTTP stream does not know.
                MemoryStream objstream = new MemoryStream();
                HTTPStream.CopyTo(objstream);
                objstream.Position = 0;
                // PlainText loads the bytes as text, so any RTF markup would show literally.
                // LoadFile replaces the previous contents.
                rtxtBlobDisplay.LoadFile(objstream, RichTextBoxStreamType.PlainText);
                bSuccess = true;
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            return bSuccess;
        }

        /// <summary>
        /// Creates the front image viewer on first use, sets the rotation, then loads the bitmap.
        /// It returns the viewer's result, or false after showing any exception.
        /// </summary>
        private bool LoaddbViewPage1(Stream HTTPStream, string url, int rotation)
        {
            bool bSuccess = false;

            if (dbBlobDisplay1 == null)
            {
                LoadDbViewer1();
            }
            try
            {
                // The int rotation is cast straight to RotationEnums, so callers must pass a value
                // of that enum.
                dbBlobDisplay1.Rotation = (DbImageViewer.uctlImageViewer.RotationEnums)rotation;
                bSuccess = dbBlobDisplay1.LoadBitmapFromStream(HTTPStream);
                return bSuccess;
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        /// <summary>
        /// Same as LoaddbViewPage1 but for the back viewer, dbBlobDisplay2.
        /// </summary>
        private bool LoaddbViewPage2(Stream HTTPStream, string url, int rotation)
        {

            bool bSuccess = false;

            if (dbBlobDisplay2 == null)
            {
                LoadDbViewer2();
            }
            try
            {
                dbBlobDisplay2.Rotation = (DbImageViewer.uctlImageViewer.RotationEnums)rotation;
                bSuccess = dbBlobDisplay2.LoadBitmapFromStream(HTTPStream);
                return bSuccess;
            }
            catch (System.Exception exp)
            {
                MessageBox.Show(FormattedErrorMessage(exp), "View Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        
        /// <summary>
        /// Builds the text for exception message boxes. When the registry value ShowExceptionStack
        /// is "1", or absent (its default is "1"), it gives ex.ToString() with stack and inner
        /// exceptions. Any other value gives only ex.Message. Example: "0" gives ".NET exception, "
        /// plus the message.
        /// </summary>
        public static string FormattedErrorMessage(System.Exception ex)
        {
            string sErrorMsg = "";
            string sShowExceptionStack = QuaneRo.RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\Version One\\DbWebQ\\Settings", "ShowExceptionStack", "1");
            if (sShowExceptionStack == "1")
                sErrorMsg = ".NET exception, " + ex.ToString();
            else
                sErrorMsg = ".NET exception, " + ex.Message;

            return sErrorMsg;
        }
        /// <summary>
        /// Adds a web browser to the panel, sized to the client area below the toolbar when the
        /// toolbar is visible. Height is set only when positive. Dock Fill, set last, lets the
        /// panel size the control on layout in place of the computed bounds.
        /// </summary>
        private void LoadWebBrowser()
        {
            int n = 0;
            wbBlobDisplay1 = new WebBrowser();
            this.splitContainer1.Panel1.Controls.Add(wbBlobDisplay1);
            wbBlobDisplay1.Left = ClientRectangle.Left;
            wbBlobDisplay1.Width = ClientRectangle.Width;
            if (tbDisplay.Visible)
                wbBlobDisplay1.Top = ClientRectangle.Top + tbDisplay.Height;
            else
                wbBlobDisplay1.Top = ClientRectangle.Top;
            n = ClientRectangle.Height - wbBlobDisplay1.Top;
            if (n > 0)
                wbBlobDisplay1.Height = n;
            wbBlobDisplay1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            wbBlobDisplay1.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// Creates the PDF control in the panel inside BeginInit/EndInit with layout suspended. The
        /// fixed size applies only until Dock Fill takes over. It returns false when creation
        /// throws.
        /// </summary>
        private bool LoadpdfViewer()
        {
            try
            {
                this.pdfBlobDisplay = new AxAcroPDFLib.AxAcroPDF();
                this.splitContainer1.Panel1.Controls.Add(this.pdfBlobDisplay);
                this.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(this.pdfBlobDisplay)).BeginInit();
                this.pdfBlobDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
                this.pdfBlobDisplay.Enabled = true;
                this.pdfBlobDisplay.Location = new System.Drawing.Point(0, 0);
                this.pdfBlobDisplay.Name = "axAcroPDF1";
                this.pdfBlobDisplay.Size = new System.Drawing.Size(935, 201);
                this.pdfBlobDisplay.TabIndex = 0;
                ((System.ComponentModel.ISupportInitialize)(this.pdfBlobDisplay)).EndInit();

                this.ResumeLayout();

                return true;
            }
            catch (System.Exception exp)
            {
                // Layout resumes and the half-built control leaves the panel. The field is reset so
                // that the next PDF view tries to create the control again.
                this.ResumeLayout();
                if (pdfBlobDisplay != null) this.splitContainer1.Panel1.Controls.Remove(pdfBlobDisplay);
                pdfBlobDisplay = null;
                MessageBox.Show(FormattedErrorMessage(exp), "View Document", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

        }
        /// <summary>
        /// Creates the text view. No word wrap keeps lines in their columns. Setting HideSelection
        /// to false keeps a selection highlighted when the box loses focus. FixSizeRichTextViewer
        /// docks the box to fill the panel.
        /// </summary>
        private void LoadRichTextViewer()
        {
            rtxtBlobDisplay = new System.Windows.Forms.RichTextBox();
            rtxtBlobDisplay.Font = new System.Drawing.Font("Courier New", 10.0F); //for fixed pitch cpi 
            rtxtBlobDisplay.WordWrap = false;
            rtxtBlobDisplay.HideSelection = false;
            rtxtBlobDisplay.BorderStyle = BorderStyle.None;
            this.splitContainer1.Panel1.Controls.Add(rtxtBlobDisplay);

            rtxtBlobDisplay.Disposed += new EventHandler(rtxtBlobDisplay_Disposed);
            FixSizeRichTextViewer();
         }
        /// <summary>
        /// Creates the front image viewer in the panel with zoom banding and fit-to-page. It wires
        /// the annotation and zoom events to the front handlers, and Disposed to release the image.
        /// The later assignment leaves MultiPage false.
        /// </summary>
        private void LoadDbViewer1()
        {
            dbBlobDisplay1 = new DbImageViewer.uctlImageViewer();
            dbBlobDisplay1.MultiPage = m_multipageimage;
            this.splitContainer1.Panel1.Controls.Add(dbBlobDisplay1);
            dbBlobDisplay1.InterpolationMode = m_interpolationmode;
            dbBlobDisplay1.BandingMode = DbImageViewer.uctlImageViewer.BandingEnums.ZOOM;
            dbBlobDisplay1.FitPage = true;
            dbBlobDisplay1.MultiPage = false;

            dbBlobDisplay1.AnnotationEdited += new DbImageViewer.AnnotationEdited(dbBlobDisplay1_AnnotationEdited);
            dbBlobDisplay1.AnnotationDeleted += new DbImageViewer.AnnotationCreated(dbBlobDisplay1_AnnotationDeleted);
            dbBlobDisplay1.AnnotationCreated += new DbImageViewer.AnnotationCreated(dbBlobDisplay1_AnnotationCreated);
            dbBlobDisplay1.ZoomRegionDrawn += new DbImageViewer.ZoomRegionDrawn(dbBlobDisplay1_ZoomRegionDrawn);
            dbBlobDisplay1.Disposed += new EventHandler(dbBlobDisplay1_Disposed);

        }
        /// <summary>
        /// Releases the front viewer's image when it is disposed, if the field still holds a
        /// viewer.
        /// </summary>
        private void dbBlobDisplay1_Disposed(object sender, EventArgs e)
        {
            if (this.dbBlobDisplay1 != null)
            {
                this.dbBlobDisplay1.CloseImage();
                LogMessage("Front viewer memory freed");
            }

        }
        private void rtxtBlobDisplay_Disposed(object sender, EventArgs e)
        {
            ;
        }
        /// <summary>
        /// Releases the back viewer's image when it is disposed.
        /// </summary>
        private void dbBlobDisplay2_Disposed(object sender, EventArgs e)
        {
            if (this.dbBlobDisplay2 != null)
            {
                this.dbBlobDisplay2.CloseImage();
                LogMessage("Back viewer memory freed");
            }

        }
        /// <summary>
        /// Creates the back image viewer with the same settings as the front one, wired to the
        /// back-side handlers.
        /// </summary>
        private void LoadDbViewer2()
        {
            dbBlobDisplay2 = new DbImageViewer.uctlImageViewer();
            dbBlobDisplay2.MultiPage = m_multipageimage;
            this.splitContainer1.Panel1.Controls.Add(dbBlobDisplay2);
            dbBlobDisplay2.InterpolationMode = m_interpolationmode;
            dbBlobDisplay2.BandingMode = DbImageViewer.uctlImageViewer.BandingEnums.ZOOM;
            dbBlobDisplay2.FitPage = true;
            dbBlobDisplay2.MultiPage = false;

            dbBlobDisplay2.AnnotationEdited += new DbImageViewer.AnnotationEdited(dbBlobDisplay2_AnnotationEdited);
            dbBlobDisplay2.AnnotationDeleted += new DbImageViewer.AnnotationCreated(dbBlobDisplay2_AnnotationDeleted);
            dbBlobDisplay2.AnnotationCreated += new DbImageViewer.AnnotationCreated(dbBlobDisplay2_AnnotationCreated);
            dbBlobDisplay2.ZoomRegionDrawn += new DbImageViewer.ZoomRegionDrawn(dbBlobDisplay2_ZoomRegionDrawn);
            dbBlobDisplay2.Disposed += new EventHandler(dbBlobDisplay2_Disposed);
        }
        /// <summary>
        /// True when the page at side position npagepos exists and has a back side name.
        /// </summary>
        private bool BackIsPresent(int npagepos)
        {
            bool bFound = false;
            bool bPartnerFound = false;
            V1DocumentList.Page pageobj = m_pages.GetPageBySidePosition(npagepos, ref bFound);
            if ((pageobj != null) && (!string.IsNullOrEmpty(pageobj.BackName)))
                bPartnerFound = true;
            return bPartnerFound;
        }
        private void FixSizeRichTextViewer()
        {
            rtxtBlobDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
        }

        /// <summary>
        /// In duplex view with a back side, the front viewer is undocked and given the left half of
        /// the panel. Otherwise it fills the panel.
        /// </summary>
        private void FixSizeDbViewer1()
        {
            if (dbBlobDisplay1 == null)
                return;
            if ((tbbtnViewDuplex.Checked) && (BackIsPresent(m_pagepos)))
            {
                dbBlobDisplay1.Dock = System.Windows.Forms.DockStyle.None;
                // Undocking gives back the earlier half-width bounds, which mono does not pass on
                // to the window. They are cleared first so that the half set next reaches it.
                dbBlobDisplay1.Bounds = System.Drawing.Rectangle.Empty;
                SizeDbViewer1();
            }
            else
            {
                dbBlobDisplay1.Dock = System.Windows.Forms.DockStyle.Fill;
            }
        }
        /// <summary>
        /// The back viewer is shown in the right half only in duplex view with a back side;
        /// otherwise it is hidden.
        /// </summary>
        private void FixSizeDbViewer2()
        {
            if (dbBlobDisplay2 == null)
                return;
            if ((tbbtnViewDuplex.Checked) && (BackIsPresent(m_pagepos)))
            {
                dbBlobDisplay2.Visible = true;
                dbBlobDisplay2.Dock = System.Windows.Forms.DockStyle.None;
                SizeDbViewer2();
            }
            else
            {
                dbBlobDisplay2.Visible = false;
            }
        }
        /// <summary>
        /// Example: a panel 935 wide gives the front viewer x 0 and width 467. The back viewer gets
        /// x 467 and width 467, and integer division leaves the last pixel column uncovered.
        /// </summary>
        private void SizeDbViewer1()
        {
            if (dbBlobDisplay1 == null)
                return;
            dbBlobDisplay1.Left = 0;
            dbBlobDisplay1.Top = 0;
            dbBlobDisplay1.Height = splitContainer1.Panel1.Height;
            dbBlobDisplay1.Width = splitContainer1.Panel1.Width / 2;
        }
        private void SizeDbViewer2()
        {
            if (dbBlobDisplay2 == null)
                return;
            dbBlobDisplay2.Left = splitContainer1.Panel1.Width / 2;
            dbBlobDisplay2.Top = 0;
            dbBlobDisplay2.Height = splitContainer1.Panel1.Height;
            dbBlobDisplay2.Width = splitContainer1.Panel1.Width / 2;
        }
        /// <summary>
        /// Releases the front viewer's image when its window handle is destroyed.
        /// </summary>
        private void dbBlobDisplay1_HandleDestroyed(object sender, System.EventArgs e)
        {
            if (this.dbBlobDisplay1 != null)
            {
                this.dbBlobDisplay1.CloseImage();
                LogMessage("Front viewer memory freed");
            }
        }
        /// <summary>
        /// Releases the back viewer's image when its window handle is destroyed.
        /// </summary>
        private void dbBlobDisplay2_HandleDestroyed(object sender, System.EventArgs e)
        {
            if (this.dbBlobDisplay2 != null)
            {
                this.dbBlobDisplay2.CloseImage();
                LogMessage("Back viewer memory freed");
            }
        }
        /// <summary>
        /// Viewer 1 (generic) is the PDF control for PDF documents and the web browser for the
        /// rest, 2 the rich text box (Common.BLOBViewer). Any other value loads an image page.
        /// </summary>
        private bool LoadPage(int npagepos, int rotation, int viewer)
        {
            bool bSuccess = false;
            if (viewer == 1 ||
                    viewer == (int)DbArchiveLib.DbArchiveIF.BlobViewers.VIEWER_TEXT)
            {
                string url = "";
                // Parameter names come from the m_*name fields. The query therefore reads
                // name=GETBLOBCACHE, then session, blob, blob type and finally the page position.
                url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCACHE"
                           + "&" + m_sidname + "=" + m_sidvalue + "&" + m_blobname + "=" + m_blobvalue
                           + "&" + m_blobtypename + "=" + m_blobtypevalue
                           + "&" + m_pageidxname + "=" + npagepos.ToString();
                
                // The PDF control is used only for viewer 1 with a PDF blob type; other viewer 1
                // blobs go to the browser.
                if (viewer == 1 && m_blobtype == DbArchiveLib.DbArchiveIF.PDF)
                    bSuccess = LoadpdfViewPage(url);
                else if (viewer == 1)
                    bSuccess = LoadWebBrowserPage(url);
                else
                    bSuccess = LoadrtxtViewPage(url);

                // On failure the toolbar is left as it was, including its visibility.
                if (bSuccess == false)
                    return false;

                // Web and text views have no pages, zoom or rotation, so those buttons are hidden.
                // Find Text is for the text view only: web and image views hide it.
                tbbtnFindText.Visible = (viewer != 1);
                // These hidden buttons are not shown again by the image path below.
                tbbtnFirst.Visible = false;
                tbbtnFitPage.Visible = false;
                tbbtnFitWidth.Visible = false;
                tbbtnFrontBack.Visible = false;
                tbbtnLast.Visible = false;
                tbbtnNext.Visible = false;
                tbbtnPrevious.Visible = false;
                tbbtnRotateLeft.Visible = false;
                tbbtnRotateRight.Visible = false;
                tbbtnViewDuplex.Visible = false;
                tbbtnZoom100.Visible = false;
                tbbtnZoomIn.Visible = false;
                tbbtnZoomOut.Visible = false;
                toolStripSeparator2.Visible = false;
                toolStripSeparator3.Visible = false;
                toolStripSeparator4.Visible = false;
            }
            else
            {
                // The image path leaves the navigation buttons as they are and only hides Find
                // Text.
                if (LoaddbViewPage(npagepos, rotation, viewer) == false)
                    return false;
                tbbtnFindText.Visible = false;
            }

            // The toolbar is shown only after a page loaded.
            tbDisplay.Visible = true;
            return true;
        }
    }
}
