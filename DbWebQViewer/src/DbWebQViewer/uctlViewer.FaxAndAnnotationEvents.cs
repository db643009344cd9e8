/*
 * Handles the viewer's faxing, link navigation, server lookups and annotation events for
 * uctlViewer. Every server call builds a URL from the host, path, command name, session and blob
 * values and reads it through DataTransport. Each response then goes through IsServerProcessError,
 * which looks for the "**DBAERR**" tab-separated marker. The fax, lookup and annotation download
 * paths log the URL through MaskSessionId. Annotation events from either blob display are routed
 * to shared Viewer_* handlers, which find or create a DocumentAnnotation in m_annotations, flag
 * it, save and refresh the list view. The toolbar toggles keep the create and select buttons
 * consistent and then map their checked state onto each display's BandingMode.
 */
namespace DbWebQViewer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Windows.Forms;
    using DbArchiveLib;
    using DbImageViewer;
    using DbWebQCommon;
    using V1DocumentList;
    using Link = DbWebQCommon.Link;
    using DListBase = V1DocumentList.DListBase;
    using Page = V1DocumentList.Page;

    public partial class uctlViewer : UserControl
    {
        /// <summary>
        /// Pulls MAIL_NAME, MAIL_ADDRESS and MAIL_SUBJECT values out of lookup response data and
        /// writes them into the ref arguments. A ref argument is changed only when a non-empty
        /// value was found, so whatever the caller passed in acts as the default.
        /// </summary>
        private void GetLookedUpMail(string data, ref string name, ref string address, ref string subject)
        {
            string line = "";
            string header = "";
            string body = "";
            string lookedupsubject = null;
            string lookedupname = null;
            string lookedupaddress = null;
            // The data must split at a form feed into a header and a body; only the body is
            // scanned, and if the split fails every ref argument is left untouched.
            if (!DbArchiveLib.Common.Split(data, ref header, ref body, '\f'))
            {
                return;
            }
            string[] lines = body.Split(new char[] { '\n' });
            for (int index = 0; index < lines.Length; index++)
            {
                string rawline = lines[index];
                // Lines are split on '\n' and a trailing '\r' is trimmed, so both LF and CRLF
                // bodies give clean values.
                line = rawline.TrimEnd(new char[] { '\r' });
                string key = "";
                string value = "";
                // Each line is split at ':' into key and value, and keys are compared upper-cased,
                // so "mail_name" and "MAIL_NAME" match alike; lines that do not split are skipped.
                if (DbArchiveLib.Common.Split(line, ref key, ref value, ':'))
                {
                    if (key.ToUpper() == "MAIL_NAME")
                    {
                        // First occurrence wins: with "MAIL_NAME:Ann" followed by "MAIL_NAME:Bob",
                        // the name becomes "Ann".
                        if (lookedupname == null)
                        {
                            lookedupname = value;
                        }
                    }
                    else if (key.ToUpper() == "MAIL_ADDRESS")
                    {
                        if (lookedupaddress == null)
                        {
                            lookedupaddress = value;
                        }
                    }
                    else if (key.ToUpper() == "MAIL_SUBJECT")
                    {
                        if (lookedupsubject == null)
                        {
                            lookedupsubject = value;
                        }
                    }
                }
            }
            // If the first match for a key had an empty value, that slot is still taken, so later
            // lines for the same key are ignored and the caller's value stays.
            if (!string.IsNullOrEmpty(lookedupname))
            {
                name = lookedupname;
            }
            if (!string.IsNullOrEmpty(lookedupaddress))
            {
                address = lookedupaddress;
            }
            if (!string.IsNullOrEmpty(lookedupsubject))
            {
                subject = lookedupsubject;
            }
        }

        /// <summary>
        /// Works like GetLookedUpMail but reads CONTACT_NAME, FAX_NO, COMPANY and SUBJECT.
        /// FaxServer and FaxClient call it to pre-fill the fax fields, with the default subject
        /// already in place.
        /// </summary>
        private void GetLookedUpFax(string data, ref string name, ref string number, ref string company, ref string subject)
        {
            string line = "";
            string header = "";
            string body = "";
            string lookedupsubject = null;
            string lookedupname = null;
            string lookedupnumber = null;
            string lookedupcompany = null;
            // Only the body after the form feed is scanned; when the split fails, the name,
            // number, company and subject keep their incoming values.
            if (!DbArchiveLib.Common.Split(data, ref header, ref body, '\f'))
            {
                return;
            }
            string[] lines = body.Split(new char[] { '\n' });
            for (int index = 0; index < lines.Length; index++)
            {
                string rawline = lines[index];
                line = rawline.TrimEnd(new char[] { '\r' });
                string key = "";
                string value = "";
                if (DbArchiveLib.Common.Split(line, ref key, ref value, ':'))
                {
                    // Keys are matched upper-cased and the first value for each key is kept, so a
                    // body of "FAX_NO:111" then "FAX_NO:222" gives number "111".
                    if (key.ToUpper() == "CONTACT_NAME")
                    {
                        if (lookedupname == null)
                        {
                            lookedupname = value;
                        }
                    }
                    else if (key.ToUpper() == "FAX_NO")
                    {
                        if (lookedupnumber == null)
                        {
                            lookedupnumber = value;
                        }
                    }
                    else if (key.ToUpper() == "COMPANY")
                    {
                        if (lookedupcompany == null)
                        {
                            lookedupcompany = value;
                        }
                    }
                    else if (key.ToUpper() == "SUBJECT")
                    {
                        if (lookedupsubject == null)
                        {
                            lookedupsubject = value;
                        }
                    }
                }
            }
            // Empty results never overwrite, which lets the caller's "DbArchive Request :-
            // Document ID..." subject survive a lookup with no SUBJECT line.
            if (!string.IsNullOrEmpty(lookedupname))
            {
                name = lookedupname;
            }
            if (!string.IsNullOrEmpty(lookedupnumber))
            {
                number = lookedupnumber;
            }
            if (!string.IsNullOrEmpty(lookedupcompany))
            {
                company = lookedupcompany;
            }
            if (!string.IsNullOrEmpty(lookedupsubject))
            {
                subject = lookedupsubject;
            }
        }

        private void BasicWriteTextMode(string FileName)
        {
            try
            {
                if (!File.Exists(FileName))
                {
                    using (StreamWriter writer = File.CreateText(FileName))
                    {
                        writer.WriteLine("Hello");
                        writer.WriteLine("And");
                        writer.WriteLine("Welcome");
                    }
                }
            }
            catch (IOException e)
            {
                MessageBox.Show(e.ToString(), "I/O Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception exception)
            {
                Console.WriteLine("The process failed: {0}", exception.ToString());
                MessageBox.Show(exception.ToString(), "Genaral Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.wbBlobDisplay1.Navigate("d:\\dblogingrant.doc");
        }

        private void tbbtnLinkNavigate_Click(object sender, EventArgs e)
        {
            this.LinkNavigate();
        }

        /// <summary>
        /// Runs a server-side lookup command such as "FAXLOOKUP" and returns the raw response text,
        /// or null when there is nothing usable.
        /// </summary>
        private string LookupExecute(string strcommand)
        {
            string name = "";
            string msg = "";
            // With no tags there is nothing to send, so the method returns null without showing
            // any message.
            if (this.m_tags.Names.Count == 0)
            {
                return null;
            }
            // The current tag names and values are appended as a prebuilt query fragment after the
            // command, session and blob parameters.
            string tagspart = this.m_tags.TagsToURLPart();
            name = this.m_dbwebqhosturl + this.m_dbwebqurl + "?" + this.m_dbqcmdname + "=" + strcommand + "&" + this.m_sidname + "=" + this.m_sidvalue + "&" + this.m_blobname + "=" + this.m_blobvalue + "&" + tagspart;
            // The URL is logged with the session value masked, so the log never holds the live
            // session id.
            this.LogMessage(this.MaskSessionId(name));
            string data = DataTransport.ReadURLData(name, "Lookup", this.m_dbinisettings.HTMLCharSet, ref msg);
            // An empty or null transport result is treated as a failure, and the transport's
            // message is shown to the user.
            if (string.IsNullOrEmpty(data))
            {
                MessageBox.Show(msg, "Lookup", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return null;
            }
            // A response carrying the server error marker has already been shown by
            // IsServerProcessError, so only null is returned here.
            if (this.IsServerProcessError(data, "Lookup"))
            {
                return null;
            }
            this.LogMessage("Lookup successfully executed");
            return data;
        }

        /// <summary>
        /// Replaces the exact "sidname=sidvalue" pair in a URL with "sidname=***" for logging. For
        /// example, "...&amp;SID=ab12&amp;..." becomes "...&amp;SID=***&amp;..." when m_sidname is
        /// "SID". A null or empty URL or session value returns the input unchanged.
        /// </summary>
        private string MaskSessionId(string url)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(this.m_sidvalue))
            {
                return url;
            }
            return url.Replace(this.m_sidname + "=" + this.m_sidvalue, this.m_sidname + "=***");
        }

        /// <summary>
        /// Returns true and shows the server's message when the response starts with the
        /// "**DBAERR**" marker. Callers stop their operation on true, because the user has already
        /// been told why.
        /// </summary>
        private bool IsServerProcessError(string data, string title)
        {
            string msg = "";
            if (this.IsErrorStatus(data, "**DBAERR**", ref msg))
            {
                this.LogMessage(msg);
                MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the input at a tab and compares the part before it with strid, ignoring case. On
        /// a match the part after the tab, trimmed, goes to strmsg; for example "**DBAERR**\t
        /// Session expired " gives "Session expired". strmsg is left unchanged when there is no
        /// match.
        /// </summary>
        private bool IsErrorStatus(string strin, string strid, ref string strmsg)
        {
            string name = "";
            string msg = "";
            if (DbArchiveLib.Common.Split(strin, ref name, ref msg, '\t'))
            {
                if (name.ToUpper() == strid.ToUpper())
                {
                    strmsg = msg.Trim();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens, in a browser process, a search for the documents that the selected link points
        /// to. The search matches the link's target field against the value of its source tag in
        /// the current document.
        /// </summary>
        private void LinkNavigate()
        {
            string name = "";
            if (this.m_links.DocumentLinks.Count == 0)
            {
                return;
            }
            // The combo box and m_links.DocumentLinks are indexed in parallel, so both must be
            // non-empty and the selected index must fall inside the link list.
            if (this.tbcbLinks.Items.Count == 0)
            {
                return;
            }
            int selectedIndex = this.tbcbLinks.SelectedIndex;
            if (selectedIndex < 0 || this.tbcbLinks.SelectedIndex > (this.m_links.DocumentLinks.Count - 1))
            {
                return;
            }
            Link link = this.m_links.DocumentLinks[selectedIndex];
            string tagvalue = "";
            // TagIndexSource picks a value from m_tags.Values; an index past the end is reported
            // as bad link data instead of throwing.
            if (link.TagIndexSource > (this.m_tags.Values.Count - 1))
            {
                MessageBox.Show("Unexpected errror, illegal link data supplied", "Navigate to Link", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Only the tag value is URL-encoded; the other parts are inserted as they are.
            tagvalue = this.URLEncodeData(this.m_tags.Values[link.TagIndexSource]);
            // Builds a single equality search: S0F is the target field index, S0O=EQ the operator
            // and S0V the encoded source value. The page index is set to 1, so results open on the
            // first page.
            name = string.Concat(new object[] { 
                this.m_dbwebqhosturl, this.m_dbwebqurl, "?", this.m_dbqcmdname, "=", this.m_dbqcmdsearchvalue, "&", this.m_docidname, "=", link.DocumentTypeNameTarget, "&", this.m_sidname, 
                "=", this.m_sidvalue, "&S0F=", link.TagIndexTarget, "&S0O=EQ&S0V=", tagvalue, "&", this.m_pageidxname, "=1"
             });
            // The view-to-PDF parameter is added only when a value is configured.
            if (!string.IsNullOrEmpty(this.m_viewtopdfvalue))
            {
                name = name + "&" + this.m_viewtopdfname + "=" + this.m_viewtopdfvalue;
            }
            try
            {
                // The whole URL is passed as one quoted argument, and embedded double quotes
                // become %22 so they cannot end the quoting early.
                ProcessStartInfo startinfo = new ProcessStartInfo()
                {
                    FileName = "iexplore.exe",
                    Arguments = "\"" + name.Replace("\"", "%22") + "\""
                };
                Process process = new Process()
                {
                    EnableRaisingEvents = false,
                    StartInfo = startinfo
                };
                process.Start();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString(), "Navigate to Link", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Percent-encodes every character except ASCII letters and digits, using its code in
        /// upper-case hex. For example, space (0x20) becomes "%20", '&amp;' becomes "%26" and "a b"
        /// becomes "a%20b".
        /// </summary>
        private string DbURLEncode(string strin)
        {
            StringBuilder builder = new StringBuilder();
            string str = strin;
            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                bool isalphanumeric = ((ch >= '0') && (ch <= '9')) || ((ch >= 'A') && (ch <= 'Z')) || ((ch >= 'a') && (ch <= 'z'));
                if (isalphanumeric)
                {
                    builder.Append(ch);
                }
                else if ((ch == '\n') || (ch == '\r'))
                {
                    builder.Append("%0" + ((int) ch).ToString("X"));
                }
                else
                {
                    builder.Append("%" + ((int) ch).ToString("X"));
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sends the current document as a fax from the server. It pre-fills a dialog from an
        /// optional lookup, collects the recipient details, and issues an SVRFAX request that
        /// carries them as encoded parameters.
        /// </summary>
        private void FaxServer()
        {
            string msg = "";
            string url = "";
            string lookupdata = null;
            string name = "";
            string number = "";
            string company = "";
            string subject = "";
            string message = "";
            string defaultsubject = "DbArchive Request :- Document ID" + this.m_blobvalue;
            subject = defaultsubject;
            // When the lookup is disabled, the dialog opens with empty fields and the default
            // subject.
            if (this.m_dbinisettings.FaxLookupEnabled)
            {
                lookupdata = this.LookupExecute("FAXLOOKUP");
                this.GetLookedUpFax(lookupdata, ref name, ref number, ref company, ref subject);
            }
            frmFax fax = new frmFax();
            fax.FaxName = name;
            fax.FaxNumber = number;
            fax.Company = company;
            fax.Subject = subject;
            // The dialog is disposed explicitly on both paths because it is not wrapped in a using
            // block.
            fax.ShowDialog();
            // Cancelling the dialog ends the operation before any request is built.
            if (!fax.OKClicked)
            {
                fax.Dispose();
                return;
            }
            name = fax.FaxName;
            number = fax.FaxNumber;
            company = fax.Company;
            subject = fax.Subject;
            // A subject or message that the user cleared is replaced with the default text, so the
            // server always receives both.
            if (string.IsNullOrEmpty(subject))
            {
                subject = defaultsubject;
            }
            message = fax.Message;
            if (string.IsNullOrEmpty(message))
            {
                message = "Attached are the documents that have been retrieved from the DbArchive system.";
            }
            fax.Dispose();
            url = ((this.m_dbwebqhosturl + this.m_dbwebqurl) + "?" + this.m_dbqcmdname + "=SVRFAX&" + this.m_sidname + "=" + this.m_sidvalue) + "&" + this.m_blobname + "=" + this.m_blobvalue;
            // Without both a name and a number no request is sent; this return is silent, with no
            // message to the user.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(number))
            {
                return;
            }
            // Each user-entered field is URL-encoded on its own, so characters such as '&' in a
            // company name cannot break up the query.
            url = url + "&FAXNAME=" + this.URLEncodeData(name);
            url = url + "&FAXNO=" + this.URLEncodeData(number);
            url = url + "&FAXCO=" + this.URLEncodeData(company);
            url = url + "&FAXSUB=" + this.URLEncodeData(subject);
            url = url + "&FAXMSG=" + this.URLEncodeData(message);
            this.LogMessage(this.MaskSessionId(url));
            // This request reads the response with m_const_asc_name as the character set, whereas
            // the lookup and annotation calls use the configured HTML character set.
            string response = DataTransport.ReadURLData(url, "Fax", m_const_asc_name, ref msg);
            // Only a null response counts as a transport failure here; an empty one goes on to the
            // error-marker check.
            if (response == null)
            {
                MessageBox.Show(msg, "Fax", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (this.IsServerProcessError(response, "Fax"))
            {
                return;
            }
            this.LogMessage("Fax server side complete");
        }

        /// <summary>
        /// Faxes from this machine: it downloads the attachments and writes a request file listing
        /// them. It then starts the fax program named in the registry on a background thread.
        /// selectedonly is passed to the download step.
        /// </summary>
        private void FaxClient(bool selectedonly)
        {
            string lookupdata = null;
            string name = "";
            string number = "";
            string company = "";
            string subject = "";
            bool downloaded = false;
            this.LogMessage("####### Faxing client side. #########");
            string defaultsubject = "DbArchive Request :- Document ID" + this.m_blobvalue;
            subject = defaultsubject;
            // The lookup only pre-fills values; unlike FaxServer, no dialog follows, so looked-up
            // or default values go straight into the request file.
            if (this.m_dbinisettings.FaxLookupEnabled)
            {
                lookupdata = this.LookupExecute("FAXLOOKUP");
                this.GetLookedUpFax(lookupdata, ref name, ref number, ref company, ref subject);
            }
            if (string.IsNullOrEmpty(subject))
            {
                subject = defaultsubject;
            }
            // Attachments are downloaded before the type check; a failed download stops the fax
            // for every type.
            downloaded = this.DownloadFaxAttachments(selectedonly);
            if (this.m_blobtype != DbArchiveIF.TEXT)
            {
                // For non-text documents the blob is converted to display format before checking
                // the download result, and the attachments are then joined; a failed join stops
                // the fax.
                this.ConvertBLOBToDisplayFormat();
                if (!downloaded)
                {
                    return;
                }
                if (!this.JoinFaxAttachments())
                {
                    return;
                }
            }
            else if (!downloaded)
            {
                return;
            }
            // The fax program path is read from the current user's registry settings; an empty
            // setting means no fax program is configured, and the user is told.
            string faxexecutable = QuaneRo.RegEdit.GetSetting("HKEY_CURRENT_USER\\SOFTWARE\\VB and VBA Program Settings\\dbclient\\general", "fax_executable_path", "");
            if (string.IsNullOrEmpty(faxexecutable))
            {
                MessageBox.Show("Cannot find faxing application. Unable to send fax.", "Fax", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The request file goes into a per-document temp subfolder keyed by the blob value,
            // alongside the attachments.
            string filename = FileHandler.GetTempFileName("req", ".tmp", "DbWebQ\\" + this.m_blobvalue);
            if (!this.GenerateRequestFile(filename, this.m_faxattachments.FileNames, name, number, company, subject))
            {
                return;
            }
            // The same per-document folder, with a trailing backslash, is handed to the fax client
            // so it can delete files there afterwards when DeletePostFax is set.
            string folder = (Path.GetTempPath() + "DbWebQ\\" + this.m_blobvalue) + @"\";
            // The old fax client takes "RQ:path" unquoted; the newer one receives the whole
            // "RQ:path" quoted so paths with spaces stay one argument.
            if (this.m_dbinisettings.OldFaxClient)
            {
                this.TryShellFaxProcess("Fax Document", faxexecutable, "RQ:" + filename, folder);
            }
            else
            {
                this.TryShellFaxProcess("Fax Document", faxexecutable, "\"RQ:" + filename + "\"", folder);
            }
        }

        /// <summary>
        /// Starts the fax program through a FaxSendClient whose Send runs on a new thread, so the
        /// viewer stays responsive while faxing.
        /// </summary>
        private void TryShellFaxProcess(string title, string appname, string arguments, string localpath)
        {
            try
            {
                FaxSendClient client = new FaxSendClient(title, appname, arguments) {
                    DeleteFiles = this.m_dbinisettings.DeletePostFax,
                    Folder = localpath
                };
                // The try block only covers creating and starting the thread; an exception thrown
                // inside Send happens on the worker thread and is not caught here.
                Thread thread = new Thread(new ThreadStart(client.Send));
                thread.Start();
            }
            catch (Exception exception)
            {
                MessageBox.Show("Failed to execute DbFax Client. " + exception.ToString(), title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Writes the plain-text request file that the fax program reads, and returns false after
        /// logging and telling the user if anything fails.
        /// </summary>
        private bool GenerateRequestFile(string filename, List<string> attachments, string faxname, string faxnumber, string company, string subject)
        {
            try
            {
                using (StreamWriter writer = File.CreateText(filename))
                {
                    // Layout: "REQ:DbQuery", ":Fax DbArchive Files", then one-letter-prefixed
                    // fields: c name, n number, b company, a subject, then "hzzz". For example,
                    // name "Ann" and number "555" give lines "cAnn" and "n555".
                    writer.WriteLine("REQ:DbQuery");
                    writer.WriteLine(":Fax DbArchive Files");
                    if (!string.IsNullOrEmpty(faxname))
                    {
                        writer.WriteLine("c" + faxname);
                    }
                    if (!string.IsNullOrEmpty(faxnumber))
                    {
                        writer.WriteLine("n" + faxnumber);
                    }
                    if (!string.IsNullOrEmpty(company))
                    {
                        writer.WriteLine("b" + company);
                    }
                    // The subject line is always written, with a fixed default text when the
                    // subject is empty; empty name, number and company lines are simply left out.
                    if (!string.IsNullOrEmpty(subject))
                    {
                        writer.WriteLine("a" + subject);
                    }
                    else
                    {
                        writer.WriteLine("aDbArchive Files as Requested");
                    }
                    writer.WriteLine("hzzz");
                    // Each attachment path gets its own "+" line, and "###" closes the file.
                    foreach (string attachment in attachments)
                    {
                        writer.WriteLine("+" + attachment);
                    }
                    writer.WriteLine("###");
                    // Returning inside the using block still disposes the writer first, so the
                    // file is flushed and closed before the fax program reads it.
                    return true;
                }
            }
            catch (Exception exception)
            {
                this.LogMessage("Request file failed " + exception.ToString());
                MessageBox.Show("Unable to create fax request file", "Fax", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// Fetches the document's annotations from the server once, using the GETANNOTATIONS
        /// command, and loads them into m_annotations.
        /// </summary>
        private void DownloadAnnotations()
        {
            string msg = "";
            string url = "";
            if (!this.AnnotationsEnabled())
            {
                return;
            }
            // Once a download has succeeded, later calls do nothing, so toggling display on and
            // off does not fetch the data again.
            if (this.m_annotationsdownloaded)
            {
                return;
            }
            url = ((this.m_dbwebqhosturl + this.m_dbwebqurl) + "?" + this.m_dbqcmdname + "=GETANNOTATIONS&" + this.m_sidname + "=" + this.m_sidvalue) + "&" + this.m_blobname + "=" + this.m_blobvalue;
            this.LogMessage(this.MaskSessionId(url));
            string data = DataTransport.ReadURLData(url, "Download Annotations", this.m_dbinisettings.HTMLCharSet, ref msg);
            if (string.IsNullOrEmpty(data))
            {
                MessageBox.Show(msg, "Download Annotations", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (this.IsServerProcessError(data, "Download Annotations"))
            {
                return;
            }
            this.LogMessage("Annotations Downloaded");
            // The flag is set only after a successful load, so a failed or error response leaves
            // it false and the next call tries again.
            this.m_annotations.LoadAnnotations(data);
            this.m_annotationsdownloaded = true;
        }

        /// <summary>
        /// Returns the session value with its first ten characters removed. For example, a
        /// 14-character session value gives its last 4 characters. A session value of ten
        /// characters or fewer gives "!UNATTAINED".
        /// </summary>
        private string GetUserName()
        {
            string str = "";
            if (this.m_sidvalue.Length > 10)
            {
                str = this.m_sidvalue.Substring(10);
            }
            if (string.IsNullOrEmpty(str))
            {
                str = "!UNATTAINED";
            }
            return str;
        }

        private void dbBlobDisplay1_AnnotationDeleted(Annotation annot, int annotidx)
        {
            this.Viewer_AnnotationDeleted(annot, annotidx);
        }

        private void dbBlobDisplay2_AnnotationDeleted(Annotation annot, int annotidx)
        {
            this.Viewer_AnnotationDeleted(annot, annotidx);
        }

        /// <summary>
        /// Both displays report deletions here. An annotation that m_annotations does not track is
        /// ignored.
        /// </summary>
        private void Viewer_AnnotationDeleted(Annotation annot, int annotidx)
        {
            Console.WriteLine("uctlImageViewer1_AnnotationDeleted on " + annot.Name);
            DocumentAnnotation annotation = this.m_annotations.FindByGraphicalData(annot);
            if (annotation == null)
            {
                return;
            }
            annotation.IsDirty = true;
            // The record stays in the list but is flagged deleted and dirty, so SaveAnnotations
            // can carry the deletion through.
            annotation.IsDeleted = true;
            this.SaveAnnotations();
            this.RefreshVisibleAnnotListView();
        }

        private void dbBlobDisplay1_AnnotationEdited(Annotation annot, int annotidx)
        {
            this.Viewer_AnnotationEdited(annot, annotidx);
        }

        private void dbBlobDisplay2_AnnotationEdited(Annotation annot, int annotidx)
        {
            this.Viewer_AnnotationEdited(annot, annotidx);
        }

        /// <summary>
        /// Marks the matching tracked annotation dirty and saves at once, so each edit is saved as
        /// soon as it happens.
        /// </summary>
        private void Viewer_AnnotationEdited(Annotation annot, int annotidx)
        {
            Console.WriteLine("???????????????? uctlImageViewer1_AnnotationEdited on " + annot.Name);
            DocumentAnnotation annotation = this.m_annotations.FindByGraphicalData(annot);
            if (annotation == null)
            {
                return;
            }
            annotation.IsDirty = true;
            this.SaveAnnotations();
            this.RefreshVisibleAnnotListView();
        }

        /// <summary>
        /// Records that the user drew a zoom region on the first display, so that display's zoom is
        /// kept; the second display has its own flag.
        /// </summary>
        private void dbBlobDisplay1_ZoomRegionDrawn()
        {
            this.m_v1preservezoom = true;
        }

        private void dbBlobDisplay2_ZoomRegionDrawn()
        {
            this.m_v2preservezoom = true;
        }

        /// <summary>
        /// Works out which page a new annotation on the first display belongs to. It uses the
        /// page's back position when that page has a back side and the front/back toggle is on, and
        /// its front position otherwise.
        /// </summary>
        private void dbBlobDisplay1_AnnotationCreated(Annotation annot, int annotidx)
        {
            int pageidx = this.m_pagepos;
            bool pagejoined = false;
            Page pageBySidePosition = this.m_pages.GetPageBySidePosition(this.m_pagepos, ref pagejoined);
            if (!string.IsNullOrEmpty(pageBySidePosition.BackName) && this.tbbtnFrontBack.Checked)
            {
                pageidx = pageBySidePosition.BackPosition;
            }
            else
            {
                pageidx = pageBySidePosition.FrontPosition;
            }
            this.Viewer_AnnotationCreated(annot, annotidx, pageidx);
        }

        /// <summary>
        /// The second display uses the duplex toggle. When the page has no back side or duplex is
        /// off, the annotation keeps m_pagepos as its page index instead of the page's front
        /// position.
        /// </summary>
        private void dbBlobDisplay2_AnnotationCreated(Annotation annot, int annotidx)
        {
            int pageidx = this.m_pagepos;
            bool pagejoined = false;
            Page pageBySidePosition = this.m_pages.GetPageBySidePosition(this.m_pagepos, ref pagejoined);
            if (!string.IsNullOrEmpty(pageBySidePosition.BackName) && this.tbbtnViewDuplex.Checked)
            {
                pageidx = pageBySidePosition.BackPosition;
            }
            this.Viewer_AnnotationCreated(annot, annotidx, pageidx);
        }

        /// <summary>
        /// Turns a shape drawn on a display into a new DocumentAnnotation on the given page. It
        /// stamps font, date, time and user, marks it new and dirty, then saves and refreshes the
        /// list.
        /// </summary>
        private void Viewer_AnnotationCreated(Annotation annot, int annotidx, int npageidx)
        {
            Console.WriteLine("????????????????   uctlImageViewer1_AnnotationCreated on " + annot.Name);
            DocumentAnnotation annotation = new DocumentAnnotation();
            annotation.GraphicalData = annot;
            annotation.PageIdx = npageidx;
            (annotation.GraphicalData as Annotation).FontName = "Arial";
            (annotation.GraphicalData as Annotation).FontSize = this.m_dbinisettings.AnnotationsFontSize;
            DateTime now = DateTime.Now;
            // The record's Date is always kept in GB form; only the graphic's displayed date is
            // changed to US form when the locale is "US".
            annotation.Date = Globals.DateLocaleToGB(now.ToShortDateString());
            if (!string.IsNullOrEmpty(this.m_locale) && (this.m_locale.ToUpper() == "US"))
            {
                string str = annotation.Date;
                Globals.DateGBToUS(annotation.Date, ref str);
                (annotation.GraphicalData as Annotation).Date = str;
            }
            else
            {
                (annotation.GraphicalData as Annotation).Date = annotation.Date;
            }
            (annotation.GraphicalData as Annotation).UserData = this.GetUserName();
            // Time is stored as seconds since midnight: 14:05:09 gives 14*3600 + 5*60 + 9 = 50709.
            // The graphic shows the long time string instead.
            annotation.Time = ((((now.Hour * 0xe10) + (now.Minute * 60)) + now.Second)).ToString();
            (annotation.GraphicalData as Annotation).Time = now.ToLongTimeString();
            // The annotation is added before it is flagged and saved, so SaveAnnotations sees it
            // in m_annotations.
            this.m_annotations.Annotations.Add(annotation);
            annotation.IsDirty = true;
            annotation.IsNew = true;
            this.SaveAnnotations();
            this.RefreshVisibleAnnotListView();
        }

        /// <summary>
        /// Toggles annotation display. The toolbar and banding mode are refreshed first, then
        /// annotations are downloaded if needed. Downloading must come before drawing on the
        /// current page and refreshing the text list, or those steps would have no data.
        /// </summary>
        private void tbbtnDisplayAnnotations_Click(object sender, EventArgs e)
        {
            this.tbbtnDisplayAnnotations.Checked = !this.tbbtnDisplayAnnotations.Checked;
            this.SetAnnotationToolbarButtons();
            this.SetAnnotationMode();
            this.DownloadAnnotations();
            this.CorrectionIllegal();
            this.DisplayGraphicalAnnotations(this.m_pagepos);
            this.SetAnnotationTextListControls(true);
            this.RefreshVisibleAnnotListView();
        }

        /// <summary>
        /// Annotations are available only when all four permission bits 0x20, 0x40, 0x80 and 0x100
        /// are set in m_perms. For example, 0x1E0 passes, while 0x160 fails because 0x80 is clear.
        /// </summary>
        private bool AnnotationsEnabled()
        {
            return (((this.m_perms & 0x20) > 0) && ((this.m_perms & 0x40) > 0)) && (((this.m_perms & 0x80) > 0) && ((this.m_perms & 0x100) > 0));
        }

        /// <summary>
        /// Text documents and image documents use different button sets, chosen by blob type.
        /// </summary>
        private void SetAnnotationToolbarButtons()
        {
            if (this.m_blobtype == DbArchiveIF.TEXT)
            {
                this.SetAnnotationToolbarButtonsTextViewer();
            }
            else
            {
                this.SetAnnotationToolbarButtonsImageViewer();
            }
        }

        /// <summary>
        /// In the text viewer, the select and table buttons are always hidden. Creating needs
        /// display to be on, and turning display off also unchecks create.
        /// </summary>
        private void SetAnnotationToolbarButtonsTextViewer()
        {
            this.tbbtnSelectAnnotation.Visible = false;
            this.tbbtnAnnotationTable.Visible = false;
            if (!this.AnnotationsEnabled())
            {
                this.toolStripSeparator7.Visible = false;
                this.tbbtnCreateAnnotation.Visible = false;
                this.tbbtnDisplayAnnotations.Visible = false;
            }
            else
            {
                this.toolStripSeparator7.Visible = true;
                this.tbbtnCreateAnnotation.Visible = true;
                this.tbbtnDisplayAnnotations.Visible = true;
                if (!this.tbbtnDisplayAnnotations.Checked)
                {
                    this.tbbtnCreateAnnotation.Enabled = false;
                    this.tbbtnCreateAnnotation.Checked = false;
                }
                else
                {
                    this.tbbtnCreateAnnotation.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Has three states: without permission every annotation button is hidden; outside
        /// graphical mode only create and display can be enabled; in graphical mode create, select
        /// and table follow the display toggle.
        /// </summary>
        private void SetAnnotationToolbarButtonsImageViewer()
        {
            if (!this.AnnotationsEnabled())
            {
                this.toolStripSeparator7.Visible = false;
                this.tbbtnCreateAnnotation.Visible = false;
                this.tbbtnDisplayAnnotations.Visible = false;
                this.tbbtnSelectAnnotation.Visible = false;
                this.tbbtnAnnotationTable.Visible = false;
            }
            else if (!this.GraphicalAnnotationsMode())
            {
                this.toolStripSeparator7.Visible = true;
                this.tbbtnCreateAnnotation.Visible = true;
                this.tbbtnDisplayAnnotations.Visible = true;
                this.tbbtnSelectAnnotation.Visible = true;
                this.tbbtnAnnotationTable.Visible = true;
                // Create is enabled only while display is checked.
                this.tbbtnCreateAnnotation.Enabled = this.tbbtnDisplayAnnotations.Checked;
                this.tbbtnDisplayAnnotations.Enabled = true;
                this.tbbtnSelectAnnotation.Enabled = false;
                this.tbbtnAnnotationTable.Enabled = false;
            }
            else
            {
                this.toolStripSeparator7.Visible = true;
                this.tbbtnCreateAnnotation.Visible = true;
                this.tbbtnDisplayAnnotations.Visible = true;
                this.tbbtnSelectAnnotation.Visible = true;
                this.tbbtnAnnotationTable.Visible = true;
                // Turning display off also unchecks create, select and table, so no stale editing
                // mode stays active while annotations are hidden.
                if (!this.tbbtnDisplayAnnotations.Checked)
                {
                    this.tbbtnCreateAnnotation.Enabled = false;
                    this.tbbtnSelectAnnotation.Enabled = false;
                    this.tbbtnAnnotationTable.Enabled = false;
                    this.tbbtnCreateAnnotation.Checked = false;
                    this.tbbtnSelectAnnotation.Checked = false;
                    this.tbbtnAnnotationTable.Checked = false;
                }
                else
                {
                    this.tbbtnCreateAnnotation.Enabled = true;
                    this.tbbtnSelectAnnotation.Enabled = true;
                    this.tbbtnAnnotationTable.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Maps the toolbar state onto each display that exists: select and create give ADDEDIT,
        /// select alone gives EDITONLY, and anything else gives ZOOM.
        /// </summary>
        private void SetAnnotationMode()
        {
            if (this.dbBlobDisplay1 != null)
            {
                if (this.tbbtnSelectAnnotation.Checked && this.tbbtnCreateAnnotation.Checked)
                {
                    this.dbBlobDisplay1.BandingMode = uctlImageViewer.BandingEnums.ADDEDIT;
                }
                else if (this.tbbtnSelectAnnotation.Checked && !this.tbbtnCreateAnnotation.Checked)
                {
                    this.dbBlobDisplay1.BandingMode = uctlImageViewer.BandingEnums.EDITONLY;
                }
                else
                {
                    this.dbBlobDisplay1.BandingMode = uctlImageViewer.BandingEnums.ZOOM;
                }
            }
            if (this.dbBlobDisplay2 != null)
            {
                if (this.tbbtnSelectAnnotation.Checked && this.tbbtnCreateAnnotation.Checked)
                {
                    this.dbBlobDisplay2.BandingMode = uctlImageViewer.BandingEnums.ADDEDIT;
                }
                else if (this.tbbtnSelectAnnotation.Checked && !this.tbbtnCreateAnnotation.Checked)
                {
                    this.dbBlobDisplay2.BandingMode = uctlImageViewer.BandingEnums.EDITONLY;
                }
                else
                {
                    this.dbBlobDisplay2.BandingMode = uctlImageViewer.BandingEnums.ZOOM;
                }
            }
        }

        /// <summary>
        /// Toggles selection mode; turning select off also turns create off, which keeps the rule
        /// that create implies select.
        /// </summary>
        private void tbbtnSelectAnnotation_Click(object sender, EventArgs e)
        {
            this.tbbtnSelectAnnotation.Checked = !this.tbbtnSelectAnnotation.Checked;
            if (!this.tbbtnSelectAnnotation.Checked)
            {
                this.tbbtnCreateAnnotation.Checked = false;
            }
            this.SetAnnotationToolbarButtons();
            this.SetAnnotationMode();
        }

        /// <summary>
        /// Outside graphical mode, create prompts for a text note at once. In graphical mode it
        /// toggles drawing, and checking create also checks select, so the banding mode becomes
        /// ADDEDIT.
        /// </summary>
        private void tbbtnCreateAnnotation_Click(object sender, EventArgs e)
        {
            if (!this.GraphicalAnnotationsMode())
            {
                this.CreateAnnotation();
                return;
            }
            this.tbbtnCreateAnnotation.Checked = !this.tbbtnCreateAnnotation.Checked;
            if (this.tbbtnCreateAnnotation.Checked)
            {
                this.tbbtnSelectAnnotation.Checked = true;
            }
            this.SetAnnotationToolbarButtons();
            this.SetAnnotationMode();
        }

        /// <summary>
        /// Creates a text-only note from an input prompt, adds it as a new dirty annotation and
        /// selects it in the list. A cancelled prompt or empty text creates nothing.
        /// </summary>
        private void CreateAnnotation()
        {
            string str = "";
            if (InputBox("Note", "Enter Text", ref str) != DialogResult.OK)
            {
                return;
            }
            if (str == "")
            {
                return;
            }
            DocumentAnnotation annotation = new DocumentAnnotation();
            annotation.GraphicalData = new Annotation();
            // Notes always go on page 1 with a fixed 800x600 box at the origin, black on yellow,
            // and annotation Type 3.
            annotation.PageIdx = 1;
            (annotation.GraphicalData as Annotation).Text = str;
            (annotation.GraphicalData as Annotation).Left = 0;
            (annotation.GraphicalData as Annotation).Top = 0;
            (annotation.GraphicalData as Annotation).Width = 800;
            (annotation.GraphicalData as Annotation).Height = 600;
            (annotation.GraphicalData as Annotation).ForeColor = Color.Black;
            (annotation.GraphicalData as Annotation).BackColor = Color.Yellow;
            (annotation.GraphicalData as Annotation).Type = 3;
            (annotation.GraphicalData as Annotation).FontName = "Arial";
            (annotation.GraphicalData as Annotation).FontSize = this.m_dbinisettings.AnnotationsFontSize;
            DateTime now = DateTime.Now;
            annotation.Date = Globals.DateLocaleToGB(now.ToShortDateString());
            if (!string.IsNullOrEmpty(this.m_locale) && (this.m_locale.ToUpper() == "US"))
            {
                string usdate = annotation.Date;
                Globals.DateGBToUS(annotation.Date, ref usdate);
                (annotation.GraphicalData as Annotation).Date = usdate;
            }
            else
            {
                (annotation.GraphicalData as Annotation).Date = annotation.Date;
            }
            (annotation.GraphicalData as Annotation).UserData = this.GetUserName();
            annotation.Time = ((((now.Hour * 0xe10) + (now.Minute * 60)) + now.Second)).ToString();
            (annotation.GraphicalData as Annotation).Time = now.ToLongTimeString();
            this.m_annotations.Annotations.Add(annotation);
            annotation.IsDirty = true;
            annotation.IsNew = true;
            this.SaveAnnotations();
            this.RefreshVisibleAnnotListView();
            // The index of the last row is taken after the refresh and that row is selected.
            int num = this.lvAnnotations.Items.Count - 1;
            // Focusing the list is attempted in an empty catch so that a focus failure does not
            // stop the row from being selected.
            try
            {
                this.ActiveControl = this.lvAnnotations;
            }
            catch
            {
            }
            this.SelectAnnotationInLv(num);
        }

        /// <summary>
        /// Builds a modal prompt with a label, a text box and OK/Cancel buttons, and returns the
        /// button the user chose. value is always overwritten with the box's text, even on Cancel,
        /// so callers must check the result.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox box = new TextBox();
            Button button = new Button();
            Button button2 = new Button();
            form.Text = title;
            label.Text = promptText;
            box.Text = value;
            button.Text = "OK";
            button2.Text = "Cancel";
            button.DialogResult = DialogResult.OK;
            button2.DialogResult = DialogResult.Cancel;
            // Layout in pixels: the label sits at (9,20) and the text box at (12,36) with width
            // 372; the buttons are 75x23 at x 228 and 309, y 72, in a 396x107 client area.
            label.SetBounds(9, 20, 0x174, 13);
            box.SetBounds(12, 0x24, 0x174, 0x14);
            button.SetBounds(0xe4, 0x48, 0x4b, 0x17);
            button2.SetBounds(0x135, 0x48, 0x4b, 0x17);
            label.AutoSize = true;
            box.Anchor |= AnchorStyles.Right;
            button.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            button2.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            form.ClientSize = new Size(0x18c, 0x6b);
            form.Controls.AddRange(new Control[] { label, box, button, button2 });
            // The width is recomputed from the auto-sized label: the larger of 300 and the label's
            // right edge plus 10, so long prompts widen the form.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter acts as OK and Escape as Cancel.
            form.AcceptButton = button;
            form.CancelButton = button2;
            DialogResult result = form.ShowDialog();
            // The text is read before Dispose, because the box is disposed along with the form.
            value = box.Text;
            form.Dispose();
            return result;
        }
    }
}
