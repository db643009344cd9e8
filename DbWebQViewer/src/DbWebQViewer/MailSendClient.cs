/*
 * Holds the details of one outgoing mail and, on Send, starts a separate executable without a
 * window, waits for it to exit, then may purge a folder. Callers build it through the constructor,
 * set Folder and DeleteFiles, then call Send; the purge depends on both properties being set
 * before that call.
 */
using System;

namespace DbWebQViewer
{
    public class MailSendClient
    {
        public string Folder       // this folder may need to be deleted after sending email (temp folder likely)
        {
            get { return m_folder; }
            set { m_folder = value; }
        }

        public bool DeleteFiles   // may want to delete files after send
        {
            get { return m_deletefiles; }
            set { m_deletefiles = value; }
        }


        private string m_name = "";
        private string m_address =  "";
        private string m_subject = "";
        private string m_message =  "";
        private string m_attachments = "";
        private int m_attachmentscount = 0;
        private string m_title = "";
        private string m_folder = "";
        private bool m_deletefiles = false;

        public MailSendClient(string title, string name, string address, string subject, string message, string attachments, int count)
        {
            m_title = title;
            m_name = name;
            m_address = address;
            m_subject = subject;
            m_message = message;
            m_attachments = attachments;
            m_attachmentscount = count;
        }

        /// <summary>
        /// Blocks until the started process exits; with DeleteFiles false, or Folder null or empty,
        /// nothing is removed.
        /// </summary>
        public void Send()
        {
            TryEmailSend("DbWebQ",@"C:\Development\VS2008\DbArchive\DbMapiEx\Debug\DbMapiEx.exe", "");

            // purge folders
            if (m_deletefiles)
            {
                if (String.IsNullOrEmpty(m_folder))
                    return;

                DbArchiveLib.FileHandler.PurgeFolder(m_folder);
            }
            
        }

        /// <summary>
        /// UseShellExecute false makes FileName run directly as an executable and lets
        /// CreateNoWindow take effect; WaitForExit keeps the purge in Send from starting while the
        /// process still runs.
        /// </summary>
        private void TryEmailSend(string title, string appname, string arguments)
        {
            System.Diagnostics.ProcessStartInfo startinfo = new System.Diagnostics.ProcessStartInfo();
            startinfo.CreateNoWindow = true;
            startinfo.UseShellExecute = false;
            startinfo.FileName = appname;
            startinfo.Arguments = arguments;

            using (System.Diagnostics.Process pr = System.Diagnostics.Process.Start(startinfo))
            {
                pr.WaitForExit();
            }
        }
    }
}
