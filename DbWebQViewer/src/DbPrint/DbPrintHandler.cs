/*
 * Prints a queue of entries as the pages of one print document: each entry is a local file or web
 * address printed as wrapped text or as a multi-frame image, or a string printed directly as text.
 * AddPrintRef, AddURLRef and AddStringPrintDirect append the entry to PrintRefs together with an
 * ExtraData record holding its queue position, job type and location code (1 local file, 2 web
 * address, 3 direct string). On each page request print_PrintPage reads the record for the current
 * entry and hands the page to one of three page printers. The page printers share m_refidx,
 * m_pageidx and m_textlineidx to resume across page events, and set HasMorePages until the queue
 * is done, then reset those indices to zero. Errors are shown in a message box when ShowError is
 * true and appended to LogFileName when it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Net;
using System.Windows.Forms;
using System.Globalization;

namespace DbPrint
{
    public class DbPrintHandler : PrintDocument
    {
        /// <summary>
        /// One record per queued entry, looked up by its QueueIndex rather than by list position;
        /// cleared only when an entry is added to an empty queue.
        /// </summary>
        private List<ExtraData> m_extrainfo = new List<ExtraData>();

        /// <summary>
        /// Queued entries: a path, an address or the raw text, depending on the matching record's
        /// Location. Replacing the list through PrintRefs leaves m_extrainfo as it is.
        /// </summary>
        private List<string> m_printrefs = new List<string>();
        /// <summary>
        /// Position of the entry being printed; it moves on only after the entry's last page.
        /// </summary>
        private int m_refidx = 0;
        /// <summary>
        /// Frame of the current image to print next; 0 means the next image page must load a new
        /// image.
        /// </summary>
        private int m_pageidx = 0;
        /// <summary>
        /// Frame count of m_image, set when the image is loaded and used to tell when the entry is
        /// finished.
        /// </summary>
        private int m_pagescount = 0;
        /// <summary>
        /// Decoded image of the current entry, kept across page events so each frame can be printed
        /// in turn; disposed before the next image is loaded and when the queue ends.
        /// </summary>
        private Image m_image = null;
        private FrameDimension m_framedimensions = null;
        /// <summary>
        /// Only affects the message box; logging still happens when a log file is set.
        /// </summary>
        private bool m_showerror = true;
        /// <summary>
        /// An empty name turns logging off.
        /// </summary>
        private string m_logfilename = "";

        /// <summary>
        /// Web response, stream and reader of a text entry; they are open only within the page
        /// event that builds that entry's lines.
        /// </summary>
        private HttpWebResponse m_webresp = null;
        private StreamReader m_streamreader = null;
        private Stream m_stream = null;

        // if lines are wrapped they are put here for later printing
        private ArrayList m_readlines = new ArrayList();
        /// <summary>
        /// Next line of m_readlines to print; 0 marks the start of an entry whose lines must be
        /// built first.
        /// </summary>
        private int m_textlineidx = 0;

        /// <summary>
        /// Line break that WordWrap splits on, after it has removed carriage returns.
        /// </summary>
        protected const string _newline = "\n";

        //C#
        public bool ShowError
        {
            get
            {
                return m_showerror;
            }
            set
            {
                m_showerror = value;
            }
        }

        //C#
        public string LogFileName
        {
            get
            {
                return m_logfilename;
            }
            set
            {
                m_logfilename = value;
            }
        }

        //C#
        public List<string> PrintRefs
        {
            get
            {
                return m_printrefs;
            }
            set
            {
                m_printrefs = value;
            }
        }

        //C#
        public DbPrintHandler()
            : base()
        {
            // Every page requested by Print goes to print_PrintPage, which decides which page
            // printer draws it.
            this.PrintPage += new PrintPageEventHandler(print_PrintPage);
        }

        //C#
        private void MessageAlert(string strmsg, string title)
        {
            // The message box depends on ShowError, but the message is logged whenever a log file
            // name is set.
            if (m_showerror) MessageBox.Show(strmsg, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            LogMessage(strmsg);
        }

        //C#
        public void AddPrintRef(string filename, int printjobtype)
        {
            // Starting a new queue drops records from an earlier one, so QueueIndex values restart
            // at 0 without duplicates that FindExtraData could match first.
            if (m_printrefs.Count == 0) m_extrainfo.Clear();

            ExtraData info = new ExtraData();

            // The new entry's index is the queue length before adding, e.g. 0 for the first entry,
            // and print_PrintPage later matches it against m_refidx.
            int iref = m_printrefs.Count;
            info.QueueIndex = iref;
            info.JobType = printjobtype;
            // Location 1 is opened as a local path by both the text and the image page printers.
            info.Location = 1;

            m_printrefs.Add(filename);
            m_extrainfo.Add(info);
        }

        //C#
        public void AddURLRef(string filename, int printjobtype)
        {
            if (m_printrefs.Count == 0) m_extrainfo.Clear();

            ExtraData info = new ExtraData();

            int iref = m_printrefs.Count;
            info.QueueIndex = iref;
            info.JobType = printjobtype;
            // Location 2 is fetched with an HTTP GET when the entry's first page is printed.
            info.Location = 2;

            m_printrefs.Add(filename);
            m_extrainfo.Add(info);
        }

        //C#
        public void AddStringPrintDirect(string strdata)
        {
            if (m_printrefs.Count == 0) m_extrainfo.Clear();

            ExtraData info = new ExtraData();

            int iref = m_printrefs.Count;
            info.QueueIndex = iref;
            // The text itself is queued; print_PrintPage sends location 3 to
            // print_PageFromStringDirect whatever the job type.
            info.JobType = 2;
            info.Location = 3;

            m_printrefs.Add(strdata);
            m_extrainfo.Add(info);
        }

        //C#
        private ExtraData FindExtraData(int index)
        {
            // The first matching record is used; with none, print_PrintPage falls back to job type
            // 1 and location 1.
            List<ExtraData> matches = m_extrainfo.FindAll(test => test.QueueIndex == index);

            if (matches.Count == 0) return null;
            else return matches[0];
        }

        //C#
        private void LogMessage(string message)
        {
            // Writes nothing when no log file name is set.
            if (!String.IsNullOrEmpty(m_logfilename)) LogMessage(m_logfilename, message);
        }

        //C#
        private void LogMessage(string filename, string message)
        {
            DateTime now = DateTime.Now;
            CultureInfo culture = null;
            try
            {
                // Timestamps are written in the en-GB day/month/year form, with another culture as
                // a fallback when that one cannot be created.
                culture = CultureInfo.CreateSpecificCulture("en-GB");
            }
            catch
            {
                culture = CultureInfo.CreateSpecificCulture("");
            }
            string timestamp = now.ToString("dd/MM/yyyy HH:mm:ss", culture);

            try
            {
                // Each entry is one line of timestamp, space, message and CRLF; any write failure
                // is caught and ignored, so logging does not interrupt printing.
                File.AppendAllText(filename, timestamp + " " + message + "\r\n");
            }
            catch (Exception)
            {
            }
        }

        //C#
        private bool DbHTTPOpenHttpRequest(string URIsend, ref HttpWebResponse HTTPResponse,
            ref Stream HTTPStream, ref StreamReader HTTPStreamReader, ref string strerrmsg)
        {
            try
            {
                // On success the caller holds the response, stream and reader and releases them
                // through DbHTTPCloseHttpRequest; on failure strerrmsg holds the status or
                // exception text.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(URIsend);
                httpWebRequest.Method = "GET";
                HTTPResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // Any status other than OK closes the response and returns false.
                if (HttpStatusCode.OK != HTTPResponse.StatusCode)
                {
                    strerrmsg = "HTTP Response error " + HTTPResponse.StatusCode;
                    HTTPResponse.Close();
                    return false;
                }

                HTTPStream = HTTPResponse.GetResponseStream();
                // The reader wraps the response stream, so text entries read the body line by
                // line.
                HTTPStreamReader = new StreamReader(HTTPStream);
                return true;
            }
            catch (Exception e)
            {
                strerrmsg = e.ToString();
                return false;
            }
        }

        //C#
        private bool DbHTTPCloseHttpRequest(ref HttpWebResponse HTTPResponse,
            ref Stream HTTPStream, ref StreamReader HTTPStreamReader, ref string strerrmsg)
        {
            try
            {
                // Closes reader, stream and response in that order, then nulls all three so a
                // later close does nothing.
                if (HTTPStreamReader != null) HTTPStreamReader.Close();
                if (HTTPStream != null) HTTPStream.Close();
                if (HTTPResponse != null) HTTPResponse.Close();
                HTTPStreamReader = null;
                HTTPStream = null;
                HTTPResponse = null;
                return true;
            }
            catch (Exception e)
            {
                strerrmsg = e.ToString();
                return false;
            }
        }

        //C#
        private string ReadURLAscii(Stream HTTPStream, string title, string strerrmsg)
        {
            int count = 0;
            int size = 2048;
            Byte[] buff = new Byte[size];
            string strread = "";
            string strbuff = "";

            try
            {
                while ((count = HTTPStream.Read(buff, 0, size)) > 0)
                {
                    strbuff = Encoding.ASCII.GetString(buff, 0, count);
                    strread += strbuff;
                }
                return strread;
            }
            catch (Exception e)
            {
                strerrmsg = e.ToString();
                return null;
            }
        }

        //C#
        private bool TryOpenStreamReader(string strref, int nlocation,
            ref HttpWebResponse webresp, ref StreamReader streamreader, ref Stream stream)
        {
            string strerrmsg = "";

            // Returns false only when a web address cannot be fetched. A local file that fails to
            // open is reported and leaves the reader null, so BuildReadLines leaves no lines.
            if (nlocation == 2)
            {
                LogMessage("Print to: " + strref);
                if (!DbHTTPOpenHttpRequest(strref, ref webresp, ref stream, ref streamreader, ref strerrmsg))
                {
                    MessageAlert(strerrmsg, "Print");
                    return false;
                }
            }
            else
            {
                try
                {
                    // The reader holds the file open until TryCloseStreamReader releases it.
                    streamreader = new StreamReader(strref);
                }
                catch (Exception e)
                {
                    MessageAlert(e.ToString(), "Print");
                }
            }
            return true;
        }

        //C#
        private bool TryCloseStreamReader(ref HttpWebResponse webresp,
            ref StreamReader streamreader, ref Stream stream)
        {
            string strerrmsg = "";

            bool blok = false;
            // A non-null response marks a web entry, so the HTTP close releases all three objects;
            // otherwise only the file reader is closed.
            if (webresp != null) blok = DbHTTPCloseHttpRequest(ref webresp, ref stream, ref streamreader, ref strerrmsg);
            else blok = CloseFileStreamReader(ref streamreader, ref stream);

            return blok;

        }

        //C#
        private bool CloseFileStreamReader(ref StreamReader streamreader, ref Stream stream)
        {
            // Reports success in every case; an error while closing is ignored.
            if (streamreader != null)
            {
                try
                {
                    streamreader.Close();
                    streamreader.Dispose();
                    streamreader = null;
                }
                catch
                {
                }
            }
            return true;
        }

        //C#
        private static RectangleF PrintBounds(PrintPageEventArgs e)
        {
            // The visible clip in the current (possibly rotated) coordinates. Mono's printer
            // graphics report it empty, so there the page bounds are taken through the inverse of
            // the current transform instead.
            RectangleF bounds = e.Graphics.VisibleClipBounds;
            if (!bounds.IsEmpty) return bounds;
            PointF[] corners = { new PointF(e.PageBounds.Left, e.PageBounds.Top), new PointF(e.PageBounds.Right, e.PageBounds.Bottom) };
            System.Drawing.Drawing2D.Matrix transform = e.Graphics.Transform;
            // Inverting the transform maps the device page corners into the current, possibly
            // rotated, coordinates; the min and max below reorder corners that a rotation swaps.
            transform.Invert();
            transform.TransformPoints(corners);
            return RectangleF.FromLTRB(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[0].Y, corners[1].Y),
                Math.Max(corners[0].X, corners[1].X), Math.Max(corners[0].Y, corners[1].Y));
        }
        //C#
        private static Rectangle TextBounds(PrintPageEventArgs e)
        {
            // The margins in the units text is drawn in. Mono's printer graphics (they report no
            // visible clip) draw text in points rather than in the hundredths of an inch of
            // MarginBounds, so there the margins are converted.
            Rectangle m = e.MarginBounds;
            if (!e.Graphics.VisibleClipBounds.IsEmpty) return m;
            // E.g. a margin of 100 hundredths of an inch becomes 72 points; integer division
            // truncates, so 25 becomes 18.
            return new Rectangle(m.X * 72 / 100, m.Y * 72 / 100, m.Width * 72 / 100, m.Height * 72 / 100);
        }
        //C#
        private bool CreateImageFromRef(string strref, int nlocation, ref Image image, ref FrameDimension framedimensions, ref int pagescount)
        {
            // Loads the entry into image, framedimensions and pagescount: web entries are fetched
            // and decoded here, local paths go through TryCreateImage. Every failure is shown and
            // logged and returns false.
            string strerrmsg = "";

            if (nlocation == 2)
            {
                HttpWebResponse webresp = null;
                Stream stream = null;
                StreamReader streamreader = null;

                LogMessage("Print to: " + strref);
                if (!DbHTTPOpenHttpRequest(strref, ref webresp, ref stream, ref streamreader, ref strerrmsg))
                {
                    MessageAlert(strerrmsg, "Print");
                    return false;
                }

                try
                {
                    // The image is decoded from a copy of the response, which it keeps as long as
                    // it lives. On failure the request is closed before returning.
                    MemoryStream copy = new MemoryStream();
                    stream.CopyTo(copy);
                    image = Image.FromStream(copy);
                }
                catch (Exception e)
                {
                    MessageAlert(e.ToString(), "Print");
                    DbHTTPCloseHttpRequest(ref webresp, ref stream, ref streamreader, ref strerrmsg);
                    return false;
                }

                // After a successful decode the request is closed before frame information is read
                // from the image.
                DbHTTPCloseHttpRequest(ref webresp, ref stream, ref streamreader, ref strerrmsg);

                // A failure to read the first frame dimension is reported but does not stop the
                // load; the frame count step below decides success.
                framedimensions = null;
                try
                {
                    framedimensions = new FrameDimension(
                        image.FrameDimensionsList[0]);
                }
                catch (Exception e)
                {
                    strerrmsg = string.Format(
                        "Unable to interpret file compression!\n\r{0}",
                        e.ToString());
                    MessageAlert(strerrmsg, "Print");
                }

                int numpages = 0;
                try
                {
                    numpages = image.GetFrameCount(framedimensions);
                }
                catch (Exception e)
                {
                    strerrmsg = string.Format(
                        "Unable to interpret file compression!\n\r{0}",
                        e.ToString());
                    MessageAlert(strerrmsg, "Print");
                    return false;
                }

                // A count of zero or less is rejected, since the page loop ends only when
                // m_pageidx, counting up from 0, equals m_pagescount.
                if (numpages <= 0)
                {
                    strerrmsg = "Unable to deduce number of image pages";
                    MessageAlert(strerrmsg, "Print");
                    return false;
                }
                else pagescount = numpages;
            }
            else
            {
                if (!TryCreateImage(strref, ref image, ref framedimensions, ref pagescount, ref strerrmsg))
                {
                    MessageAlert(strerrmsg, "Print");
                    return false;
                }
            }
            return true;
        }

        //C#
        private ArrayList WordWrap(string text, int width)
        {
            // Splits text at line feeds, then breaks each line longer than width characters at
            // whitespace through BreakLine, dropping whitespace at the start of each continuation.
            // A blank line between others yields one empty entry, e.g. "ab\n\ncd" with width 10
            // gives "ab", "", "cd"; an empty string gives an empty list.
            int pos, next;
            ArrayList lines = new ArrayList();

            // Parse each line of text
            text = text.Replace("\r", "");
            for (pos = 0; pos < text.Length; pos = next)
            {
                // Find end of line
                int eol = text.IndexOf(_newline, pos);

                if (eol == -1) next = eol = text.Length;
                else next = eol + _newline.Length;

                // Copy this line of text, breaking into smaller lines as needed
                if (eol > pos)
                {
                    do
                    {
                        int len = eol - pos;
                        // E.g. "hello world" with width 8: BreakLine returns 5, so "hello" is
                        // added, the space is skipped and "world" follows as the next line.
                        if (len > width) len = BreakLine(text, pos, width);
                        lines.Add(text.Substring(pos, len));

                        pos += len;

                        while (pos < eol && Char.IsWhiteSpace(text[pos])) pos++;

                    } while (eol > pos);
                }
                else
                {
                    //Empty string.
                    lines.Add("");
                }
            }
            return lines;
        }

        //C#
        private int BreakLine(string text, int pos, int max)
        {
            // Find last whitespace in line
            int i = max - 1;
            while (i >= 0 && !Char.IsWhiteSpace(text[pos + i])) i--;
            // Returns how many characters to take from pos: up to the end of the last word that
            // fits within max characters, without its trailing whitespace, or max itself when
            // those characters hold no whitespace, so an over-long word is cut at max.
            if (i < 0) return max;

            // Find start of whitespace
            while (i >= 0 && Char.IsWhiteSpace(text[pos + i])) i--;
            {
                return i + 1;
            }
        }

        //C#
        private void BuildReadLines(StreamReader streamreader, Font objfont, PrintPageEventArgs e)
        {
            // Rebuilds m_readlines from every line of the reader, each wrapped to as many
            // characters as fit across the text margins in the given font.
            string line = null;

            // A null reader leaves m_readlines empty.
            m_readlines.Clear();
            if (streamreader == null) return;

            Rectangle rectmargins;
            rectmargins = new Rectangle();
            rectmargins.X = TextBounds(e).Left;
            rectmargins.Y = TextBounds(e).Top;
            rectmargins.Height = TextBounds(e).Height;
            rectmargins.Width = TextBounds(e).Width;

            // The wrap width is a character count, so it depends on the font being measured here.
            int linelength = MaxChars(objfont, e, rectmargins);

            ArrayList wrapped;

            while ((line = streamreader.ReadLine()) != null)
            {
                wrapped = WordWrap(line, linelength);
                if (wrapped != null) m_readlines.AddRange(wrapped);
            }
        }

        //C#
        private int MaxChars(Font objfont, PrintPageEventArgs e, Rectangle rectmargins)
        {
            // Grows a string of X characters until it no longer fits the margin width and returns
            // one less than that string's length, e.g. 80 when 80 fit and 81 do not. Returns 0
            // when a single X is already too wide. Callers pass Courier New, whose characters all
            // have the same width.
            int count = 0;
            string line = "X";

            SizeF measure = e.Graphics.MeasureString(line, objfont);

            // if the line is already too big, forget it
            if (rectmargins.Width < measure.Width)
                return 0;

            while ((measure.Width < rectmargins.Width))
            {
                count++;

                line += "X";
                measure = e.Graphics.MeasureString(line, objfont);
            }
            return count;
        }

        //C#
        private void print_PrintPage(object sender, PrintPageEventArgs e)
        {
            // These defaults, an image job from a local file, apply when the queue is exhausted or
            // the record is missing; each page printer ends the document when m_refidx is past the
            // queue.
            int jobtype = 1;
            int location = 1;
            if (m_refidx < m_printrefs.Count )
            {
                ExtraData info = FindExtraData(m_refidx);
                if (info != null)
                {
                    jobtype = info.JobType;
                    location = info.Location;
                }
            }

            // Location 3 takes precedence over the job type; otherwise job type 2 prints as text
            // and any other value as an image.
            if (location == 3) print_PageFromStringDirect(sender, e);
            else
            {
                if (jobtype == 2) print_PageFromTextMedia(location, sender, e);
                else print_PageFromImageMedia(location, sender, e);
            }
        }

        //C#
        private void print_PageFromStringDirect(object sender, PrintPageEventArgs e)
        {
            float linesPerPage = 0;
            float yPos = 0;

            // A new font is made for each page event and disposed at its end.
            Font objfont = new Font("Courier New", 10);

            // An index past the queue, e.g. an empty queue, ends the document without drawing
            // anything.
            if (m_refidx >= m_printrefs.Count)
            {
                m_refidx = 0;
                m_textlineidx = 0;
                e.HasMorePages = false;
            }
            else
            {
                // new record - set it up
                if (m_textlineidx == 0)
                {
                    // build the m_readlines array, word wrapping as needed

                    m_readlines.Clear();

                    Rectangle rectmargins;
                    rectmargins = new Rectangle();
                    rectmargins.X = TextBounds(e).Left;
                    rectmargins.Y = TextBounds(e).Top;
                    rectmargins.Height = TextBounds(e).Height;
                    rectmargins.Width = TextBounds(e).Width;

                    int linelength = MaxChars(objfont, e, rectmargins);

                    string strline = m_printrefs[m_refidx];
                    // The stored text is split at line feeds and each piece is wrapped on its own,
                    // so its own line breaks are kept.
                    string[] strlinearray = strline.Split(new char[1] { '\n' });

                    ArrayList wrapped;

                    for (int i = 0; i < strlinearray.Length; i++)
                    {
                        // An empty character set makes TrimEnd remove trailing whitespace, which
                        // drops the carriage return of a CRLF break.
                        string line = strlinearray[i].TrimEnd(new char[0]);
                        wrapped = WordWrap(line, linelength);
                        if (wrapped != null) m_readlines.AddRange(wrapped);
                    }
                }

                float leftMargin = TextBounds(e).Left;
                float topMargin = TextBounds(e).Top;
                float printHeight = TextBounds(e).Height;
                float printWidth = TextBounds(e).Width;

                // Lines per page is the margin height over the font's line height, e.g. 900 / 15 =
                // 60; Convert.ToInt32 rounds to the nearest whole number, so 60.6 allows 61 lines.
                linesPerPage = printHeight / objfont.GetHeight(e.Graphics);

                int maxlines = m_textlineidx + Convert.ToInt32(linesPerPage);
                int endline;

                if (maxlines > m_readlines.Count) endline = m_readlines.Count;
                else endline = maxlines;

                int count = 0;
                while (m_textlineidx < endline)
                {
                    string line = (string)m_readlines[m_textlineidx];

                    // The vertical position counts lines on this page only, starting at the top
                    // margin.
                    yPos = topMargin + (count * objfont.GetHeight(e.Graphics));

                    StringFormat textformat = new StringFormat();
                    // One tab stop interval of 70 units is set, repeating across the line.
                    float[] tabs = { 70f };
                    textformat.SetTabStops(0f, tabs);

                    e.Graphics.DrawString(line, objfont, Brushes.Black, leftMargin, yPos, textformat);
                    textformat.Dispose();

                    m_textlineidx++;
                    count++;
                }

                // Once the entry's last line is printed, the next page starts the next entry with
                // a fresh line build.
                if (m_textlineidx >= m_readlines.Count)
                {
                    m_textlineidx = 0;
                    m_refidx++;
                }

                // Pages continue while entries remain; the next entry may be of another kind,
                // since print_PrintPage dispatches again on every page.
                if (m_refidx < m_printrefs.Count)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    // Indices are reset so the document can be printed again, and an image left
                    // from an earlier entry is released.
                    TryDisposeImage(m_image);
                    m_textlineidx = 0;
                    m_refidx = 0;
                    e.HasMorePages = false;
                }
            }
            // The font is disposed on every path of this method.
            objfont.Dispose();
        }

        //C#
        private void print_PageFromTextMedia(int nlocation, object sender, PrintPageEventArgs e)
        {
            float linesPerPage = 0;
            float yPos = 0;

            // A new font is made for each page event and disposed on each way out of this method.
            Font objfont = new Font("Courier New", 10);

            if (m_refidx >= m_printrefs.Count)
            {
                m_refidx = 0;
                m_textlineidx = 0;
                e.HasMorePages = false;
            }
            else
            {
                // new record - set it up
                if (m_textlineidx == 0)
                {
                    // The source is opened, read in full and closed within this one page event;
                    // later pages of the entry print from m_readlines.
                    if (!TryOpenStreamReader(m_printrefs[m_refidx], nlocation,
                        ref m_webresp, ref m_streamreader, ref m_stream))
                    {
                        // A failed web fetch ends the whole print run and resets the indices.
                        m_textlineidx = 0;
                        m_refidx = 0;
                        e.HasMorePages = false;
                        objfont.Dispose();
                        return;
                    }

                    // build the m_readlines array, word wrapping as needed
                    BuildReadLines(m_streamreader, objfont, e);

                    // Closed right after the lines are built, so no request or file stays open
                    // between page events.
                    TryCloseStreamReader(ref m_webresp, ref m_streamreader, ref m_stream);
                }

                float leftMargin = TextBounds(e).Left;
                float topMargin = TextBounds(e).Top;
                float printHeight = TextBounds(e).Height;
                float printWidth = TextBounds(e).Width;

                // Pagination and drawing follow print_PageFromStringDirect.
                linesPerPage = printHeight / objfont.GetHeight(e.Graphics);

                int maxlines = m_textlineidx + Convert.ToInt32(linesPerPage);
                int endline;

                if (maxlines > m_readlines.Count) endline = m_readlines.Count;
                else endline = maxlines;

                int count = 0;
                while (m_textlineidx < endline)
                {
                    string line = (string)m_readlines[m_textlineidx];

                    yPos = topMargin + (count * objfont.GetHeight(e.Graphics));

                    StringFormat textformat = new StringFormat();
                    float[] tabs = { 70f };
                    textformat.SetTabStops(0f, tabs);

                    e.Graphics.DrawString(line, objfont, Brushes.Black, leftMargin, yPos, textformat);
                    textformat.Dispose();

                    m_textlineidx++;
                    count++;
                }

                // After the entry's last line the next page starts the next entry with a fresh
                // open and build.
                if (m_textlineidx >= m_readlines.Count)
                {
                    m_textlineidx = 0;
                    m_refidx++;
                }

                if (m_refidx < m_printrefs.Count)
                {
                    e.HasMorePages = true;
                }
                else
                {
                    // The queue is done: any image left from an earlier entry is released and the
                    // indices are reset for the next print.
                    TryDisposeImage(m_image);
                    m_textlineidx = 0;
                    m_refidx = 0;
                    e.HasMorePages = false;
                }
            }
            objfont.Dispose();
        }

        //C#
        private void print_PageFromImageMedia(int nlocation, object sender, PrintPageEventArgs e)
        {
            string strerrmsg = "";
            Bitmap bitmap = null;
            bool isprintlandscape = false;
            bool isimagelandscape = false;

            // Past the end of the queue: release the image and finish.
            if (m_refidx >= m_printrefs.Count)
            {
                TryDisposeImage(m_image);
                m_pageidx = 0;
                m_refidx = 0;
                e.HasMorePages = false;
            }
            else
            {
                // new record - set it up
                if (m_pageidx == 0)
                {
                    // The previous entry's image is released before the next one is loaded into
                    // the shared fields.
                    TryDisposeImage(m_image);
                    // A load failure ends the document and resets the indices to 0.
                    if (!CreateImageFromRef(m_printrefs[m_refidx], nlocation,
                        ref m_image, ref m_framedimensions, ref m_pagescount))
                    {
                        m_pageidx = 0;
                        m_refidx = 0;
                        e.HasMorePages = false;
                        return;
                    }
                }

                // Copies frame m_pageidx into a new bitmap for this page; on every path that
                // reaches drawing the bitmap is disposed before the event returns.
                if (!TryCreateBitmap(m_image, ref bitmap, m_framedimensions, m_pageidx, ref strerrmsg))
                {
                    MessageAlert(strerrmsg, "Print");
                    m_pageidx = 0;
                    m_refidx = 0;
                    TryDisposeImage(m_image);
                    e.HasMorePages = false;
                    return;
                }


                // Both orientations compare width with height, so a square page or image counts as
                // portrait.
                if (PrintBounds(e).Width > PrintBounds(e).Height) isprintlandscape = true;
                if (bitmap.Size.Width > bitmap.Size.Height) isimagelandscape = true;

                try
                {
                    System.Drawing.Drawing2D.GraphicsState st = null;
                    if (isprintlandscape != isimagelandscape)
                    {
                        // The graphics state is saved before rotating by 90 degrees and restored
                        // after drawing, so later drawing on this page is not rotated.
                        st = e.Graphics.Save();
                        e.Graphics.RotateTransform(90);
                    }
                    // if image and page orientation differ the image is rotated.
                    e.Graphics.DrawImage(bitmap, PrintBounds(e));
                    if (st != null) e.Graphics.Restore(st);
                }
                catch (Exception errexception)
                {
                    MessageAlert(errexception.ToString(), "Print");
                    m_pageidx = 0;
                    m_refidx = 0;
                    e.HasMorePages = false;
                    TryDisposeImage(m_image);
                    TryDisposeBitmap(bitmap);
                    return;
                }

                // After the last frame, e.g. the third of a three-frame image, the next entry
                // begins and m_pageidx returns to 0 so a new image is loaded.
                m_pageidx++;
                if (m_pageidx == m_pagescount)
                {
                    m_pageidx = 0;
                    m_refidx++;
                }
                TryDisposeBitmap(bitmap);

                // Pages continue while entries remain; otherwise the image is released and the
                // indices reset.
                if (m_refidx < m_printrefs.Count) e.HasMorePages = true;
                else
                {
                    TryDisposeImage(m_image);
                    m_pageidx = 0;
                    m_refidx = 0;
                    e.HasMorePages = false;
                }
            }

        }

        //C#
        private void TryDisposeBitmap(Bitmap objin)
        {
            // A null bitmap is ignored, and any error while disposing is caught and ignored.
            if (objin == null) return;

            try
            {
                objin.Dispose();
            }
            catch
            {
                // no big deal ignore - objects will be clensed at UGC
            }
        }

        //C#
        private void TryDisposeImage(Image objin)
        {
            // A null image is ignored, and any error while disposing is caught and ignored.
            if (objin == null) return;

            try
            {
                objin.Dispose();
            }
            catch
            {
                // no big deal ignore - objects will be clensed at UGC
            }
        }

        //C#
        private bool TryCreateBitmap(Image image, ref Bitmap bitmap, FrameDimension framedimensions, int pageidx, ref string strerrmsg)
        {
            // Makes frame pageidx active on the shared image, then copies it, so the bitmap holds
            // only that frame; any failure returns false with the message in strerrmsg.
            try
            {
                image.SelectActiveFrame(framedimensions, pageidx);
            }
            catch (Exception e)
            {
                strerrmsg = string.Format(
                    "Unable to interpret file compression!\n\r{0}",
                    e.ToString());
                return false;
            }

            try
            {
                bitmap = new Bitmap(image);
            }
            catch (Exception e)
            {
                strerrmsg = string.Format(
                    "Unable to interpret file compression!\n\r{0}",
                    e.ToString());
                return false;
            }
            return true;
        }

        //C#
        private bool TryCreateImage(string filename, ref Image image, ref FrameDimension framedimensions, ref int pagescount, ref string strerrmsg)
        {
            try
            {
                // The same checks as the web branch of CreateImageFromRef, for a local path;
                // Image.FromFile keeps the file open while the image lives.
                image = Image.FromFile(filename);
            }
            catch (Exception e)
            {
                strerrmsg = string.Format(
                    "Unable to interpret file compression!\n\r{0}",
                    e.ToString());
                return false;
            }

            // A failure to read the frame dimension is not fatal here; the frame count step
            // decides success.
            framedimensions = null;
            try
            {
                framedimensions = new FrameDimension(
                    image.FrameDimensionsList[0]);
            }
            catch (Exception e)
            {
                strerrmsg = string.Format(
                    "Unable to interpret file compression!\n\r{0}",
                    e.ToString());
            }

            int numpages = 0;
            try
            {
                numpages = image.GetFrameCount(framedimensions);
            }
            catch (Exception e)
            {
                strerrmsg = string.Format(
                    "Unable to interpret file compression!\n\r{0}",
                    e.ToString());
                return false;
            }

            // Zero or fewer frames is rejected so the image page loop has a reachable end.
            if (numpages <= 0)
            {
                strerrmsg = "Unable to deduce number of image pages";
                return false;
            }
            else pagescount = numpages;

            return true;
        }
    }
}
