/*
 * Extends DbArchiveClient with BLOB access. Each GetBLOBContainer call purges the previous
 * container's cached files, makes sure a connection to the requested server and port and a logon
 * session exist, then builds a new BlobContainer for the BLOB. Only one container is held at a
 * time. PurgeUnusedCache sweeps the shared temp "DbQuery" folder for "~<blob>" markers and deletes
 * all cached files of each such BLOB. The finalizer logs off a session this object opened and
 * closes the connection.
 */
using System;

using System.IO;

namespace DbArchiveLib
{
    public class DbQuery : DbArchiveClient
    {
        private bool m_autologoff = false; //only set to true if logon in this DLL

        /// <summary>
        /// The current container, or null after a failed GetBLOBContainer.
        /// </summary>
        private BlobContainer m_blobcontainer;

        public BlobContainer Blobcontainer
        {
            get { return m_blobcontainer; }
        }
        public DbQuery()
            : base() 
        {

        }
        /// <summary>
        /// Logs off only a session opened by the username overload, but closes the connection
        /// whichever overload opened it.
        /// </summary>
        ~DbQuery()
        {
            if (m_autologoff && SID != 0)
            {
                RemoteLogOff(Connection);
            }
            if (Connection != 0)
                RemoteDisconnect(Connection);
        }
        /// <summary>
        /// For each file whose name starts with "~", the rest of the name is parsed as a BLOB
        /// number. "~42" gives 42, while a name such as "~42.tmp" does not parse and is skipped. An
        /// exception stops the whole sweep and is only written to the console.
        /// </summary>
        public void PurgeUnusedCache()
        {
            int blob = 0;
            string cachefolderpath = Path.GetTempPath() + "DbQuery";
            string[] dirs;
            string filename = "";
            int separator;
            string blobname;

            try
            {
                dirs = Directory.GetFiles(cachefolderpath, "~*");

                foreach (string file in dirs)
                {
                    separator = file.LastIndexOf(Path.DirectorySeparatorChar);
                    if (separator > 0)
                    {
                        filename = file.Substring(separator + 1, file.Length - (separator + 1));
                        if (filename.Length > 1)
                        {
                            blobname = filename.Substring(1, filename.Length - 1);
                            if (int.TryParse(blobname, out blob))
                            {
                                DeleteBlobFiles(blob);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }
        }
        /// <summary>
        /// Deletes every file of the blob ("&lt;blob&gt;.dl", "&lt;blob&gt;_*") and removes the
        /// marker only when all deletions succeed, so a later pass retries.
        /// </summary>
        private void DeleteBlobFiles(int blob)
        {
            string cachefolderpath = Path.GetTempPath() + "DbQuery";
            string[] dirs;
            string searchstring;
            bool bret = false;
            bool ballfilesdeleted = true;
            string signamefilename = FileHandler.GetTempFileName("~" + blob.ToString(), "", "DbQuery");
            // "42*" also matches "42.dl" and "421_0.tif", so the check below looks at the
            // character just after the number. For blob 1, "12_0.tif" has "2" there and is kept.
            // "1_0.tif" and "1.dl" have "_" or "." there and are deleted.
            searchstring = blob.ToString() + "*";

            try
            {
                dirs = Directory.GetFiles(cachefolderpath, searchstring);

                foreach (string file in dirs)
                {
                    // A digit after the number means another blob, such as 12 for blob 1.
                    if (char.IsDigit(Path.GetFileName(file)[searchstring.Length - 1])) continue;
                    bret = FileHandler.DeleteFile(file);
                    if (!bret) ballfilesdeleted = false;
                    Console.WriteLine(file);
                }

                if (ballfilesdeleted)
                {
                    FileHandler.DeleteFile(signamefilename);
                }

                return;
            }
            catch (Exception e)
            {
                Console.WriteLine("The process failed: {0}", e.ToString());
            }
        }
        /// <summary>
        /// Releases any previous container's files first, reuses the connection when it still
        /// applies, and sets the given logon token on a new connection or when it differs.
        /// </summary>
        public BlobContainer GetBLOBContainer(string servername, int port, int sid, int blob)
        {
            int nret = 0;
            bool bret = false;
            if (m_blobcontainer != null)
            {
                m_blobcontainer.Purge();
                m_blobcontainer = null;
            }
            // Reconnects when there is no connection or when the server name or the port differs.
            if ((Connection == 0) || (servername.ToUpper() != Servername.ToUpper() || port != Port))
            {
                nret = RemoteConnect(servername, port);
                if (nret == 0)
                {
                    // A message already recorded by RemoteConnect is kept. The generic text is
                    // used only when none was set.
                    if (LastErrorMessage == "")
                        LastErrorMessage = "Unable to establish a DbArchive connection.";
                    return null;
                }
            }
            // nret is non-zero only when RemoteConnect ran in this call; a reused connection
            // leaves it at 0.
            if (nret != 0 || SID != sid)
            {
                nret = RemoteSetLogonToken(Connection, sid);
                if (nret <= 0)
                {
                    LastErrorMessage = "Unable to set DbArchive logon token.";
                    return null;
                }
            }

            m_blobcontainer = new BlobContainer();

            bret = m_blobcontainer.GetContainer(Connection, blob);
            // On failure the container's own message is copied up and the container is dropped, so
            // Blobcontainer returns null.
            if (!bret)
            {
                LastErrorMessage = m_blobcontainer.LastErrorMessage;
                m_blobcontainer = null;
                return null;
            }
            return m_blobcontainer;
        }
        /// <summary>
        /// Same as the token overload, but logs on only when no session exists yet (a new connection
        /// gets the existing session's token), and marks a session it opened for automatic log-off.
        /// </summary>
        public BlobContainer GetBLOBContainer(string servername, int port, string username, string password, int blob)
        {
            int nret = 0;
            bool bret = false;
            int nlogontries = 0;
            int nlogon = 0;

            if (m_blobcontainer != null)
            {
                m_blobcontainer.Purge();
                m_blobcontainer = null;
            }

            if (Connection == 0 || (servername.ToUpper() != Servername.ToUpper()) || (port != Port))
            {
                nret = RemoteConnect(servername, port);
                if (nret == 0)
                {
                    if (LastErrorMessage == "")
                        LastErrorMessage = "Unable to establish a DbArchive connection.";
                    return null;
                }
            }

            // An existing session is kept even for a different username; the credentials are used
            // only when SID is 0.
            if (SID == 0)
            {
                nlogon = RemoteLogOn(Connection, username, password, ref nlogontries);
                if (nlogon == 0)
                {
                    LastErrorMessage = "DbArchive logon authentication failed. " + LastLogonErr;
                    return null;
                }
                m_autologoff = true;
            }
            else if (nret != 0 && RemoteSetLogonToken(Connection, SID) <= 0)
            {
                LastErrorMessage = "Unable to set DbArchive logon token.";
                return null;
            }

            m_blobcontainer = new BlobContainer();

            bret = m_blobcontainer.GetContainer(Connection, blob);
            if (!bret)
            {
                LastErrorMessage = m_blobcontainer.LastErrorMessage;
                m_blobcontainer = null;
                return null;
            }
            return m_blobcontainer;
        }
    }
}
