/*
 * Deposits documents into the archive server and keeps a cache of prepared deposit sets, built on
 * the DbArchiveClient connection and user name. DepositDirect makes sure a tag file exists,
 * writing a placeholder error tag file if none is usable. It then loads either a document list or
 * a single blob file and sends it through DocumentDeposit.AddDocumentList or
 * DbArchiveIF.UniversalAddSingleDocument. The CreateDepositSet overloads build deposits from a
 * document type and file list and add them to a shared cache. FindDepositSet searches that cache
 * and ClearDepositContainer empties it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DbArchiveLib
{
    /**
     * Summary description for DbDeposit.
     *
     * <p>DbDeposit - document deposit class</p>
     */
    public class DbDeposit : DbArchiveClient
    {
        /// <summary>
        /// Currently selected document type, set by either SelectDocumentType overload or the
        /// property; it is null after a failed name lookup.
        /// </summary>
        private DocumentType m_documenttype;
        /// <summary>
        /// Deposits built by CreateDepositSet stay here until ClearDepositContainer runs;
        /// FindDepositSet searches this list.
        /// </summary>
        private List<DocumentDeposit> m_cacheddeposits = new List<DocumentDeposit>();

        public DocumentType SelectedDocumentType
        {
            get
            {
                return m_documenttype;
            }
            set
            {
                m_documenttype = value;
            }
        }


        /// <summary>
        /// The selection is cleared before the lookup, so an unknown name leaves no type selected
        /// and returns null. Fields are fetched from the server only when the type's field list is
        /// empty, so selecting the same type again does not refetch them.
        /// </summary>
        public DocumentType SelectDocumentType(string name)
        {
            DocumentType doctype;

            m_documenttype = null;
            doctype = FindDocumentType(name);
            m_documenttype = doctype;
            if(m_documenttype != null)
                if (m_documenttype.Fields.Count == 0)
                    m_documenttype.RemoteGetFields();
            return m_documenttype;
        }


        /// <summary>
        /// Indexes DocumentTypes directly with no range check, and the previous selection is not
        /// cleared first. Field loading is lazy, as in the name overload.
        /// </summary>
        public DocumentType SelectDocumentType(int index)
        {
            DocumentType doctype;

            doctype = DocumentTypes[index];
            m_documenttype = doctype;
            if (m_documenttype != null)
                if (m_documenttype.Fields.Count == 0)
                    m_documenttype.RemoteGetFields();
            return m_documenttype;
        }

        /**
         * <summary>Deposit direct</summary>
         * <param name="blobname">BLOB file name</param>
         * <param name="tagname">Tag file name</param>
         * <param name="blobtype">Type detector</param>
         * <param name="deletemode">Delete mode</param>
         * <param name="blogtoarchive">Log to dbArchive server</param>
         * <param name="source">Source location</param>
         * <returns>boolean</returns>
         * 
         * <p>Deposit direct</p>
         * 
         */
        public bool DepositDirect(string blobname, 
                                  string tagname, 
                                  int blobtype, 
                                  string source, 
                                  int deletemode, 
                                  bool blogtoarchive,
                                  ref string err)
        {
            // Returns true on success; on most failures err carries the message and the failure is
            // logged locally, and also to the server when blogtoarchive is true.
            int status = 0;
            DocumentDeposit deposit;



            deposit = new DocumentDeposit();
            deposit.Connection = Connection;                        // Set connection 
            deposit.BLOBType = blobtype; 
            // Tag 
            deposit.Tagfileinput = tagname;     
            // A missing or null tag file does not stop the deposit. A TagContainer named TagError,
            // with one tag error1 stating the reason, is written to a temp file. From then on,
            // tagname refers to that file for the rest of the method.
            if (tagname == null || File.Exists(tagname) == false)   // Check tag file 
            {
                TagContainer tags;
                Tag tag;

                tags = new TagContainer();
                tag = new Tag();
                tags.Name = "TagError";
                tag.Name = "error1";
                if(tagname == null)
                    tag.Value = "No tag file name specified";
                else
                    tag.Value = "Invalid tag file path specified";       
 
                tags.Tags.Add(tag);

                // A null result means no temp storage could be created, so the method gives up
                // before writing any tags.
                tagname = FileHandler.GetTempFileName("deposit", ".tag", "DbDeposit");
                if (tagname == null)
                {
                    err = "DbArchive document deposit has failed, unable to create tag storage folder";
                    LogDbDeposit.Write(err, 19, 2);
                    if (blogtoarchive == true)
                        DbArchiveIF.DbCSFELogMessage(Connection, source, err);
                    return false;
                }
               
                // tags.Write fills err itself, so only logging happens here.
                if(tags.Write(tagname, ref err) == false)
                {
                    LogDbDeposit.Write(err, 20, 2);
                    if (blogtoarchive == true)
                        DbArchiveIF.DbCSFELogMessage(Connection, source, err);
                    return false;
                }
                deposit.Tagfileinput = tagname;
            }
            // BLOB
            if (blobtype == 255 || blobtype == 257)
            {               
                // For blob types 255 and 257, blobname is passed to SetDocumentList instead of
                // being checked as a single file. A negative return is treated as failure and err
                // is prefixed in the log messages.
                if(deposit.SetDocumentList(blobname, ref err) < 0)
                {
                    LogDbDeposit.Write("Load document list. " + err, 25, 2);
                    if (blogtoarchive == true)
                        DbArchiveIF.DbCSFELogMessage(Connection, source, "Load document list. " + err);
                    return false;
                }      
            }
            else
            {            
                // Every other blob type needs an existing single file. The reason goes to the
                // local log and optionally to the server log.
                if(blobname == null || File.Exists(blobname) == false )     // Check blob file
                {
                    string temp = null;

                    if(blobname == null)
                        temp = "Blob file not specified";
                    else
                        temp = "Blob file does not exist";

                    LogDbDeposit.Write(temp, 25, 2);
                    if (blogtoarchive == true)
                        DbArchiveIF.DbCSFELogMessage(Connection, source, temp);
                    return false;
                }

                deposit.Files.Add(blobname);

            }
            // The deposit path depends on whether deposit.Documentlist is non-null after the blob
            // step, not on blobtype directly.
            if (deposit.Documentlist != null)
            {
                LogDbDeposit.Write("About to deposit document list", 101, 4);
                status = deposit.AddDocumentList(tagname, blobtype, source);
                if (status != 0)
                {
                    // On the list path, the error text comes from the deposit object and is not
                    // logged here, unlike the single-document path.
                    err = deposit.LastErrorMessage;
                    
                    return false;
                }
            }
            else
            {
                int connum = 0;
                LogDbDeposit.Write("About to deposit single page entry", 101, 4);
                // tagname may be the temp placeholder file written above. connum is received but
                // not used afterwards.
                status = DbArchiveIF.UniversalAddSingleDocument(Connection, tagname, blobname, "", blobtype, source, ref connum);
                if(status != 0)
                {
                    err = "DbArchive document deposit has failed, error " + status;
                    LogDbDeposit.Write(err, 21, 2);
                    return false;
                }
            }
            // Files are deleted only after a successful deposit and only when deletemode is
            // positive; every failure returns earlier, so the inputs are kept.
            if(deletemode > 0)
                deposit.DeleteFiles(deletemode);
            return true;
        }


        /**
         * <summary>Create deposit set</summary>
         * <param name="filename">Tag file</param>
         * <param name="doctype">Document type</param>
         * <param name="files">File list</param>
         * <returns>DocumentDeposit</returns>
         * 
         * <p>Create document deposit</p>
         * 
         */
        public DocumentDeposit CreateDepositSet(string filename, DocumentType doctype, List<string> files)
        {
            // Order matters: the type is set, files are copied, then GetTags(doctype) seeds the
            // tags. Values from the tag file are applied next, and SetDefaultValues runs last with
            // the client's UserName. A tag file that fails to load is only logged and the set is
            // still created and cached.
            DocumentDeposit deposit;

            deposit = new DocumentDeposit();
            deposit.Connection = Connection;

            deposit.DocumentType = doctype;
            foreach (string temp in files)
                deposit.Files.Add(temp);
            deposit.GetTags(doctype);
            if (filename != null)
            {
                if (deposit.SetTagsFromFile(filename) == false)
                    LogDbDeposit.Write(deposit.LastErrorMessage, 1002, 2);
            }
            deposit.SetDefaultValues(UserName);
            deposit.Tagfileinput = filename;

            m_cacheddeposits.Add(deposit);

            return deposit;
        }

        /**
         * <summary>Create deposit set</summary>
         * <param name="filename">Tag file</param>
         * <param name="tags">TagContainer</param>
         * <param name="doctype">Document type</param>
         * <param name="files">File list</param>
         * <returns>DocumentDeposit</returns>
         * 
         * <p>Create document deposit</p>
         * 
         */
        public DocumentDeposit CreateDepositSet(string filename, TagContainer tags, DocumentType doctype, List<string> files)
        {
            // Same as the file overload, but tags come from the given container. filename is only
            // stored as Tagfileinput and is never read here.
            DocumentDeposit deposit;

            deposit = new DocumentDeposit();
            deposit.Connection = Connection;

            deposit.DocumentType = doctype;
            foreach (string temp in files)
                deposit.Files.Add(temp);
            deposit.GetTags(doctype);
            if (tags != null)
            {
                deposit.SetTags(tags);
            }
            deposit.SetDefaultValues(UserName);
            deposit.Tagfileinput = filename;

            m_cacheddeposits.Add(deposit);

            return deposit;
        }

        /**
         * <summary>Clear DocumentDeposit container</summary>
         * 
         * <p>Clear document deposit container</p>
         * 
         */
        public void ClearDepositContainer()
        {
            if (m_cacheddeposits == null)
                return;
            foreach (DocumentDeposit deposit in m_cacheddeposits)
            {
                // Each cached deposit's Files and Tags are emptied before the list is cleared, so
                // callers still holding a returned deposit will see empty lists.
                deposit.Files.Clear();
                deposit.Tags.Clear();
            }
            m_cacheddeposits.Clear();
        }

        /**
         * <summary>Find deposit set</summary>
         * <param name="strdoctypename">Doc type name</param>
         * <returns>DocumentDeposit</returns>
         * 
         * <p>Find deposit set</p>
         * 
         */
        public DocumentDeposit FindDepositSet(string strdoctypename)
        {
            // Matching is case-insensitive through ToUpper, and the earliest cached set wins; for
            // example "invoice" finds a set whose type is named "INVOICE".
            List<DocumentDeposit> fields;

            fields = m_cacheddeposits.FindAll(
                delegate(DocumentDeposit deptest)
                {
                    return deptest.DocumentType.Name.ToUpper() == strdoctypename.ToUpper();
                }
                );

            if (fields.Count == 0)
                return null;
            else
                return fields[0];
        }

        /**
         * <summary>Format source details string</summary>
         * <param name="strhdrmsg">Coding error message</param>
         * <returns>string</returns>
         */
        public string SourceDetails(string strhdrmsg)
        {
            // Concatenating onto a null string treats it as empty, so "Err" becomes "Err Machine:"
            // followed by the machine name, and a null header gives " Machine:" plus the name.
            string strmsg = null;

            strmsg += strhdrmsg;
            strmsg = strmsg + " Machine:" + System.Environment.MachineName;

            return strmsg;
        }
    }
}
