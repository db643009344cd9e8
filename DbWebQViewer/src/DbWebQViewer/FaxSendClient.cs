using System;

using System.Diagnostics;
using System.Windows.Forms;

namespace DbWebQViewer
{
    /// <summary>
    /// This class provides a simple wrapper around the Fax Client to allow it to be called from the webviewer.
    /// </summary>
    public class FaxSendClient
    {
        #region Public Properties

        /// <summary>
        /// File path
        /// </summary>
        public string Folder
        {
            get
            {
                return m_folder;
            }
            set
            {
                m_folder = value;
            }
        }

        /// <summary>
        /// Delete files 
        /// </summary>
        public bool DeleteFiles
        {
            get
            {
                return m_deletefiles;
            }
            set
            {
                m_deletefiles = value;
            }
        }

        #endregion

        #region Private Long Value Members

        /// <summary>
        /// Copy of the title to display in the client window title bar.
        /// </summary>
        private string m_title = "";

        /// <summary>
        /// String holding the name of the fax client.
        /// </summary>
        private string m_appname = "";

        /// <summary>
        /// The arguments to send to the fax client.
        /// </summary>
        private string m_arguments = "";

        /// <summary>
        /// Copy of the storage path.
        /// </summary>
        private string m_folder = "";

        /// <summary>
        /// Whether or not to delete the files in the above folder after the fax client has finished.
        /// </summary>
        private bool m_deletefiles = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor for the FaxSendClient object.
        /// </summary>
        /// <param name="title">Title for the fax client window.</param>
        /// <param name="appname">The name of the application to fire up.</param>
        /// <param name="arguments">The arguments to send to the fax client.</param>
        public FaxSendClient(string title, string appname, string arguments)
        {
            m_title = title;
            m_appname = appname;
            m_arguments = arguments;
        }

        #endregion

        #region Public Interface Methods

        /// <summary>
        /// Starts the fax client, waits for it to exit and then optionally purges the folder.
        /// </summary>
        public void Send()
        {
            try
            {

                ProcessStartInfo startInfo = new ProcessStartInfo();
                // With UseShellExecute false, m_appname must name an executable rather than a
                // document to open. CreateNoWindow only affects console programs.
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.FileName = m_appname;
                startInfo.Arguments = m_arguments;
                // This blocks the calling thread until the fax client exits. Called from the UI
                // thread, the viewer stops responding meanwhile.
                using (Process proc = System.Diagnostics.Process.Start(startInfo))
                {
                    // Wait (indefinitely) for the process to exit.
                    proc.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                // Any failure to start or wait is shown to the user, and the folder purge below
                // still runs.
                MessageBox.Show(ex.ToString(), "Fax", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The folder is purged only when DeleteFiles is set and Folder is not empty.
            if (m_deletefiles == false)
                return;
            if (String.IsNullOrEmpty(m_folder))
                return;
            DbArchiveLib.FileHandler.PurgeFolder(m_folder);
        }
        #endregion

    }
}
