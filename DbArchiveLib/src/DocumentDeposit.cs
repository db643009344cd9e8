using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DbArchiveLib
{
    //
    // Takes a document and tags and performs all the actions required to 
    // lookup and validate the data correctly, then to deposit it to DbArchive
    //
    public class DocumentDeposit
    {
        /// <summary>
        /// Only the first entry decides the deposit name and extension. The rest are removed by
        /// DeleteFiles.
        /// </summary>
        List<string> m_files;                     // binary files (1 or more)
        List<Tag> m_tags;                         // tags for binary files
        IDocumentType m_DocumentType;            // document type of the document
        /// <summary>
        /// Zero means derive the blob type from the first file's extension when depositing.
        /// </summary>
        int m_BLOBType;                           // blob type number
        int m_status;                             // deposit status
        string m_statusmessage = "";              // deposit status message
        /// <summary>
        /// Server connection handle passed to every DbArchiveIF call. Zero is the value before a
        /// connection is assigned.
        /// </summary>
        int m_connection = 0;                     // connection to archive (if remote)
        string m_lasterrormessage;                // last error message
        /// <summary>
        /// When set, Deposit files a compound document from this list instead of a single file.
        /// </summary>
        DListComplete m_documentlist = null;      // document list definition
        /// <summary>
        /// Delete mode 1 removes the tag input file, 2 removes the binary files, and 3 removes
        /// both.
        /// </summary>
        int m_deletemode = 0;                     // delete binary input files
        string m_tagfileinput = null;             // input tag file

        public DListComplete Documentlist
        {
            get { return m_documentlist; }
            set { m_documentlist = value; }
        }
        public string Tagfileinput
        {
            get { return m_tagfileinput; }
            set { m_tagfileinput = value; }
        }
        public int Deletemode
        {
            get { return m_deletemode; }
            set { m_deletemode = value; }
        }

        public int Connection
        {
            get { return m_connection; }
            set { m_connection = value; }
        }
        public string LastErrorMessage
        {
            get { return m_lasterrormessage; }
            set { m_lasterrormessage = value; }
        }
        public int Status
        {
            get { return m_status; }
            set { m_status = value; }
        }
        public string StatusMessage
        {
            get { return m_statusmessage; }
            set { m_statusmessage = value; }
        }
        //=======================================================================
        //
        // Constructor for document deposit
        //
        public DocumentDeposit()
        {
            m_files = new List<string>();
            m_tags = new List<Tag>();
            m_DocumentType = null;
            m_lasterrormessage = "";
        }
        //
        //========================= PROPERTIES SETTERS AND GETTERS =====================
        //
        public int BLOBType
        {
            get { return m_BLOBType; }
            set { m_BLOBType = value; }
        }
        public List<string> Files
        {
            get { return m_files; }
            set { m_files = value; }
        }
        public List<Tag> Tags
        {
            get { return m_tags; }
            set { m_tags = value; }
        }
        public IDocumentType DocumentType
        {
            get { return m_DocumentType; }
            set{ m_DocumentType = value;}
        }
        //
        //============================ PUBLIC METHODS ===================================
        //
        //
        // Copies tag and option data from specified DocumentType object.
        // 
        public void GetTags(DocumentType doctype)
        {
            // A null document type leaves the existing tags untouched rather than clearing them.
            if (doctype == null) return;
            // Builds one empty-valued tag per field, in field order, replacing any earlier tags
            // and their values.
            m_tags.Clear();
            Tag tag = null;
            foreach (Field field in doctype.Fields)
            {
                tag = new Tag();
                tag.Field = field;
                m_tags.Add(tag);
            }
        }
        //
        // Read a tag file and set tags from the tag file
        // Does not resolve any lookups
        //
        public bool SetTagsFromFile(string filename)
        {
            string err = null;
            TagContainer tc = new TagContainer();

            if (filename == null)
            {
                m_lasterrormessage = "Empty tag file name specified";
                return false;
            }
            
            // TagContainer.Read reports its reason through err, which is folded into the stored
            // message.
            if (!tc.Read(filename,ref err))
            {
                m_lasterrormessage = "Error reading tag file, " + err;
                return false;
            }

            SetTags(tc);

            return true;
        }
        //
        // Set tags from a tag container object
        //
        public void SetTags(TagContainer tagcontainer)
        {
            // Names in the file that match no tag of the current document type are silently
            // ignored by SetTag.
            foreach (Tag tag in tagcontainer.Tags)
            {
                SetTag(tag.Name, tag.Value);
            }

        }
        //
        // Set the default tag values (ARCH_USER and ARCH_DATE)
        //
        public void SetDefaultValues(string user)
        {
            if (m_tags == null) return;
            
            foreach (Tag tag in m_tags)
            {
                // Only tags whose value is empty and not null get defaults. Null values and values
                // that are already filled are left alone.
                if (tag.Value != null && tag.Value == "")
                {
                    if (tag.Field.Name.ToUpper() == "ARCH_USER")
                        tag.Value = user;
                    if (tag.Field.Name.ToUpper() == "ARCH_DATE")
                        tag.Value = DateTime.Today.ToString("dd/MM/yyyy");
                }
            }
        }
        //
        // Sets tag value of specified tag
        // @name   Name of tag to set
        // @value  Value of tag to set
        //
        public void SetTag(string name, string value)
        {
            // Matching is case-insensitive, and when names repeat the first tag wins.
            Tag tag = FindTag(name);

            if (tag != null)
                tag.Value = value;
        }
        //
        // ValidateData connects to the archive and checks all the tag values for validation
        // 
        //
        public bool ValidateData()
        {
            // Throws if DocumentType has not been set, since its handle is read here.
            return ValidateData(m_connection, m_DocumentType.hDocType);
        }
        //
        // ValidateData connects to the archive and checks all the tag values for validation
        // 
        //
        public bool ValidateData(int connection, int hdoctype)
        {
            int status = 0;
            // The block sent to the server is the document type's string form on the first line,
            // followed by one "NAME:value" line per tag.
            string tagblock = m_DocumentType + "\n" + TagListToTagBlockString();
            string lookupresults = null;
            string tempfile = null;

            // check we can use lookups
            if (!Convert.ToBoolean(m_DocumentType.Permissions & 4))
                return true;

            // The server writes its results into this temp file, which is then read back.
            tempfile = FileHandler.GetTempFileName("validate", ".tag", "DbDeposit");
            if (tempfile == null)
            {
                m_lasterrormessage = "DbArchive validation has failed, unable to create lookup folder";
                return false;
            }

            //
            // lookup
            //
            status = DbArchiveIF.DbCSServerValidate(connection, tempfile, tagblock, 0);

            // communication error
            if (status < 0)
            {
                m_lasterrormessage = "server validate data process has failed";
                return false;
            }

            // get validation lookup results
            lookupresults = GetLookupResultsFromFile(tempfile);
            if (lookupresults == null)
                return false;

            // convert the lookup results 
            string[] ar = lookupresults.Split('\n');

             
            // The result must contain a "VALID" line. Its code and message become Status and
            // StatusMessage.
            if (!InterpretLookupStatus(ar))
            {
                m_lasterrormessage = "Unable to attain validation status.";
                return false;
            }

            // return valid/invalid status
            return true;
        }
        //
        // ValidateTagDataFormat does a lookup like function by checking all the tag values for correct format
        // using calls to the DLL directly, this does not affect the main lookup data kept on the tags
        //
        // Values of status result are zero for success and nonzero for error
        //
        public int ValidateTagDataFormat()
        {
            return ValidateTagDataFormat(m_DocumentType.hDocType);
        }
        //
        // ValidateTagDataFormat does a lookup like function by checking all the tag values for correct format
        // using calls to the DLL directly, this does not affect the main lookup data kept on the tags
        //
        // Values of status result are zero for success and nonzero for error
        //
        public int ValidateTagDataFormat(int hdoctype)
        {
            int status = 0;
            string tagblock = m_DocumentType + "\n" + TagListToTagBlockString();
            // Result buffer of 4000 characters. The return value is the count of characters used,
            // which is why the text is cut to that length below.
            StringBuilder lookupresults = new StringBuilder(4000);
            
            // The extended entry point is tried first. Any exception, for example a missing export
            // in the native DLL, falls back to the basic call.
            try
            {
                status = DbArchiveIF.DbCSClientValidateEx(hdoctype, lookupresults, tagblock, 0, 1);
            }
            catch
            {
                status = DbArchiveIF.DbCSClientValidate(hdoctype, lookupresults, tagblock);
            }
            // Every negative status collapses to -1, which is separate from the -10 and -20 field
            // results.
            if (status < 0)
                return -1;

            // trim the string
            string ss = lookupresults.ToString().Substring(0, status);

            // split the results into lines
            string[] ar = ss.Split('\n');

            // return valid/invalid status
            return (InterpretFieldsStatuses(ar));
        }
        //
        // LookupQueryResults - function to query document and then retrieve and
        // update document lookup data
        // returns TRUE on success
        //
        public bool ExexcuteQueryTransaction()
        {
            int lstatus = 0;
            // Status starts as success (1) and is lowered only on failure.
            m_status = 1;
            m_statusmessage = "";
            bool b = false;

            // Formats are checked first. A result of -10 means every tag is blank, so there is
            // nothing to look up and the call counts as success.
            lstatus = ValidateTagDataFormat();
            if (lstatus == -10)
                return true;

            b = LookupData();
            if (!b)
            {
                m_status = 0;
                m_statusmessage = m_lasterrormessage;
            }
            // Run again after the lookup, so tag statuses reflect the values the lookup filled in.
            // Its result does not change the return value.
            ValidateTagDataFormat();
            return b;
        }
        //==============================  CORE FUNCTIONS=======================================
        //
        // Lookup all the query data
        //
        bool LookupData()
        {
            return LookupData(m_connection, m_DocumentType.hDocType);
        }
        //
        // Lookup all the query data, using chosen connection and connection types
        //
        bool LookupData(int connection, int hdoctype)
        {
            int status = 0;
            string tagblock = m_DocumentType + "\n" + TagListToTagBlockString();
            string vresults = null;
            string lookupresults = null;
            string results = null;
            string tempfile = null;
            int sepindex = 0;

            
            tempfile = FileHandler.GetTempFileName("lookup", ".tag", "DbDeposit");
            if (tempfile == null)
            {
                m_lasterrormessage = "DbArchive lookup has failed, unable to create lookup folder";
                return false;
            }
            m_lasterrormessage = "";
            //
            // lookup
            //
            status = DbArchiveIF.DbCSLookup(connection, tempfile, tagblock, 5);
            // communication error
            if (status < 0)
            {
                m_lasterrormessage = "server lookup process has failed";
                return false;
            }
            // get validation lookup results
            results = GetLookupResultsFromFile(tempfile);
            if (results == null)
                return false;


            // A form feed separates the value lines from the status lines. At position 0 there are
            // only status lines, and when it is missing there are only value lines.
            sepindex = results.IndexOf("\f");

            if (sepindex == 0)
            {
                //
                // just status information
                //
                lookupresults = results;
            }
            else if (sepindex > 0 && sepindex < results.Length)
            {
                //
                // tags and status information
                //
                vresults = results.Substring(0, sepindex);
                // The status part starts after the form feed, with leading whitespace removed.
                lookupresults = (results.Substring(
                sepindex + 1, results.Length - (sepindex + 1))).TrimStart(null);
            }
            else
            {
                //
                // just tags
                //
                vresults = results;
            }

            //
            // process lookup results
            //

            if (vresults != null)
            {
                // Values are applied before the status is read, so tags are updated even when the
                // status check fails.
                string[] ar = vresults.Split('\n');
                InterpretLookupValues(ar);
            }

            if (lookupresults != null)
            {
                string[] ar1 = lookupresults.Split('\n');
                // The lookup fails when no "VALID" line appears among the status lines.
                if (!InterpretLookupStatus(ar1))
                {
                    m_lasterrormessage = "Unable to attain lookup status.";
                    return false;
                }                
            }

            return true;
        }
        //
        // gets the file containing the results and then reads and returns the string
        //
        string GetLookupResultsFromFile(string filename)
        {
            string results;

            if (!File.Exists(filename))
            {
                m_lasterrormessage = "lookup file does not exist";
                return null;
            }

            try
            {
                // The whole result file is read into memory. Any I/O error becomes the last error
                // message, and null is returned.
                using (StreamReader sr = File.OpenText(filename))
                {
                    results = sr.ReadToEnd();
                }
            }
            catch (Exception Ex)
            {
                m_lasterrormessage =  Ex.Message;
                return null;
            }
            return results;

        }
        //
        // Takes an array of lookup values and updates tags in tags container class
        //
        void InterpretLookupValuesx(string[] vdndata)
        {
            string strvalue = "";
            if (vdndata == null) return;
            //
            foreach (Tag tag in m_tags)
            {
                if (GetLookupValueResult(vdndata, tag.Field.Name, ref strvalue))
                    tag.Value = strvalue;
            }
        }
        //
        // Takes an array of lookup values and updates tags in tags container class
        //
        void InterpretLookupValues(string[] vdndata)
        {
            // Groups every value line by tag name, so a tag that appears several times gets a list
            // of candidate rows.
            Dictionary<string, List<string>> tagoptions = new Dictionary<string, List<string>>();

            if (vdndata == null) return;

            // collect lines in data, by tag
            string sn;
            string sv;
            string ss;
            int pos;

            foreach (string str in vdndata)
            {
                sn = "";
                sv = "";
                ss = str.TrimEnd(null);  // step 1, trim end of string
                // The first colon separates the name from the value, so values may contain colons.
                // For "NAME:a:b" the value is "a:b".
                pos = ss.IndexOf(':');    // step 2, find separator position
                
                // A line without a colon, or one that starts with a colon, has no usable name and
                // is skipped.
                if (pos <= 0)  // not found or first character
                    continue;

                sn = ss.Substring(0, pos);       // step 3, read tag name
                sv = ss.Substring(pos + 1);      // step 4, read tag value

                Tag tag = FindTag(sn);  // step 5, find Tag
                if (tag != null)  // step 6, assign data to tag dictionary
                {
                    // Keys use the tag's own name, so lines whose names differ only in case end up
                    // in the same list.
                    if (tagoptions.ContainsKey(tag.Name))
                    {
                        tagoptions[tag.Name].Add(sv);
                    }
                    else
                    {
                        List<string> o = new List<string>();
                        o.Add(sv);
                        tagoptions.Add(tag.Name, o);
                    }
                }
            }


            // then go through the tag list to generate values
            foreach (Tag tag in m_tags) // go through list of tags generated in query
            {
                if (tagoptions.ContainsKey(tag.Name))   // does it exist in options
                {
                    // Options are cleared only for tags present in the results. Tags that are
                    // absent keep their earlier options.
                    tag.Options.Clear();  // clear current list of options
                    List<string> l = tagoptions[tag.Name];

                    // The tag value is the first tab-separated column of the first matching line.
                    // For "A1\tAcme" it is "A1".
                    string[] s = l[0].Split('\t');
                    tag.Value = s[0];

                    // Options are filled only when there are several candidates. Each option holds
                    // all the tab-separated columns of one line.
                    if (l.Count > 1)
                    {
                        foreach (string str in l)
                        {
                            string[] a = str.Split('\t');
                            tag.Options.Add(a);
                        }
                    }
                }
            }
        }
        //
        // interprets lookup status code and message, and stores it
        //
        bool InterpretLookupStatus(string[] vdndata)
        {
            int nstatus = 0;
            string strmessage = "";

            // Status and message are reset to 0 and empty first, so a missing "VALID" line leaves
            // them cleared rather than stale.
            m_status = nstatus;
            m_statusmessage = strmessage;
            if (GetLookupStatusResult(vdndata, "VALID", ref nstatus, ref strmessage))
            {
                m_status = nstatus;
                m_statusmessage = strmessage;
                return true;
            }
            return false;
        }
        //
        // interprets field status codes and messages, and stores them on the tags
        //
        int InterpretFieldsStatuses(string[] vdndata)
        {
            int nstatus = 0;
            string strmessage = "";
            // Stays true only if every tag value is null or empty.
            bool bblank = true;
            bool berr = false;

            foreach (Tag tag in m_tags)
            {
                nstatus = 0;
                strmessage = "";

                // Each tag is reset first, then marked 1 (no error reported) or 2 (a status line
                // names this field).
                tag.Status = nstatus;
                tag.StatusMessage = "";

                if (tag.Value != null && tag.Value != "") bblank = false;
                // Any non-empty status line for the field counts as an error, whatever code it
                // carries.
                if (GetLookupStatusResult(vdndata, tag.Field.Name, ref nstatus, ref strmessage))
                {
                    tag.Status = 2;
                    if (strmessage != null)
                        tag.StatusMessage = strmessage;
                    berr = true;
                }
                else
                    tag.Status = 1;               
            }

            // generate overall status message
            // if all blank
            if (bblank)
            {
                m_statusmessage = "No tag values have been applied";
                m_status = 0;
                return -10;
            }
            // some correct and some error
            else if (berr)
            {
                m_statusmessage = "One or more fields have failed validation";
                m_status = 0;
                return -20;
            }
            return 0;
        }
        //
        // find a lookup result given a label and result value
        //
        bool GetLookupValueResult(string[] data, string label, ref string strvalue)
        {
            string strlabel;
            string ss;

            foreach (string str in data)
            {
                strlabel = null;
                ss = str.TrimEnd(null);
                if (Common.Split(ss, ref strlabel, ref strvalue, ':'))
                {
                    if (strlabel.ToUpper() == label.ToUpper())
                    {
                        // A label that is present with an empty value is passed over, and the
                        // search goes on to later lines.
                        if (!string.IsNullOrEmpty(strvalue))
                            return true;
                    }
                }
            }
            return false;
        }
        //
        // find a lookup result given a label and result status
        // returns true if the label is found with a non-empty value
        //
        bool GetLookupStatusResult(string[] data, string label, ref int nstatus, ref string strmessage)
        {
            int n;
            string strlabel;
            string strvalue;
            string ss;
            foreach (string str in data)
            {
                strlabel = null;
                strvalue = null;
                ss = str.TrimEnd(null);
                if (Common.Split(ss, ref strlabel, ref strvalue, ':'))
                {
                    if (strlabel.ToUpper() == label.ToUpper())
                    {
                        if (!string.IsNullOrEmpty(strvalue))
                        {
                            string a = null;
                            string b = null;
                            // A status value of the form "code:message" is split once more. For
                            // "3:Bad date" nstatus becomes 3 and the message is "Bad date".
                            if (!Common.Split(strvalue, ref a, ref b, ':'))
                                a = strvalue;

                            // When the first part is not an integer, the whole part is taken as
                            // the message and nstatus is left unchanged.
                            if (int.TryParse(a, out n))
                            {
                                nstatus = n;
                                if(b != null)
                                    strmessage = b;                                
                            }
                            else
                                strmessage = a;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //
        // Takes the tags container and dumps all the values to a string
        //
        string TagListToTagBlockString()
        {
            string s = "";
            int n = 0;
            foreach (Tag tag in m_tags)
            {
                // One "NAME:value" line per tag, in tag order. A null value gives "NAME:".
                s = s + tag.Field.Name + ":" + tag.Value;
                s += "\n";
                n++;
            }
            // Removes the trailing newline. For tags A=1 and B=2 the block is "A:1\nB:2".
            s = s.TrimEnd(null);
            return s;
        }
        //
        // Find a tag in tag list given a case insensitive name
        //
        public Tag FindTag(string name)
        {
            List<Tag> l = m_tags.FindAll(
                delegate(Tag tagtest)
                {
                    // Case-insensitive comparison that uses the current culture's upper-casing.
                    // Throws when name is null.
                    return tagtest.Field.Name.ToUpper() == name.ToUpper();
                }
                );
            if (l.Count == 0)
                return null;

            return l[0];
        }
        //
        // find a tag by its field position
        //
        public Tag FindTag(int position)
        {
            List<Tag> l = m_tags.FindAll(
                delegate(Tag tagtest)
                {
                    return tagtest.Field.Position == position;
                }
                );
            if (l.Count == 0)
                return null;

            return l[0];
        }
        //
        // Find blob type id from the file name extension
        //
        int DeriveBlobTypeFromName(string strextn)
        {
            StringBuilder filter = new StringBuilder(1024);
            int ret = 0;
            //
            if (strextn.ToUpper() == ".TIF")
            {
                ret = DbArchiveIF.DbCSGetBLOBTypeFromName(m_connection, ".TIFF", filter);
                if(ret==0) 
                    ret = DbArchiveIF.DbCSGetBLOBTypeFromName(m_connection, strextn, filter);
            }
            else if (strextn.ToUpper() == ".JPG")
            {
                ret = DbArchiveIF.DbCSGetBLOBTypeFromName(m_connection, ".JFIF", filter);
                if (ret == 0)
                    ret = DbArchiveIF.DbCSGetBLOBTypeFromName(m_connection, strextn, filter);
            }
            else
                ret = DbArchiveIF.DbCSGetBLOBTypeFromName(m_connection, strextn, filter);
             return ret;
        }
        //
        // Deposit a document with an optional blob type
        //  strsource - if using DbArchive global failure logging, this is the
        //              source of the message (capture, RDApp etc)
        //  blogtoarchive - global logging boolean
        //
        public int Deposit(string strsource, bool blogtoarchive)
        {
            // get blob type from file name extension of first file in file end list
            string ext = "";
            // Return codes: -1 no files, -2 bad name or extension, -3 unregistered type, -4 no
            // temp tag file, -5 tag write failed, -6 server deposit failed, -8 file missing.
            string strdepositfile = "";
            string strtagfilename = "";
            string fn = "";
            int ipos;
            StringBuilder folder = new StringBuilder(1024);
            int docid = 0; 
            int blobtype = m_BLOBType;

            if (m_files.Count == 0)
            {
                m_lasterrormessage = "No files have been specified for the deposit.";
                LogDbDeposit.Write(m_lasterrormessage, 14, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);

                return -1;
            }

            strdepositfile = m_files[0];

            if (strdepositfile == null || strdepositfile == "")
            {
                m_lasterrormessage = "Invalid file reference for deposit file.";
                LogDbDeposit.Write(m_lasterrormessage, 15, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                return -2;
            }

            string totest = null;


            // Only backslash is treated as a path separator when taking the file name.
            ipos = strdepositfile.LastIndexOf("\\");
            if (ipos < 0)  // no path
                totest = strdepositfile;
            else
                totest = strdepositfile.Substring(ipos+1, strdepositfile.Length - (ipos+1));

            // The extension starts at the last dot. For "scan.page1.tif" the name is "scan.page1"
            // and the extension is ".tif".
            ipos = totest.LastIndexOf(".");

            if (ipos >= 0)
            {
                fn = totest.Substring(0, ipos);
                ext = "." + totest.Substring(ipos + 1, totest.Length - (ipos+1));                
            }
            else
                fn = totest;

            // A file name made only of an extension, such as ".tif", is rejected.
            if (fn == "")
            {
                m_lasterrormessage = "Invalid file reference for deposit file.";
                LogDbDeposit.Write(m_lasterrormessage, 16, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                return -2;
            }

            // for pages process check extension from file name
            if (blobtype == 0)
            { 
                if (ext == "")
                {
                    m_lasterrormessage = "Invalid file extension for deposit file.";
                    LogDbDeposit.Write(m_lasterrormessage, 17, 2);
                    if (blogtoarchive)
                        DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                    return -2;
                }

                blobtype = DeriveBlobTypeFromName(ext);
                if (blobtype == 0)
                {
                    m_lasterrormessage = "File type has not been registered in DbArchive Blob type manager";
                    LogDbDeposit.Write(m_lasterrormessage, 18, 2);
                    if (blogtoarchive)
                        DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                    return -3;
                }
            }


            //
            // storage of tag data in separate file
            //
            strtagfilename = FileHandler.GetTempFileName("deposit", ".tag", "DbDeposit");
            // The tag file is created before the source file is checked for existence, so a
            // missing source is reported only after this succeeds.
            if (strtagfilename == null)
            {
                m_lasterrormessage = "DbArchive document deposit has failed, unable to create tag storage folder";
                LogDbDeposit.Write(m_lasterrormessage, 19, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                return -4;
            }

            // test binary file exists
            if (!System.IO.File.Exists(strdepositfile))
            {
                m_lasterrormessage = "DbArchive document deposit has failed, file to deposit does not exist";
                LogDbDeposit.Write(m_lasterrormessage, 22, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, m_lasterrormessage);
                return -8;                            
            }


            // Tags are written under the document type name, so DocumentType must be set before
            // depositing.
            TagContainer tc = new TagContainer(m_DocumentType.Name, m_tags);
            string err = null;
            if (!tc.Write(strtagfilename, ref err))
            {
                m_lasterrormessage = err;
                LogDbDeposit.Write(err, 20, 2);
                if (blogtoarchive)
                    DbArchiveIF.DbCSFELogMessage(m_connection, strsource, err);
                return -5;                
            }

            docid = 0;

            int res = 0;

            // deposit document list
            if (m_documentlist != null)
            {
                LogDbDeposit.Write("About to deposit document list", 101, 4);
                // Document list failures are reported by AddDocumentList. Here they only map to
                // -6.
                res = AddDocumentList(strtagfilename, blobtype, strsource);
                if (res != 0)
                {
                    return -6;
                }
            }
            // deposit single page
            else
            {
                LogDbDeposit.Write("About to deposit single page entry", 101, 4);
                // docid receives the id assigned by the server. It is not kept after this method
                // returns.
                res =  DbArchiveIF.UniversalAddSingleDocument(m_connection, strtagfilename, strdepositfile, "", blobtype, strsource, ref docid);
                if (res != 0)
                {
                    string m1 = "DbArchive document deposit has failed, error " + res;
                    m_lasterrormessage = "Unable to successfully archive document\nContact system administrator to resolve deposit failure\nDbArchive returned error code " + res;
                    LogDbDeposit.Write(m1, 21, 2);
                    return -6;
                }

            }
            return 0;
        }
        //
        // Deposit document list
        //
        public int AddDocumentList(string strtagfilename, int blobtype, string strsource)
        {
            int pageid = 0;
            int ret = 0;
            string s =null;

            // The list contents are joined with newlines and sent as one string. Null means the
            // list could not be produced.
            s = m_documentlist.GetContents("\n");
            if (s == null)
            {
                m_lasterrormessage = "Incorrect document list";
                return -100;
            }

            ret = DbArchiveIF.UniversalAddCompoundDocument(m_connection, strtagfilename, s, "", blobtype, strsource, ref pageid);
            if (ret != 0)
            {
                m_lasterrormessage = "Unable to successfully archive document\nContact system administrator to resolve deposit failure\nDbArchive returned error code " + ret;
                LogDbDeposit.Write(m_lasterrormessage, 21, 2);
            }
            return ret;
        }
        //
        // delete files after deposit
        //
        public void DeleteFiles(int deletemode)
        {
            // Files are deleted only when they were the deposit content: list files in list mode,
            // m_files otherwise.
            if (deletemode == 2 || deletemode == 3)
            {
                if (m_documentlist != null)
                {
                    m_documentlist.DeleteFiles();
                }
                else
                {
                    foreach (string filename in m_files)
                    {
                        FileHandler.DeleteFile(filename);
                    }
                }
            }
            if (deletemode == 1 || deletemode == 3)
            {
                // Removes the tag file named in Tagfileinput, which may be null when tags were not
                // read from a file.
                FileHandler.DeleteFile(m_tagfileinput);
            }
        }
        //
        // set deposit content 
        //
        public void SetDepositContent(List<string> files)
        {
            // Copies the entries, so later changes to the caller's list do not affect the deposit.
            m_files.Clear();
            foreach (string filename in files)
            {
                m_files.Add(filename);
            }
        }
        //
        // set deposit a document list definition
        //
        public int SetDocumentList(string filename, ref string err)
        {
            m_files.Clear();
            // The list is replaced before loading, so on failure Documentlist holds a partly
            // loaded list and Deposit will still take the list path.
            m_documentlist = new DListComplete();

            if (!m_documentlist.LoadPages(filename, ref err))
                return -1;
            if (!m_documentlist.FilesExist())
            {
                err = "DL process, missing container files";
                return -2;
            }
            // After a successful load, the files to deposit are the list's images, and the first
            // one determines the extension.
            m_files = m_documentlist.GetImages();
            return 0;
        }
        //
        // clear document list as if it was never set
        //
        public void ClearDocumentList()
        {
            if (m_documentlist == null)
                return;
            // Pages are cleared before dropping the reference, which also empties the list for any
            // other holder of the same object.
            m_documentlist.Pages.Clear();
            m_documentlist = null;
        }
    }
}
