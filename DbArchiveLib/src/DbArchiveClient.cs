using System;
using System.Collections.Generic;
using System.IO;

namespace DbArchiveLib
{
    // abstract class defining core functions to be used as a basis for DbArchiveClient class
    public abstract class DbArchiveClient:IDbArchiveClient
    {
        // remote database server name, identified by lookup in registry
        // when actual remote connection is made a final value will replace this
        string m_servername;
        /// <summary>
        /// TCP port for the server. Zero until it is set or passed to RemoteConnect.
        /// </summary>
        int m_port;                     
        //
        // connection to archive
        //
        int m_connection;  
        // 
        // consecutive index to main user database
        //
        int m_SID;                        
        //
        // number of document types
        // 
        int m_numdoctypes;
        //
        // logged on user name
        //
        string m_username;  
        // 
        // last error code
        //
        int m_lasterr;                    

        // last error message
        string m_lasterrormessage;        
        //
        // document type objects, as list
        //
        List<DocumentType> m_doctypes;    


        public string Servername
        {
            get { return m_servername; }
            set { m_servername = value; }
        }

        public int Port
        {
            get { return m_port; }
            set { m_port = value; }
        }
        public string LastLogonErr
        {
            get
            {
                string strErrorMsg = "";

                // Codes 1 to 7 are logon failure reasons reported by DbCSLogon. Any other value,
                // including 0, reads as a valid logon.
                if (m_lasterr == 1)
                {
                    strErrorMsg = m_lasterr + " Invalid user name password combination";
                    return strErrorMsg;
                }
                else if (m_lasterr == 2)
                {
                    strErrorMsg = m_lasterr + " Maximum number of users currently logged on";
                    return strErrorMsg;
                }
                else if (m_lasterr == 3)
                {
                    strErrorMsg = m_lasterr + " No DbArchive system logon list available";
                    return strErrorMsg;
                }
                else if (m_lasterr == 4)
                {
                    strErrorMsg = m_lasterr + " No DbArchive system user data";
                    return strErrorMsg;
                }
                else if (m_lasterr == 5)
                {
                    strErrorMsg = m_lasterr + " Invalid access level";
                    return strErrorMsg;
                }
                else if (m_lasterr == 6)
                {
                    strErrorMsg = m_lasterr + " Invalid arguments passed to log on routine";
                    return strErrorMsg;
                }
                else if (m_lasterr == 7)
                {
                    strErrorMsg = m_lasterr + " Communications error occurred during log on routine";
                    return strErrorMsg;
                }

                return "Valid logon operation";
            }
        }
        public string LastErrorMessage
        {
            get { return m_lasterrormessage; }
            set { m_lasterrormessage = value; }
        }
        public string UserName
        {
            get { return m_username; }
            set { m_username = value; }
        }
        public List<DocumentType> DocumentTypes
        {
            get { return m_doctypes; }
        }
        public int Numdoctypes
        {
            get { return m_numdoctypes; }
            set { m_numdoctypes = value; }
        }
        public int SID
        {
            get { return m_SID; }
            set { m_SID = value; }
        }
        public int Connection
        {
            get { return m_connection; }
        }



