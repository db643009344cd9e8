/*
 * Fetches one archived BLOB from a DbArchive connection into the temp "DbQuery" cache folder and
 * tracks its pages. GetContainer must run first. It stores the connection and BLOB number, asks
 * the server for the BLOB type, and lets Common.EvaluateBLOBViewing decide whether server-side
 * conversion and a downloaded document list apply. It then picks an extension and MIME type and
 * fills the page list, either from a downloaded ".dl" file or by default. GetBlobPage downloads
 * single sides on demand under unique names and records each file on its Page. Purge or PurgeEx
 * delete those files and empty the list. Failures return false or null and leave the reason in
 * LastErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Runtime.InteropServices;

namespace DbArchiveLib
{
    public class BlobContainer
    {
        /// <summary>
        /// BLOB type code from the server. GetContainer sets it, and the code compares it with
        /// DbArchiveIF constants and with raw codes such as 1, 2, 4, 12 and 1000 or more.
        /// </summary>
        private int m_type = 0;
        /// <summary>
        /// GetContainer overwrites this and m_mime with SetMimeType's result. Both become empty for
        /// type codes that SetMimeType has no branch for.
        /// </summary>
        private string m_fileextension = ".tif";
        private string m_mime = "";
        private string m_lasterrormessage = "";
        /// <summary>
        /// Native connection handle. GetContainer stores it, and every DbArchiveIF call in this
        /// class passes it.
        /// </summary>
        private int m_connection = 0;
        /// <summary>
        /// Page list holder, created in the constructor and never reassigned, so Pages, SidesCount
        /// and the purges can use it without a null check.
        /// </summary>
        private DListBase m_DList;
        /// <summary>
        /// Local path of the downloaded ".dl" document list. It is null when none was downloaded
        /// and again after a purge.
        /// </summary>
        private string m_documentlistfilename = null;
        /// <summary>
        /// BLOB number from the last GetContainer. The position-only GetBlobPage overload uses it,
        /// and the purges use it to name the marker and cache files.
        /// </summary>
        private int m_blob = 0;
 

        public string DocumentListFileName
        {
            get { return m_documentlistfilename; }
            set { m_documentlistfilename = value; }
        }
        public string LastErrorMessage
        {
            get { return m_lasterrormessage; }
        }
        public int Connection
        {
            get { return m_connection; }
            set { m_connection = value; }
        }
        public string FileExtension
        {
            get { return m_fileextension; }
            set { m_fileextension = value; }
        }
        public string Mime
        {
            get { return m_mime; }
            set { m_mime = value; }
        }
        public int Type
        {
            get { return m_type; }
            set { m_type = value; }
        }      
        /// <summary>
        /// Reads and replaces the list inside m_DList directly. The purges clear it in place, so a
        /// caller holding the list sees it emptied.
        /// </summary>
        public List<Page> Pages
        {
            get { return m_DList.Pages; }
            set { m_DList.Pages = value; }
        }     
        /// <summary>
        /// Comes from DListBase. GetBlobPage uses it as the upper bound for a side position.
        /// </summary>
        public int SidesCount
        {
            get { return m_DList.GetSidesCount(); }
        }

        public BlobContainer()
        {
            m_DList = new DListBase();
        }
        ~BlobContainer()
        {
        }
        /// <summary>
        /// Downloads the container's document list into the cache folder as "&lt;blob&gt;.dl" and
        /// loads its pages into m_DList. The path is stored before loading, so it is set even when
        /// LoadPages fails. Returns false with LastErrorMessage set at the first failing step.
        /// </summary>
        private bool GetDocumentList(int blob)
        {
            string fname = "";
            int nret = 0;
            string error = "";

            fname = GetFileName(blob, null, ".dl");
            if (fname == null)
            {
                m_lasterrormessage = "Get document list, failed to create folder for " + fname;
                return false;
            }
            // A result of zero or less from the download counts as failure.
            nret = GetDLFile(blob, fname);
            if (nret <= 0)
            {
                m_lasterrormessage = "Get document list, failed to download to " + fname;
                return false;
            }
            m_documentlistfilename = fname;
            if (!m_DList.LoadPages(fname, ref error))
            {
                m_lasterrormessage = "Get document list. " + error;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Passes the native result through unchanged so that GetDocumentList can test it.
        /// </summary>
        private int GetDLFile(int blob, string localname)
        {
            int nret = 0;

            nret = DbArchiveIF.DbCSGetContainerEntry(m_connection, blob, localname, 1);
            return nret;
        }
        /// <summary>
        /// Builds "&lt;temp&gt;DbQuery\&lt;blob&gt;&lt;postfix&gt;&lt;extn&gt;" and makes sure the
        /// folder exists. For example, blob 42 with postfix "_3" and extn ".tif" gives
        /// "...\DbQuery\42_3.tif", and a null postfix gives "42.tif". Returns null only when
        /// checking or creating the folder throws.
        /// </summary>
        private string GetFileName(int blob, string postfix, string extn)
        {
            string cachefolderpath = Path.GetTempPath() + "DbQuery";
            string fname = null;

            if (postfix == null)
                fname = cachefolderpath + "\\" + blob + extn;
            else
                fname = cachefolderpath + "\\" + blob + postfix + extn;
            try
            {
                if (!Directory.Exists(cachefolderpath)) Directory.CreateDirectory(cachefolderpath);
                return fname;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Downloads one page or the whole BLOB into localname, choosing first by usage and then by
        /// type. Image types go through DbCSGetConvertedBLOBPage with a target format. HTML, XML,
        /// TEXT, PDF and codes of 1000 or more are fetched unconverted by DbCSGetBLOB. The native
        /// result is returned; GetBlobPage treats -1 as an error and 0 as an empty file.
        /// </summary>
        private int GetBlobFile(int blob, int type, string localname, int pos, int colour, int usage)
        {
            int nret = 0;
            int nversion = 0;

            if (usage == 0) // viewing
            {
                // The TIFF types and any unlisted code below 1000 get format 2. JPEG types stay
                // JPEG and type 12 becomes PNG.
                if (type == DbArchiveIF.TIFF || type == DbArchiveIF.TTIFF || type == DbArchiveIF.CTIFF)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
                else if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_JPEG);
                else if (type == 12)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_PNG);
                else if (type == DbArchiveIF.HTML || type == DbArchiveIF.XML || type == DbArchiveIF.TEXT || type == DbArchiveIF.PDF)
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else if (type >= 1000) // mime type supporting download 
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
            }
            else if (usage == 3) //printing
            {
                if (type == DbArchiveIF.TIFF || type == DbArchiveIF.TTIFF || type == DbArchiveIF.CTIFF)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
                else if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)
                {
                    // Only colour 1 keeps JPEG; any other colour value is printed through format
                    // 2.
                    if (colour == 1)
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_JPEG);
                    else
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
                }
                else if (type == 12)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_PNG);
                else if (type == DbArchiveIF.HTML || type == DbArchiveIF.XML || type == DbArchiveIF.TEXT || type == DbArchiveIF.PDF)
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else if (type >= 1000) // mime type supporting download 
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
            }
            else if (usage == 2) // processing
                nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_TIFF_CCITTFAX4);
            else
            {
                // The raw codes 2 and 4 are handled with the TIFF constants. Servers reporting
                // version 259 or above get the optimised CCITT fax 4 format, and others get plain
                // CCITT fax 4.
                if (type == DbArchiveIF.TIFF || type == 4 || type == DbArchiveIF.CTIFF || type == DbArchiveIF.TTIFF || type == 2)
                {
                    nversion = DbArchiveIF.DbCSServerVersion(m_connection);
                    if (nversion >= 259)
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_OPTIMISED_TIFF_CCITTFAX4);
                    else
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_TIFF_CCITTFAX4);
                }
                else if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)
                {
                    // Colour 1 keeps JPEG. Otherwise the page goes to optimised CCITT fax 4
                    // whatever the server version.
                    if (colour == 1)
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_JPEG);
                    else
                        nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_OPTIMISED_TIFF_CCITTFAX4);
                }
                else if (type == 12)
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, (int)DbArchiveIF.FIFMT.FIF_PNG);
                else if (type == DbArchiveIF.HTML || type == DbArchiveIF.XML || type == DbArchiveIF.TEXT || type == DbArchiveIF.PDF)
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else if (type >= 1000) // mime type supporting download 
                    nret = DbArchiveIF.DbCSGetBLOB(m_connection, blob, localname);
                else
                    nret = DbArchiveIF.DbCSGetConvertedBLOBPage(m_connection, blob, localname, pos, 2);
            }
            return nret;
        }

        /// <summary>
        /// Uses the BLOB stored by GetContainer, so GetContainer must have run.
        /// </summary>
        public Page GetBlobPage(int type, string extn, int pos, ref bool isbackpage)
        {
            return GetBlobPage(m_blob, type, extn, pos, ref isbackpage);
        }

        /// <summary>
        /// Returns the Page that holds side pos, downloading that side only when the Page has no
        /// file recorded for it yet. isbackpage tells the caller which side pos fell on. After a
        /// download the path is stored on the matching side and a marker named from "~" and the
        /// BLOB number is created. Returns null with LastErrorMessage set for a bad position, a
        /// folder failure, an unknown side or a failed download.
        /// </summary>
        public Page GetBlobPage(int blob, int type, string extn, int pos, ref bool isbackpage)
        {
            string fname = "";
            Page objpage;
            int nret = 0;
            bool bexist = false;
            string sname;
            int nsides;

            // Positions 0 through SidesCount inclusive pass this check. GetPageBySidePosition then
            // decides whether the side exists.
            nsides = SidesCount;
            if (pos < 0 || pos > nsides)
            {
                m_lasterrormessage = "Illgal blob container index.";
                return null;
            }

            int rep = 0;
            // Finds the first name not on disk. For blob 42, pos 3 and ".tif" it tries "42_3.tif",
            // then "42_3(1).tif", "42_3(2).tif" and so on, so no existing cache file is
            // overwritten.
            while(true)
            {
                if (rep == 0)
                    fname = GetFileName(blob, "_" + pos.ToString(), extn);
                else
                    fname = GetFileName(blob, "_" + pos.ToString() + "(" + rep + ")", extn);

                // A null name means the folder could not be created. The loop stops and the check
                // below reports it.
                if (fname == null)
                {
                    break;
                }

                if (!File.Exists(fname))
                    break;

                rep++;
            }

            if (fname == null)
            {
                m_lasterrormessage = "Get blob page, failed to create folder for " + fname;
                return null;
            }

            objpage = m_DList.GetPageBySidePosition(pos, ref isbackpage);
            if (objpage == null)
            {
                m_lasterrormessage = "Invalid blob page selection criteria.";
                return null;
            }
            // A side that already has a file is served from the cache, and the free name found
            // above goes unused.
            if (isbackpage) sname = objpage.BackFileName; else sname = objpage.FrontFileName;
            bexist = (sname != null);
            if (bexist) return objpage;
            // Colour 0 and usage 0 select the viewing branch of GetBlobFile.
            nret = GetBlobFile(blob, type, fname, pos, 0, 0);
            if (nret <= 0)
            {
                if (nret == -1) m_lasterrormessage = "Error occurred accessing BLOB page.";
                else if (nret == 0) m_lasterrormessage = "Empty file retrieved as a result of accessing BLOB page.";
                return null;
            }
            if (isbackpage) objpage.BackFileName = fname; else objpage.FrontFileName = fname;
            // The marker is written only after a successful download, and WriteSigFile's result
            // and error text are not checked. PurgeUnusedCache later looks for "~"-prefixed names
            // to find BLOBs whose files remain.
            string sigfilename = FileHandler.GetTempFileName("~" + blob.ToString(), "", "DbQuery");

            string error = "";
            WriteSigFile(sigfilename, ref error);

            return objpage;
        }
        /// <summary>
        /// Creates or truncates FileName as an empty file; nothing is written into it. Any
        /// exception becomes false, with the message in err.
        /// </summary>
        private bool WriteSigFile(string FileName, ref string err)
        {
            try
            {
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(FileName))
                {

                }

                return true;
            }
            catch (Exception ex)
            {
                err = "DbArchive document deposit tags file create error\n" + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Prepares this object for one BLOB and must precede GetBlobPage, Pages and the purges.
        /// The connection is stored before GetBlobType because that call reads m_connection. For
        /// types that need conversion, ConvertBlob's result is the page count: -1 means an error
        /// and 0 means no pages. Other types count as one page.
        /// </summary>
        public bool GetContainer(int connection, int blob)
        {
            bool bviewer_client_side = false;
            bool blistprocess = false;
            bool mimerequest = false;
            int nviewer = 0;
            int ndocumentpages = 0;
            bool bret = false;
            bool bret2 = false;
            Page objpage = null;
            bool isbackpage = false;
            string extn = "";
            string mime = "";

            m_blob = blob;
            m_connection = connection;
            m_type = GetBlobType(blob);

            // An unknown type code fails here, before anything is converted or downloaded.
            bret = Common.EvaluateBLOBViewing(m_type, ref bviewer_client_side, ref blistprocess, ref mimerequest, ref nviewer);
            if (!bret)
            {
                m_lasterrormessage = "Unrecognised BLOB type value";
                return false;
            }

            if (bviewer_client_side)
            {
                // Rotation, colour and usage of 0 request the viewing conversion.
                ndocumentpages = ConvertBlob(blob, m_type, 0, 0, 0);
                if (ndocumentpages <= 0)
                {
                    if (ndocumentpages == -1) m_lasterrormessage = "Error occurred during BLOB conversion, check DbArchive configuration.";
                    if (ndocumentpages == 0) m_lasterrormessage = "No pages detected after BLOB conversion, check DbArchive configuration.";
                    return false;
                }
            }
            else ndocumentpages = 1;
            // SetMimeType sets LastErrorMessage itself when it fails.
            bret2 = SetMimeType(m_type, ref extn, ref mime, false, 0);
            if (!bret2)
                return false;
            m_mime = mime;
            m_fileextension = extn;

            // Only TIFF, TTIFF, CTIFF and TJPEG set blistprocess, so only they download a document
            // list. Every other type gets a default list built from the page count and extension.
            if (blistprocess)
            {
                bret = GetDocumentList(blob);
                if (!bret)
                    return false;
            }
            else
                m_DList.BuildDefaultDocumentList(blob, ndocumentpages, extn);

            return true;
        }
        private int GetBlobType(int blob)
        {
            int ntype = 0;

            ntype = DbArchiveIF.DbCSGetBLOBType(m_connection, blob);
            return ntype;
        }
        /// <summary>
        /// Returns -1 for a type code that EvaluateBLOBViewing does not recognise. Otherwise it
        /// returns the viewer code: 0 for the image types, 1 for type 12, PDF, XML, HTML and codes
        /// of 1000 or more, and 2 for TEXT.
        /// </summary>
        public int Viewer()
        {
            bool bconvert = false;
            bool blistprocess = false;
            bool mimerequest = false;
            int nviewer = 0;

            if (!Common.EvaluateBLOBViewing(m_type, ref bconvert, ref blistprocess, ref mimerequest, ref nviewer))
            {
                return -1;
            }
            return nviewer;
        }
        /// <summary>
        /// Asks the server to convert the whole BLOB to a target format and returns the native
        /// result, which GetContainer uses as the page count. Rotation is passed for viewing, for
        /// the optimised TIFF path on newer servers and for the final fallback. Every other call
        /// sends 0.
        /// </summary>
        private int ConvertBlob(int blob, int type, int rotation, int colour, int usage)
        {
            int nret = 0;

            if (usage == 0)                 //view
            {
                if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)                     //has been converted at deposit
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_JPEG, rotation);
                else if (type == 12)                     //has been converted at deposit
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_PNG, rotation);
                else
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, 2, rotation);
            }
            else if (usage == 3)            //print
            {
                if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)
                {
                    if (colour == 1)
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_JPEG, 0);
                    else
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, 2, 0);
                }
                else if (type == 12)                     //has been converted at deposit
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_PNG, 0);
                else
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, 2, 0);
            }
            else if (usage == 2)             //imaging process
            {
                nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_TIFF_CCITTFAX4, 0);
            }
            else
            {
                if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)             //has been converted at deposit
                {
                    if (colour == 1)
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_JPEG, 0);
                    else
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_OPTIMISED_TIFF_CCITTFAX4, 0);
                }
                else if (type == DbArchiveIF.TIFF || type == 2 || type == DbArchiveIF.CTIFF ||
                    type == DbArchiveIF.TTIFF || type == 4)
                {
                    int nversion;
                    nversion = DbArchiveIF.DbCSServerVersion(m_connection);
                    // Servers below version 259 get plain CCITT fax 4 and no rotation.
                    if (nversion >= 259)
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_OPTIMISED_TIFF_CCITTFAX4, rotation);
                    else
                        nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, (int)DbArchiveIF.FIFMT.FIF_TIFF_CCITTFAX4, 0);
                }
                else // not BLOB we can understand
                    nret = DbArchiveIF.DbCSConvertBLOB(m_connection, blob, 2, rotation);
            }
            return nret;
        }
        /// <summary>
        /// Sets extn and mime for a type code and returns false only on the MIME-list path. Fixed
        /// types are mapped directly. Codes of 1000 or more take both values from the server's MIME
        /// list through the two builders, which are copied out after the branches. A code with no
        /// branch leaves extn and mime as passed in and still returns true.
        /// </summary>
        private bool SetMimeType(int type, ref string extn, ref string mime, bool Colour, int usage)
        {
            int nreturn = 0;
            int nentries = 0;
            StringBuilder fileextension = new StringBuilder(16);
            StringBuilder mimetype = new StringBuilder(1024);
            StringBuilder err = new StringBuilder(1024);


            if (type == DbArchiveIF.TIFF || type == 2 || type == 1)
            {
                extn = ".tif";
                mime = "application/tif";
            }
            else if (type == DbArchiveIF.JPEG || type == DbArchiveIF.TJPEG)
            {
                // With usage 3, or usage 1 without colour, a JPEG is delivered as TIFF.
                // GetContainer passes usage 0, so there it gets ".jpg".
                if ((usage == 3) || (usage == 1 && !Colour)) // print
                {
                    extn = ".tif";
                    mime = "application/tif";
                }
                else
                {
                    extn = ".jpg";
                    mime = "application/jpg";
                }
            }
            else if (type >= 1000) //mime
            {
                // A null cache name skips the cache file, so the list is fetched from the server
                // on each call.
                nentries = GetBLOBMimeList(null, err);
                if (nentries < 0)
                {
                    m_lasterrormessage = "Error occurred during MIME list access.";
                    return false;
                }
                if (nentries == 0)
                {
                    m_lasterrormessage = "No DbArchive MIME entries found.";
                    return false;
                }

                // A result other than -1 is passed on to GetBMSName to obtain the MIME text.
                nreturn = DbArchiveIF.GetExtnFromBLOBType(type, fileextension);
                if (nreturn == -1)
                {
                    m_lasterrormessage = "No DbArchive MIME entry for selected BLOB.";
                    return false;
                }

                if (DbArchiveIF.GetBMSName(nreturn, mimetype) <= 0)
                {
                    m_lasterrormessage = "Unable to determine DbArchive MIME type for selected BLOB.";
                    return false;
                }
            }
            else if (type == DbArchiveIF.PDF)
            {
                extn = ".pdf";
                mime = "application/pdf";
            }
            else if (type == 12)
            {
                // Type 12 is downloaded as PNG in GetBlobFile.
                extn = ".png";
                mime = "image/png";
            }
            else if (type == DbArchiveIF.XML)
            {
                extn = ".xml";
                mime = "text/xml";
            }
            else if (type == DbArchiveIF.HTML)
            {
                extn = ".html";
                mime = "text/html";
            }
            else if (type == DbArchiveIF.TEXT)
            {
                extn = ".txt";
                mime = "text/plain";
            }

            // Only the MIME path fills these builders. The checks ignore letter case, so ".jfif"
            // becomes ".jpg" and ".Tiff" becomes ".tif".
            if (fileextension.Length > 0)
            {
                extn = fileextension.ToString();
                if (extn.ToUpper() == ".JFIF") extn = ".jpg";
                if (extn.ToUpper() == ".TIFF") extn = ".tif";
            }
            if (mimetype.Length > 0)
                mime = mimetype.ToString();
            return true;

        }

        /// <summary>
        /// Returns the number of MIME entries, with a negative count signalling an error to
        /// SetMimeType. With a cache name, an existing file is read and the server is asked only if
        /// that read fails. A missing file is filled from the server and written only when the
        /// count is positive.
        /// </summary>
        private int GetBLOBMimeList(string cachename, StringBuilder err)
        {
            int count;

            if (cachename == null)
            {
                count = DbArchiveIF.DbCSGetBLOBMimeArray(m_connection, err);
                return count;
            }
            if (File.Exists(cachename))
            {
                int nret = DbArchiveIF.EReadMimeArrayFile(cachename);
                if (nret < 0)
                    count = DbArchiveIF.DbCSGetBLOBMimeArray(m_connection, err);				//no cache so connect to server
                else
                    count = DbArchiveIF.GetBLOBMimeArrayCount();
            }
            else
            {
                count = DbArchiveIF.DbCSGetBLOBMimeArray(m_connection, err);				//no cache so connect to server
                if (count > 0)
                    DbArchiveIF.EWriteMimeArrayFile(cachename, err);
            }
            return count;
        }
        /// <summary>
        /// Deletes the document list and each side file recorded on a Page. The marker for the BLOB
        /// is deleted only if every deletion succeeded, so PurgeUnusedCache can retry the rest
        /// later. The page list is cleared either way. Files that no Page records, such as older
        /// "(n)" copies, are left in place.
        /// </summary>
        public void Purge()
        {
            bool bret = false;
            bool ballfilesdeleted = true;

            if (m_documentlistfilename != null)
            {
                bret = FileHandler.DeleteFile(m_documentlistfilename);
                if (!bret) ballfilesdeleted = false;
                m_documentlistfilename = null;
            }
            foreach (Page objpage in m_DList.Pages)
            {
                if (objpage.FrontFileName != null)
                {
                    bret = FileHandler.DeleteFile(objpage.FrontFileName);
                    if (!bret) ballfilesdeleted = false;
                }
                if (objpage.BackFileName != null)
                {
                    bret = FileHandler.DeleteFile(objpage.BackFileName);
                    if (!bret) ballfilesdeleted = false;
                }
            }

            if (ballfilesdeleted)
            {
                string signamefile = FileHandler.GetTempFileName("~" + m_blob.ToString(), "", "DbQuery");
                FileHandler.DeleteFile(signamefile);
            }
            
            m_DList.Pages.Clear();
        }
        /// <summary>
        /// Same as Purge, but removes every cached page file of the blob, which also catches the
        /// "(n)" duplicates.
        /// </summary>
        public void PurgeEx()
        {
            bool bret = false;
            bool ballfilesdeleted = true;

            if (m_documentlistfilename != null)
            {
                bret = FileHandler.DeleteFile(m_documentlistfilename);
                if (!bret) ballfilesdeleted = false;
                m_documentlistfilename = null;
            }
            // DeletePageCache clears all "<blob>_*" files in one pass, so calls after the first
            // usually find nothing. ballfilesdeleted then reflects only DeleteFile failures.
            foreach (Page objpage in m_DList.Pages)
            {
                if (objpage.FrontFileName != null)
                {
                    bret = DeletePageCache(m_blob, objpage, false);
                    if (!bret) ballfilesdeleted = false;
                }
                if (objpage.BackFileName != null)
                {
                    bret = DeletePageCache(m_blob, objpage, true);
                    if (!bret) ballfilesdeleted = false;
                }
            }

            if (ballfilesdeleted)
            {
                string signamefile = FileHandler.GetTempFileName("~" + m_blob.ToString(), "", "DbQuery");
                FileHandler.DeleteFile(signamefile);
            }
            
            m_DList.Pages.Clear();
        }
        /// <summary>
        /// The back flag and positions play no part in which files are deleted: every file matching
        /// "&lt;blob&gt;_*" goes. A folder error is logged to the console, but the result stays
        /// true.
        /// </summary>
        private bool DeletePageCache(int blob, Page objpage, bool back)
        {
            int nposition = 0;
            string searchstring;
            string[] dirs;
            bool bret = false;
            bool ballfilesdeleted = true;

            string cachefolderpath = Path.GetTempPath() + "DbQuery";
            // Page files are named "<blob>_<pos>", so the underscore keeps other blobs whose
            // numbers start with these digits, for example 421, out of the match.
            searchstring = blob.ToString() + "_*";
            if (!back)
                nposition = objpage.FrontPosition;
            else
                nposition = objpage.BackPosition;
            try
            {
                // The pattern is applied inside the temp "DbQuery" folder. "42_*" matches
                // "42_3.tif" and "42_3(1).tif" but not "42.dl", which PurgeEx deletes separately
                // through m_documentlistfilename.
                dirs = Directory.GetFiles(cachefolderpath, searchstring);
                foreach (string file in dirs)
                {
                    bret = FileHandler.DeleteFile(file);
                    if (!bret) ballfilesdeleted = false;
                    Console.WriteLine(file);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }
            return ballfilesdeleted;
        }
    }
}
