/*
 * Prints, emails and faxes the document shown in the viewer by fetching its pages from the web
 * query server. Each request URL is built from the host, script, command, session, blob and
 * blob-type values. Printing fills m_printhandler's reference list with one GETBLOBCACHE URL per
 * side, may append a plain-text annotation listing, and then starts the print; the page handlers
 * decode each streamed image and draw it, rotated when its orientation differs from the paper's.
 * Email is sent either by a server-side SVRMAIL request or by downloading pages into a per-blob
 * temp folder, optionally joining them, and handing them to MAPI. Fax downloads fill
 * m_faxattachments the same way, and the selected-page paths share one rule: duplex view takes
 * front and back, otherwise the front/back toggle picks one side.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using DbWebQCommon;
using V1DocumentList;
using DListBase = V1DocumentList.DListBase;
using Page = V1DocumentList.Page;
using DbArchiveLib;
using DbImageViewer;

namespace DbWebQViewer
{
    public partial class uctlViewer : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Queues image sides on m_printhandler and prints them. With selectedonly it takes only
        /// the sides of the page at m_pagepos; otherwise it takes every side from 1 to m_numsides.
        /// Cancelling the dialog returns before the previous reference list is touched. Every
        /// reference is typed MULTIPAGETIFF.
        /// </summary>
        private void PrintClientImage(bool selectedonly)
        {
            bool bfront = false;
            string printref = "";

            PrintDialog dialog = new PrintDialog();
            dialog.Document = m_printhandler;
            DialogResult result = dialog.ShowDialog();
            
            if (result != DialogResult.OK)
            {
                return;
            }

            // Clears the references from any earlier print so they are not printed again with this
            // job. This happens only after the user confirms the dialog.
            m_printhandler.PrintRefs.Clear();

            if (selectedonly)
            {
                // Maps the side position m_pagepos to its page. bfront is filled by reference but
                // is not read in this method.
                Page page = m_pages.GetPageBySidePosition(m_pagepos, ref bfront);
                if (page == null)
                {
                    MessageBox.Show("Printing unable to download documents" , "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // In duplex view the front is always requested, and the back only when BackName is
                // non-empty, so a one-sided page yields a single reference.
                if (tbbtnViewDuplex.Checked)
                {//print the front and back together
                    
                    //print the front
                    printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                        "&" + m_sidname + "=" + m_sidvalue +
                        "&" + m_blobname + "=" + m_blobvalue +
                        "&" + m_blobtypename + "=" + m_blobtypevalue +
                        "&" + "PAGEIDX" + "=" + page.FrontPosition;
                    // Adds the front reference ahead of the optional back reference, so the front
                    // comes first in the list.
                    m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.MULTIPAGETIFF);
                    if (!string.IsNullOrEmpty(page.BackName))
                    {
                        printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                            "&" + m_sidname + "=" + m_sidvalue +
                            "&" + m_blobname + "=" + m_blobvalue +
                            "&" + m_blobtypename + "=" + m_blobtypevalue +
                            "&" + "PAGEIDX" + "=" + page.BackPosition;
                        m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.MULTIPAGETIFF);
                    }
                }
                else
                {//print either the front or the back depending on which (the only) sides present
                    // A checked front/back toggle selects the back side. A page with no back name
                    // stops with a warning, and Print is never called, although the reference list
                    // has already been cleared.
                    if (tbbtnFrontBack.Checked)
                    {//print the back
                        if (string.IsNullOrEmpty(page.BackName))
                        {
                            MessageBox.Show("Printing unable to download back page", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                            "&" + m_sidname + "=" + m_sidvalue +
                            "&" + m_blobname + "=" + m_blobvalue +
                            "&" + m_blobtypename + "=" + m_blobtypevalue +
                            "&" + "PAGEIDX" + "=" + page.BackPosition;
                        m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.MULTIPAGETIFF);
                    }
                    else
                    {//print the front
                        // When the toggle is not checked, the front position is used, and it
                        // always exists once a page was found.
                        printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                            "&" + m_sidname + "=" + m_sidvalue +
                            "&" + m_blobname + "=" + m_blobvalue +
                            "&" + m_blobtypename + "=" + m_blobtypevalue +
                            "&" + "PAGEIDX" + "=" + page.FrontPosition;
                        m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.MULTIPAGETIFF);
                    }
                }
            }
            else
            {
                // Page indexes sent to the server run from 1, so m_numsides of 3 produces
                // PAGEIDX=1, 2 and 3.
                for (int idx = 0; idx < m_numsides; idx++)
                {
                    printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                        "&" + m_sidname + "=" + m_sidvalue +
                        "&" + m_blobname + "=" + m_blobvalue +
                        "&" + m_blobtypename + "=" + m_blobtypevalue +
                        "&" + "PAGEIDX" + "=" + (idx + 1);
                    m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.MULTIPAGETIFF);
                }
            }

            // The annotation listing is added only when both the global print-annotations flag and
            // AnnotationsEnabled are true. It is added after all image references.
            if (m_gbPrintAnnotations && AnnotationsEnabled())
            {
                PrintAppendAnnotations();
            }
            m_printhandler.Print();
        }

        /// <summary>
        /// Builds one text line per non-deleted annotation and adds the whole block to the print
        /// job as a direct string. Annotations are downloaded first if this has not been done yet.
        /// Lines are separated by CRLF and numbered from 1 over the surviving annotations only.
        /// </summary>
        void PrintAppendAnnotations()
        {
            int iIdx = 1;
            string strOut = "";
            bool bAnnotations = false;
            if (!m_annotationsdownloaded)
            {
                DownloadAnnotations();
            }

            // Each GraphicalData is cast to DbImageViewer.Annotation, so this loop depends on
            // every entry holding that type.
            foreach (DocumentAnnotation xa in m_annotations.Annotations)
            {
                // The label starts as "Note", so any type value not matched by the chain below is
                // printed as a note.
                string strType = "Note";
                
                if (((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.NOTE)
                    strType = "Note";
                else if ( ((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.HIGHLIGHT)
                    strType = "Highlight";
                else if ( ((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.LINE)
                    strType = "Line";
                else if ( ((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.RECTOPAQUE)
                    strType = "Opaque rectangle";
                else if ( ((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.RECTTRANSPARENT)
                    strType = "Transparent rectangle";
                else if (((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.STAMP)
                    strType = "Stamp";
                else if (((DbImageViewer.Annotation)xa.GraphicalData).Type == (int)uctlImageViewer.AnnotationEnum.TEXT)
                    strType = "Text";
                // Deleted annotations are skipped and do not use up an index. For example, three
                // annotations with the second deleted print as Index:1 and Index:2.
                if (!xa.IsDeleted)
                {
                    DbImageViewer.Annotation graphic = (DbImageViewer.Annotation)xa.GraphicalData;
                    // C# string concatenation turns a null Text, UserData, Date or Time into an
                    // empty piece instead of failing.
                    string strData = "Index:" + iIdx + ", Type:" + strType + ", Text:" + graphic.Text + ", User name:" + graphic.UserData + ", Page no:" + xa.PageIdx + ", Creation date:" + graphic.Date + ", Creation time:" + graphic.Time;
                    strOut = strOut + strData + "\r\n";
                    iIdx++;
                    bAnnotations = true;
                }
            }
            // The block is added only when at least one line was written, so a document whose
            // annotations are all deleted gets no annotation page.
            if (bAnnotations)
                m_printhandler.AddStringPrintDirect(strOut);
        }
        
        /// <summary>
        /// Prints a text blob as a single TEXT reference with PAGEIDX=1, because the whole text is
        /// fetched in one request. Cancel, clearing and annotation handling follow the same order
        /// as PrintClientImage.
        /// </summary>
        private void PrintClientText()
        {
            PrintDialog dialog = new PrintDialog();

            dialog.Document = m_printhandler;
            DialogResult result = dialog.ShowDialog();

            if (result != DialogResult.OK)
            {
                return;
            }

            string printref = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=GETBLOBCACHE" + 
                "&" + m_sidname + "=" + m_sidvalue +
                "&" + m_blobname + "=" + m_blobvalue +
                "&" + m_blobtypename + "=" + m_blobtypevalue +
                "&" + "PAGEIDX" + "=" + "1";
            m_printhandler.PrintRefs.Clear();
            m_printhandler.AddURLRef(printref, (int)DbPrint.DbPrintType.TEXT);

            if (m_gbPrintAnnotations && AnnotationsEnabled())
            {
                PrintAppendAnnotations();
            }
            m_printhandler.Print();
        }

        /// <summary>
        /// Print-page handler for a multi-side job. It decodes the streamed image, draws it
        /// stretched over the printable area, and sets HasMorePages while m_printpos is below
        /// m_numsides before advancing m_printpos. If m_printpos starts at 1 with 3 sides, the
        /// checks are 1&lt;3 and 2&lt;3 (more pages) and then 3&lt;3 (last page), giving three
        /// pages.
        /// </summary>
        private void PrintAllPagesHandler(object sender, PrintPageEventArgs e, Stream HTTPStream)
        {
            Image img = null;
            bool isprintlandscape = false;
            bool isimagelandscape = false;

            try
            {
                // A stream that cannot be decoded shows the exception and ends the job by clearing
                // HasMorePages. m_printpos is not advanced on this path.
                img = Image.FromStream(HTTPStream);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Print Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.HasMorePages = false;
                return;
            }
            // The paper counts as landscape only when the visible clip is wider than it is tall,
            // so a square area counts as portrait. The same test is applied to the image on the
            // next check.
            if (e.Graphics.VisibleClipBounds.Size.Width > e.Graphics.VisibleClipBounds.Size.Height)
                isprintlandscape = true;
            if (img.Size.Width > img.Size.Height)
                isimagelandscape = true;

            System.Drawing.Drawing2D.GraphicsState gstate = null;
            try
            {
                gstate = null;
                // Rotates by 90 degrees only when the two orientations differ. For example, an
                // 800x1100 printable area and a 1700x1200 image differ, so the drawing is rotated.
                // Save and Restore keep the rotation from applying to anything drawn afterwards on
                // the same Graphics.
                if (isprintlandscape != isimagelandscape) 
                {
                    gstate = e.Graphics.Save();
                    e.Graphics.RotateTransform(90);
                }
                
                // Drawing into VisibleClipBounds scales the image to that rectangle, so the
                // image's own aspect ratio is not kept.
                e.Graphics.DrawImage(img, e.Graphics.VisibleClipBounds);
                if (gstate != null)
                    e.Graphics.Restore(gstate);
            }
            catch (Exception exc)
            {
                // A drawing failure shows the exception, stops further pages and disposes the
                // image before returning, without advancing m_printpos.
                MessageBox.Show(exc.ToString(), "Print Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.HasMorePages = false;
                TryDisposeImage(img);
                return;
            }
            // Decides whether more pages follow by comparing m_printpos with m_numsides before it
            // is incremented.
            if (m_printpos < m_numsides)
                e.HasMorePages = true;
            else
                e.HasMorePages = false;
            
            TryDisposeImage(img);
            m_printpos++;
        }
        /// <summary>
        /// Disposes an image without throwing. A null argument is ignored and any exception from
        /// Dispose is swallowed, so the method can be called on any cleanup path.
        /// </summary>
        private void TryDisposeImage(Image objin)
        {
            if (objin == null)
                return;
            try
            {
                objin.Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Print-page handler that uses the same decode, orientation and draw steps as
        /// PrintAllPagesHandler. It never sets HasMorePages and does not touch m_printpos.
        /// </summary>
        private void PrintCurrentPageHandler(object sender, PrintPageEventArgs e, Stream HTTPStream)
        {
            Image img = null;
            bool isprintlandscape = false;
            bool isimagelandscape = false;
            
            int x = e.MarginBounds.Left;
            int y = e.MarginBounds.Top;
            x = 0;
            y = 0;
            try
            {
                // On a decode failure the exception is shown and the handler returns, so no image
                // reaches the dispose calls at the end.
                img = Image.FromStream(HTTPStream);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Print Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (e.Graphics.VisibleClipBounds.Size.Width > e.Graphics.VisibleClipBounds.Size.Height)
                isprintlandscape = true;
            if (img.Size.Width > img.Size.Height)
                isimagelandscape = true;
            
            System.Drawing.Drawing2D.GraphicsState gstate = null;
            try
            {
                gstate = null;
                if (isprintlandscape != isimagelandscape) 
                {
                    gstate = e.Graphics.Save();
                    e.Graphics.RotateTransform(90);
                }
                // Stretches the image over the visible clip, rotated by 90 degrees when the
                // orientations differ, exactly as in the multi-page handler.
                e.Graphics.DrawImage(img, e.Graphics.VisibleClipBounds);
                if (gstate != null)
                    e.Graphics.Restore(gstate);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Print Image", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                TryDisposeImage(img);
            }
            TryDisposeImage(img);
            img.Dispose();
        }

        /// <summary>
        /// Asks the server to mail the blob. It prefills the recipient and subject (optionally from
        /// a lookup), lets the user edit them in frmEmail, then sends an SVRMAIL request carrying
        /// the address, subject and message. Nothing is sent when the user cancels or when the
        /// final To field is empty.
        /// </summary>
        private void EmailServer()
        {
            string url = "";
            string serverurl = "";
            string strresdata = null;
            string strret = "";
            string disptolist = "";
            string dispsubject = "";
            string updatelist = ""; //define the updated address list
            string dispmessage = "";
            string dispdefsubject = "DbArchive Request :- Document ID" + m_blobvalue;

            // Starting from the default subject means the dialog still shows a subject when the
            // lookup is disabled.
            dispsubject = dispdefsubject;
            
            if (m_dbinisettings.EmailLookupEnabled)
            {
                // The lookup is optional. The looked-up address becomes the recipient (MAILADDR),
                // the name the update list, and the subject the subject.
                strresdata = LookupExecute("MAILLOOKUP");//do a lookup to get default email
                GetLookedUpMail(strresdata, ref updatelist, ref disptolist, ref dispsubject);
            }
            // When the lookup gives no To address, the update list (the name) is used instead.
            if (string.IsNullOrEmpty(disptolist))
            {
                if (!string.IsNullOrEmpty(updatelist))
                    disptolist = updatelist;
            }

            // The dialog is modal, and OKClicked is read only after ShowDialog returns.
            frmEmail dialog = new frmEmail();
            dialog.To = disptolist;
            dialog.Subject = dispsubject;
            dialog.ShowDialog();
            if (!dialog.OKClicked)
            {
                dialog.Close();
                return;
            }
            // Values come back from the dialog. An empty subject or message is replaced by the
            // default text, so the server always receives both.
            disptolist = dialog.To;
            dispsubject = dialog.Subject;
            if (string.IsNullOrEmpty(dispsubject)) dispsubject = dispdefsubject;
            dispmessage = dialog.Message;
            if (string.IsNullOrEmpty(dispmessage)) dispmessage = "Attached are the documents that have been retrieved from the DbArchive system.";
            // The dialog is closed on both the cancel path and the OK path.
            dialog.Close();


            // The base request names only the command, session and blob; the mail fields are added
            // next.
            url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "SVRMAIL" + 
                "&" + m_sidname + "=" + m_sidvalue +
                "&" + m_blobname + "=" + m_blobvalue;
                
            // With an empty To list the method ends silently: no request is sent and no warning is
            // shown.
            if (!string.IsNullOrEmpty(disptolist))
            {
                // Put the send parameters in the URL string
                url = url + "&" + "MAILADDR" +  "=" + URLEncodeData(disptolist);
                // The subject and message are URL-encoded like the address, so spaces, ampersands
                // or equals signs in the user's text do not split the query string.
                url = url + "&" + "MAILSUB" + "=" + URLEncodeData(dispsubject);
                url = url + "&" + "MAILMSG"  + "=" + URLEncodeData(dispmessage);

                // The full request URL, including the encoded address and message text, is written
                // to the log.
                LogMessage(url);
                //perform the email
                string strresult = DataTransport.ReadURLData(url, "Email", m_const_asc_name, ref strret);
                // A null result means the transport failed, and strret carries the text that is
                // shown. Otherwise IsServerProcessError inspects the server reply and ends the
                // method when it reports an error.
                if (strresult == null)
                {
                    MessageBox.Show(strret, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    if (IsServerProcessError(strresult, "Email"))
                        return;

                    LogMessage("Email server side complete");
                }
            }
        }

        /// <summary>
        /// Joins the downloaded fax pages into one multi-page TIFF with the TifMulti joiner. The
        /// TIFF path comes from GetTempFileName, using the blob value as both the file name and the
        /// DbWebQ subfolder. A null path means storage could not be written. Both that failure and
        /// any join exception are shown to the user, and the method returns false.
        /// </summary>
        private bool JoinFaxAttachments()
        {
            string fullpathcopy = FileHandler.GetTempFileName(m_blobvalue, ".tif", "DbWebQ\\" + m_blobvalue);
            if (fullpathcopy == null)
            {
                MessageBox.Show("Unable to write to file storage", "Join Fax Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            try
            {
                m_faxattachments.JoinTIFFImagesUsingTifMulti(fullpathcopy);
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Join Fax Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        
        /// <summary>
        /// General join used for email. Instead of showing errors, it returns false and puts the
        /// text in strerrmsg. busetifmulti selects the TifMulti joiner; otherwise JoinTIFFImages
        /// writes the output with CCITT Group 4 compression.
        /// </summary>
        private bool JoinAttachments(string blobvalue, ImageProcessor attachments, bool busetifmulti, ref string strerrmsg)
        {
            string fullpathcopy = FileHandler.GetTempFileName(blobvalue, ".tif", "DbWebQ\\" + blobvalue);
            
            if (fullpathcopy == null)
            {
                strerrmsg = "Unable to write to file storage";
                return false;
            }

            try
            {
                if (busetifmulti)
                    attachments.JoinTIFFImagesUsingTifMulti(fullpathcopy);
                else
                    attachments.JoinTIFFImages(fullpathcopy, EncoderValue.CompressionCCITT4);
                return true;
            }
            catch (Exception exc)
            {
                strerrmsg = exc.ToString();
                return false;
            }
        }

        /// <summary>
        /// Returns true for exactly three blob type values: TJPEG, JPEG and the value combining 257
        /// with the BT_CONTAINER flag. Every other type returns false.
        /// </summary>
        private bool IsJPEG()
        {
            if ( (m_blobtype == DbArchiveIF.TJPEG) || (m_blobtype == (int)(257u | DbArchiveIF.BT_CONTAINER)) || (m_blobtype == DbArchiveIF.JPEG))
                return true;
            return false;
        }
        /// <summary>
        /// Decides whether email attachments are merged into one TIFF. The checks run in order and
        /// the first match returns false: text blobs, PDF email mode, JPEG types, and multi-page
        /// TIFF email being turned off. For example, a TIFF blob with EmailToPDF off and
        /// EmailMultiPageTiffs on returns true.
        /// </summary>
        private bool EmailImageJoinEnabled()
        {
            if (m_blobtype == DbArchiveIF.TEXT)
                return false;
            else if (m_dbinisettings.EmailToPDF)//if we want to email in pdf format no need to join as will file a pdf message for each attached file
                return false;
            else if (IsJPEG())
                return false;
            else if (!m_dbinisettings.EmailMultiPageTiffs)//if we don't want to email multi page tiffs
                return false;
            else
                return true;
        }

        /// <summary>
        /// Sends the document through the local MAPI client. It prefills the recipients and
        /// subject, downloads the attachments, joins them when EmailImageJoinEnabled allows it,
        /// lists every file, and calls MailSend. It then optionally purges the temp folder and puts
        /// back the working directory it saved at the start.
        /// </summary>
        private void EmailClient(bool bselectedonly)
        {
            string strresdata = null;
            string disptolist = "";
            string dispsubject = "";
            string defsubject = "";
            string dispcont = "";
            string updatelist = ""; //define the updated address list
            string localpath = "";

            string retmsg = "";
            // The working directory is captured before any mail step and restored at the end. The
            // log lines before and after show whether the steps changed it.
            string curdir = Environment.CurrentDirectory;

            defsubject = "DbArchive Request :- Document ID" + m_blobvalue;
            dispsubject = defsubject;
            LogMessage("####### Emailing client side. #########");
            LogMessage("##########pre email Environment.CurrentDirectory= " + Environment.CurrentDirectory);
            LogMessage("##########pre email Directory.GetCurrentDirectory()= " + Directory.GetCurrentDirectory());
            
            // The arguments here are disptolist then updatelist, and a dialog is not shown on this
            // path.
            if (m_dbinisettings.EmailLookupEnabled)
            {
                strresdata = LookupExecute("MAILLOOKUP");
                GetLookedUpMail(strresdata, ref disptolist, ref updatelist, ref dispsubject);
            }

            // When no To address is available, the update list is used as the recipient instead.
            if (string.IsNullOrEmpty(disptolist))
            {
                if (!string.IsNullOrEmpty(updatelist))
                    disptolist = updatelist;
            }

            // Unlike EmailServer, this path restores the default subject when the lookup leaves it
            // empty.
            if (string.IsNullOrEmpty(dispsubject))
                dispsubject = defsubject;

            dispcont = "Attached are the documents that have been retrieved from the DbArchive system.";

            // The download methods report their own failures, so a false result simply ends the
            // send without a further message.
            if (DownloadEmailAttachments(bselectedonly) == false)
                return;
            // A failed join shows the error text from JoinAttachments and stops before MAPI is
            // called.
            if (EmailImageJoinEnabled())
            {
                if (JoinAttachments(m_blobvalue, m_emailattachments, m_dbinisettings.UseTifMulti, ref retmsg) == false)
                {
                    MessageBox.Show(retmsg, "Join Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            string attachments = "";
            // Builds a CRLF-terminated list of every attachment path. For example, the files a.tif
            // and b.tif produce "a.tif\r\nb.tif\r\n", and MailSend receives a count of 2.
            foreach (string file in m_emailattachments.FileNames)
            {
                attachments += file + "\r\n";
            }

            // This path is assembled from the temp path and the same "DbWebQ\\" plus blob value
            // folder name that is given to GetTempFileName.
            localpath = Path.GetTempPath() + "DbWebQ\\" + m_blobvalue;

            int res = MapiIf.MailSend(disptolist, updatelist, dispsubject, dispcont, attachments, m_emailattachments.FileNames.Count);
            // A user abort in the mail client counts as a normal outcome. Any other code apart
            // from success is shown as a number.
            if (res != MapiIf.SUCCESS_SUCCESS && res != MapiIf.USER_ABORT) 
                MessageBox.Show("Mapi error with code " + res, "Email", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            // The purge runs whenever DeletePostEmail is set, whatever MailSend returned.
            if (m_dbinisettings.DeletePostEmail)
                FileHandler.PurgeFolder(localpath);
            
            
            // Restoring the directory can throw, for example if the folder has gone, and such a
            // failure is ignored.
            try
            {
                Environment.CurrentDirectory = curdir;
            }
            catch
            {
            }
            
            LogMessage("##########post email Environment.CurrentDirectory= " + Environment.CurrentDirectory);
            LogMessage("##########post email Directory.GetCurrentDirectory()= " + Directory.GetCurrentDirectory());
        }

        /// <summary>
        /// Runs a MailSendClient on a new thread so the send does not block the caller, after
        /// setting DeleteFiles and Folder. Only exceptions raised while creating or starting the
        /// thread are caught here; anything thrown inside Send happens on the worker thread.
        /// </summary>
        void TryShellEmailProcess(string title, string name, string address, string subject, string message, string attachments, int count, string localpath)
        {
           
            try
            {
                MailSendClient send = new MailSendClient(title, name, address, subject, message, 
                attachments, count);
                send.DeleteFiles = m_dbinisettings.DeletePostEmail;
                send.Folder = localpath;
                Thread thread = new Thread(new ThreadStart(send.Send));
                thread.Start();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Failed to execute email client. " + exc.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// PDF email mode makes one GETBLOBCONVERT request with page index 1 and USAGE=PDF, and
        /// saves the reply as &lt;blob&gt;_1.pdf in the blob's temp folder. It uses m_pageidxname
        /// rather than the literal PAGEIDX used by printing.
        /// </summary>
        private bool DownloadAllEmailAttachsToPDF()
        {
            string fullpathcopy = "";
            string strmsg = "";
            string url = "";
            string extn = "";

            LogMessage("####### Emailing all document pages to PDF. #########");

            // Clears the attachment list before this download fills it.
            m_emailattachments.FileNames.Clear();

            extn = ".pdf";
            fullpathcopy = FileHandler.GetTempFileName(m_blobvalue + "_1", extn, "DbWebQ\\" + m_blobvalue);
            if (fullpathcopy == null)
            {
                MessageBox.Show("Unable to write to file storage", "Download Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            HttpWebResponse HTTPResp = null;
            Stream HTTPStream = null;
            StreamReader HTTPStreamReader = null;


            url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCONVERT" + 
                "&" + m_sidname + "=" + m_sidvalue +
                "&" + m_blobname + "=" + m_blobvalue +
                "&" + m_blobtypename + "=" + m_blobtypevalue +
                "&" + m_pageidxname + "=" + 1 +
                "&USAGE=PDF";
            LogMessage(url);
            if (DataTransport.DbHTTPOpenHttpRequest(url, ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg) == false)
            {
                LogMessage(strmsg);
                MessageBox.Show(strmsg, "Download Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            bool result = false;
            LogMessage("Email download request successful");
            // The request is closed whether or not the save succeeded, and the save result is
            // returned only afterwards.
            result = SaveEmailAttachment(HTTPStream, fullpathcopy);
                
            DataTransport.DbHTTPCloseHttpRequest(ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg);
            return result;
        }

        /// <summary>
        /// Downloads sides 1 to m_numsides inclusive in native format. The first failure stops the
        /// loop, and files already saved stay on disk.
        /// </summary>
        private bool DownloadAllEmailAttachsToNative()
        {
            LogMessage("####### Download all document pages to native format for emailing. #########");

            m_emailattachments.FileNames.Clear();

            for (int idx = 1; idx <= m_numsides; idx++)
            {
                if (DownloadEmailIndex(idx) == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Selects sides with the same duplex and front/back rule as printing, but saves them as
        /// email attachment files instead of queuing print references.
        /// </summary>
        private bool DownloadSelectedEmailAttachsToNative()
        {
            LogMessage("####### Download selected pages to native format for emailing. #########");

            m_emailattachments.FileNames.Clear();

            bool bfront = false;
            Page page = m_pages.GetPageBySidePosition(m_pagepos, ref bfront);
            if (page == null)
            {
                MessageBox.Show("Emailing unable to download documents", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (tbbtnViewDuplex.Checked)
            {
                if (DownloadEmailIndex(page.FrontPosition) == false)
                    return false;
                if (!string.IsNullOrEmpty(page.BackName))
                {
                    if (DownloadEmailIndex(page.BackPosition) == false)
                        return false;
                }
            }
            else
            {
                if (tbbtnFrontBack.Checked)
                {
                    if (string.IsNullOrEmpty(page.BackName))
                    {
                        MessageBox.Show("Emailing unable to download back page", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    if (DownloadEmailIndex(page.BackPosition) == false)
                        return false;
                }
                else
                {
                    if (DownloadEmailIndex(page.FrontPosition) == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Downloads one side by its 1-based index into &lt;blob&gt;_&lt;idx&gt; plus an extension
        /// chosen by blob type: .txt for text, .jpg for JPEG types, .tif otherwise. For example,
        /// blob 123, index 2 and a TIFF type give base name 123_2 with .tif in folder DbWebQ\123.
        /// </summary>
        private bool DownloadEmailIndex(int idx)
        {
            string fullpathcopy = "";
            string strmsg = "";
            string url = "";
            string emailextn = "";
            if (m_blobtype == DbArchiveIF.TEXT)
                emailextn = ".txt";
            else
            {
                if (IsJPEG())
                    emailextn = ".jpg";
                else
                    emailextn = ".tif";
            }
            fullpathcopy = FileHandler.GetTempFileName(m_blobvalue + "_" + idx.ToString(), emailextn, "DbWebQ\\" + m_blobvalue);
            if (fullpathcopy == null)
            {
                MessageBox.Show("Unable to write to file storage", "Download Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            HttpWebResponse HTTPResp = null;
            Stream HTTPStream = null;
            StreamReader HTTPStreamReader = null;


            url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCACHE" + 
                "&" + m_sidname + "=" + m_sidvalue +
                "&" + m_blobname + "=" + m_blobvalue +
                "&" + m_blobtypename + "=" + m_blobtypevalue +
                "&" + m_pageidxname + "=" + idx.ToString();
            LogMessage(url);
            // A failed open is logged and shown, and nothing is saved for this index.
            if (DataTransport.DbHTTPOpenHttpRequest(url, ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg) == false)
            {
                LogMessage(strmsg);
                MessageBox.Show(strmsg, "Download Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            bool result = false;
            LogMessage("Email download request successful");
            // The response stream is saved before the request is closed, because closing releases
            // the stream that SaveEmailAttachment reads.
            result = SaveEmailAttachment(HTTPStream, fullpathcopy);
            DataTransport.DbHTTPCloseHttpRequest(ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg);
            if (result == false)
                return false;
            return true;
        }

        /// <summary>
        /// In PDF mode every non-text blob is downloaded whole as a PDF, so bselectedonly has no
        /// effect there. Text blobs and native mode honour the selection.
        /// </summary>
        private bool DownloadEmailAttachments(bool bselectedonly)
        {
            bool res = false;

            if (m_dbinisettings.EmailToPDF && m_blobtype != DbArchiveIF.TEXT)
                res = DownloadAllEmailAttachsToPDF();
            else
            {
                if (bselectedonly)
                    res = DownloadSelectedEmailAttachsToNative();
                else
                    res = DownloadAllEmailAttachsToNative();
            }
            return res;
        }

        /// <summary>
        /// Writes the response stream to the file through m_emailattachments. Any exception is
        /// shown and turned into a false result.
        /// </summary>
        private bool SaveEmailAttachment(Stream HTTPStream, string filename)
        {
            try
            {
                m_emailattachments.SaveRawFile(HTTPStream, filename);
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Download Email Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Chooses between the current page's sides and all sides for a fax.
        /// </summary>
        private bool DownloadFaxAttachments(bool bselectedonly)
        {
            bool res = false;

            if (bselectedonly)
                res = DownloadSelectedFaxAttachments();
            else
                res = DownloadAllFaxAttachments();
            return res;
        }

        /// <summary>
        /// Uses the same side-selection rule as email, but only the first side requested is
        /// downloaded with conversion. In duplex view the back side is fetched without it.
        /// </summary>
        private bool DownloadSelectedFaxAttachments()
        {
            LogMessage("####### Download selected document pages to native format for faxing. #########");

            m_faxattachments.FileNames.Clear();

            bool bfront = false;
            Page page = m_pages.GetPageBySidePosition(m_pagepos, ref bfront);
            if (page == null)
            {
                MessageBox.Show("Faxing unable to download documents", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (tbbtnViewDuplex.Checked)
            {
                if (DownloadFaxAttachment(page.FrontPosition, true) == false)
                    return false;
                if (!string.IsNullOrEmpty(page.BackName))
                {
                    if (DownloadFaxAttachment(page.BackPosition, false) == false)
                        return false;
                }
            }
            else
            {
                if (tbbtnFrontBack.Checked)
                {
                    if (string.IsNullOrEmpty(page.BackName))
                    {
                        MessageBox.Show("Faxing unable to download back page", "DbWebQ Client", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    if (DownloadFaxAttachment(page.BackPosition, true) == false)
                        return false;
                }
                else
                {
                    if (DownloadFaxAttachment(page.FrontPosition, true) == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only side 1 is requested with conversion; sides 2 and later are fetched from the cache
        /// with USAGE=FAX.
        /// </summary>
        private bool DownloadAllFaxAttachments()
        {
            LogMessage("####### Download all document pages to native format for faxing. #########");

            m_faxattachments.FileNames.Clear();

            for (int idx = 1; idx <= m_numsides; idx++)
            {
                if (idx == 1)
                {
                    if (DownloadFaxAttachment(idx, true) == false)
                        return false;
                }
                else
                {
                    if (DownloadFaxAttachment(idx, false) == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Downloads one side for faxing into &lt;blob&gt;_&lt;idx&gt;.txt for text blobs or .tif
        /// for all other types, with JPEG given no separate extension. Text always uses plain
        /// GETBLOBCACHE. Images use GETBLOBCONVERT when bconvert is set and GETBLOBCACHE otherwise,
        /// both tagged USAGE=FAX.
        /// </summary>
        private bool DownloadFaxAttachment(int idx, bool bconvert)
        {
            string fullpathcopy = "";
            string strmsg = "";
            string url = "";
            string faxextn = "";
            if (m_blobtype == DbArchiveIF.TEXT)
                faxextn = ".txt";
            else
                faxextn = ".tif";
            fullpathcopy = FileHandler.GetTempFileName(m_blobvalue + "_" + idx.ToString(), faxextn, "DbWebQ\\" + m_blobvalue);
            if (fullpathcopy == null)
            {
                MessageBox.Show("Unable to write to file storage", "Download Fax Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            HttpWebResponse HTTPResp = null;
            Stream HTTPStream = null;
            StreamReader HTTPStreamReader = null;

            if (m_blobtype == DbArchiveIF.TEXT)
            {
                url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCACHE" + 
                    "&" + m_sidname + "=" + m_sidvalue +
                    "&" + m_blobname + "=" + m_blobvalue +
                    "&" + m_blobtypename + "=" + m_blobtypevalue +
                    "&" + m_pageidxname + "=" + idx.ToString();
            }
            else
            {
                if (bconvert)
                {
                    url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCONVERT" + 
                        "&" + m_sidname + "=" + m_sidvalue +
                        "&" + m_blobname + "=" + m_blobvalue +
                        "&" + m_blobtypename + "=" + m_blobtypevalue +
                        "&" + m_pageidxname + "=" + idx.ToString() +
                        "&USAGE=FAX";
                }
                else
                {
                    url = m_dbwebqhosturl + m_dbwebqurl + "?" + m_dbqcmdname + "=" + "GETBLOBCACHE" + 
                        "&" + m_sidname + "=" + m_sidvalue +
                        "&" + m_blobname + "=" + m_blobvalue +
                        "&" + m_blobtypename + "=" + m_blobtypevalue +
                        "&" + m_pageidxname + "=" + idx.ToString() +
                        "&USAGE=FAX";
                }
            }
            LogMessage(url);
            // An open failure is logged and shown, and the method returns false without creating a
            // file.
            if (DataTransport.DbHTTPOpenHttpRequest(url, ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg) == false)
            {
                LogMessage(strmsg);
                MessageBox.Show(strmsg, "Download Fax Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            bool result = false;
            LogMessage("Fax download request successful");
            // The request is closed after the save attempt, and the save result becomes the return
            // value.
            result = SaveFaxAttachment(HTTPStream, fullpathcopy);
            DataTransport.DbHTTPCloseHttpRequest(ref HTTPResp, ref HTTPStream, ref HTTPStreamReader, ref strmsg);
            return result;
        }

        /// <summary>
        /// Saves the stream through m_faxattachments, so fax files are kept apart from the email
        /// attachment collection. Exceptions are shown and become false.
        /// </summary>
        private bool SaveFaxAttachment(Stream HTTPStream, string filename)
        {
            try
            {
                m_faxattachments.SaveRawFile(HTTPStream, filename);
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Download Fax Attachments", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        /// <summary>
        /// Any casing of "SERVER" in EmailType selects the server path through ToUpper. Any other
        /// value selects the client path with all pages.
        /// </summary>
        private void EMailDocument()
        {
            if (m_dbinisettings.EmailType.ToUpper() == "SERVER")
                EmailServer();
            else
                EmailClient(false);
        }
    }
}