        //=============================== CONSTRUCTOR =========================================
        public DbArchiveClient()
        {
            m_doctypes = new List<DocumentType>();
            m_connection = 0;
            m_SID = 0;
            m_numdoctypes = 0;
            m_username = "";
            m_lasterr = 0;
            m_lasterrormessage = "";
            m_servername = "";
            m_port = 0;
        }
        //
        // Connect to remote computer as from RemoteSetting class variables
        // returns the connection, 0 on failure
        //
        public int RemoteConnect()
        {
            return RemoteConnect(m_servername, m_port);
        }
        //
        // Connect to remote computer specified
        // returns the connection, 0 on failure
        //
        public int RemoteConnect(string servername, int port)
        {
            // reset flag connection flag to no valid connection
            m_connection = 0;
            m_servername = servername;
            m_port = port;

            m_lasterrormessage = "";
            // A registry "debug" value of "true" (any case) or "1" turns on message box errors in
            // the native DLL. A missing value defaults to "false".
            string s = RegEdit.GetSetting("HKEY_CURRENT_USER\\Software\\Version One\\DbArchive\\Settings", "debug", "false");

            try
            {
                if (s.ToUpper() == "TRUE" || s == "1")
                    DbArchiveIF.UseMessageBoxErrors(1);
                else
                    DbArchiveIF.UseMessageBoxErrors(0);

                m_connection = DbArchiveIF.DbCSConnect(servername, port);
                return m_connection;
            }
            catch (Exception Ex)
            {
                m_lasterrormessage = "Missing dbcsarchive.dll. " + Ex.Message;
                return 0;
            }
        }
        //
        // Disconnect - return 0 on success
        //
        public int RemoteDisconnect()
        {
            return RemoteDisconnect(m_connection);
        }
        //
        // Disconnect - return 0 on success
        //
        public int RemoteDisconnect(int connection)
        {
            // reset connection flag to no valid connection
            m_connection = 0;
            // disconnect
            return DbArchiveIF.DbCSDisconnect(connection);
        }
        //
        // Sets logon token with remote database - returns document type count, 0 on failure
        //
        public int RemoteSetLogonToken()
        {
            return RemoteSetLogonToken(m_connection, m_SID);
        }
        //
        // Sets logon token with remote database - returns document type count, 0 on failure
        //
        public int RemoteSetLogonToken(int connection, int sid)
        {

            int ret;
            int numdoctypes = 0;

            // The cached structure file is removed so document types are reloaded for the new
            // token.
            DeleteDbArchiveStructureCache();

            try
            {
                
                // call DLL
                ret = DbArchiveIF.DbCSSetLogonToken(connection, sid);
                if (ret < 0)
                    return 0;

                // check user has access permissions
                numdoctypes = DbArchiveIF.DbCSGetNumDocumentTypes(connection);
                // A negative count means the token has no permissions. The connection is reopened
                // with token 0, and m_connection changes to the new handle.
                if (numdoctypes < 0) 
                {
                    DbArchiveIF.DbCSDisconnect(connection);
                    m_connection = DbArchiveIF.DbCSConnect(m_servername, m_port);
                    DbArchiveIF.DbCSSetLogonToken(m_connection, 0);
                    m_SID = 0;
                    return 0;   // no valid permissions
                }
                m_SID = sid;

                return numdoctypes;
            }
            catch (Exception Ex) // Missing DLL?.
            {
                m_lasterrormessage = Ex.Message;
                return 0;    // failure 
            }
        }
        //
        // Logs on to remote database - return nonzero on success
        //
        public int RemoteLogOn(string password, ref int failreason)
        {
            return RemoteLogOn(m_connection, m_username, password, ref failreason);
        }
        //
        // Logs on to remote database - return nonzero on success
        //
        public int RemoteLogOn(string username, string password, ref int failreason)
        {
            return RemoteLogOn(m_connection, username, password, ref failreason);
        }
        //
        // Logs on to remote database - return nonzero on success
        //
        public int RemoteLogOn(int connection, string username, string password, ref int failreason)
        {
            m_lasterr = 0;
            m_lasterrormessage = "";

            // need to delete the cache here
            DeleteDbArchiveStructureCache();


            // call DLL
            DbArchiveIF.DbCSSetLogonToken(connection, 0);
            // A return of zero means failure, and failreason holds a code from 1 to 7 that
            // LastLogonErr can read.
            m_SID = DbArchiveIF.DbCSLogon(connection, username, password, ref failreason);

            m_username = username;
            m_lasterr = failreason;

            // failreason contains details of error from logon call
            return m_SID;
        }
        void DeleteDbArchiveStructureCache()
        {
            // delete dbadoccache.dat file from temp folder
            string filename = Path.GetTempPath() + "dbadoccache.dat";
            if (File.Exists(filename))
            {
                try
                {
                    File.Delete(filename);
                }
                catch (Exception Ex)
                {
                    System.Console.WriteLine(Ex.Message);
                }
            }

        }
        //
        // Set DbArchive client dll to show error messages or not
        //
        public void RemoteMessageBoxErrors(int value)
        {
            DbArchiveIF.UseMessageBoxErrors(value);
        }
        //
        // Logs off from remote database - return 0 on success
        //
        public int RemoteLogOff(int connection)
        {
            // reset SID identifier to default of 0
            m_SID = 0;
            // call DLL
            return DbArchiveIF.DbCSLogoff(connection);
        }
        //
        // Gets server version
        //
        public int RemoteServerVersion()
        {
            return DbArchiveIF.DbCSServerVersion(m_connection);
        }
        //
        // Check dbarchive.dll has a given doc type definition
        // 
        public int RemoteHasServerDefFile(string doctypename)
        {
            return DbArchiveIF.DbCSHasServerDefFile(m_connection, doctypename);
        }
        //
        // Gets server version
        //
        public int RemoteServerVersion(int connection)
        {
            return DbArchiveIF.DbCSServerVersion(connection);
        }
        //
        // Gets document types from server
        //
        public int RemoteGetDocumentTypes()
        {
            return RemoteGetDocumentTypes(m_connection);
        }
        //
        // Gets document types from chosen connection
        //
        public int RemoteGetDocumentTypes(int connection)
        {
            // release list
            m_doctypes.Clear();

            int numdoctypes = 0;
            int ret;
            int iLoop;


            // When the count is negative the loop below does nothing, and the list stays empty.
            numdoctypes = DbArchiveIF.DbCSGetNumDocumentTypes(connection);
            // Index -1 serves as a preliminary call. A return of zero aborts and leaves the list
            // cleared with m_numdoctypes unchanged.
            ret = DbArchiveIF.DbCSGetDocumentTypeN(connection, -1);
            if (ret == 0) return 0;

            for (iLoop = 0; iLoop < numdoctypes; iLoop++)
            {
                DocumentType dtype = new DocumentType();
                // Types that fail to load are skipped, so the stored count can be lower than the
                // server's count and positions can have gaps.
                if(dtype.RemoteGetDocumentType(connection, iLoop, this))
                    m_doctypes.Add(dtype);
           }
            m_numdoctypes = m_doctypes.Count;
            return m_numdoctypes;
        }
        //
        // Releases document types
        //
        public void RemoteReleaseDocumentTypes()
        {
            // Releases the data held by each type but keeps the objects in the list. Use
            // ClearDocumentTypes to empty it.
            foreach (DocumentType dtype in m_doctypes)
            {
                dtype.RemoteReleaseDocumentType();
            }
        }
        //
        // Validates against DbArchive with cmd as VALIDATE or LOOKUP
        //
        public int RemoteLookup(int connection, string resultfile, string tags, int cmd)
        {
            return DbArchiveIF.DbCSLookup(connection, resultfile, tags, cmd);
        }
        //
        // find a document type given a case insensitive name
        //
        public DocumentType FindDocumentType(string name)
        {
            if (name == null) return null;

            List<DocumentType> l = m_doctypes.FindAll(
                delegate(DocumentType dtypetest)
                {
                    // Case-insensitive name match. When names repeat, the first loaded type is
                    // returned.
                    return dtypetest.Name.ToUpper() == name.ToUpper();
                }
                );
            if (l.Count == 0)
                return null;

            return l[0];
        }
        //
        // return document by id
        //
        public DocumentType FindDocumentType(int position)
        {
            List<DocumentType> l = m_doctypes.FindAll(
                delegate(DocumentType dtypetest)
                {
                    return dtypetest.Position == position;
                }
                );
            if (l.Count == 0)
                return null;

            return l[0];
        }
        //
        // Clears all document type lists
        //
        public void ClearDocumentTypes()
        {
            m_numdoctypes = 0;
            m_doctypes.Clear();
        }
    }
}
