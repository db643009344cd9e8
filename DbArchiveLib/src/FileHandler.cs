/*
 * Static helpers that build a path inside a titled subfolder of the temp folder and delete single
 * files or whole folders. They report failures through return values or ignore them.
 */
using System;
using System.IO;

namespace DbArchiveLib
{
    public class FileHandler
    {
        /// <summary>
        /// Builds the path and makes sure the folder exists, but creates no file. Example: prefix
        /// scan, extn .tif and title Job give the temp path plus Job\scan.tif. Returns null if the
        /// folder cannot be created.
        /// </summary>
        public static string GetTempFileName(string strprefix, string extn, string strtitle)
        {
            string strfolder = System.IO.Path.GetTempPath() + strtitle;
            string strout = null;

            strout = strfolder + "\\" + strprefix + extn;
            try
            {
                if (!Directory.Exists(strfolder))
                    Directory.CreateDirectory(strfolder);
                return strout;

            }
            catch (System.Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// A file that does not exist counts as deleted.
        /// </summary>
        public static bool DeleteFile(string name)
        {
            if (!File.Exists(name))
                return true;
            try
            {
                File.Delete(name);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Purges each immediate subfolder but keeps folder itself. Any error, including one from
        /// listing, is swallowed.
        /// </summary>
        public static void PurgeFolders(string folder)
        {
            try
            {
                string[] dirs = Directory.GetDirectories(folder);
                foreach (string dir in dirs)
                {
                    PurgeFolder(dir);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Deletes top-level files only, then tries a non-recursive delete, which fails silently if
        /// subfolders or undeleted files remain. Errors from listing the files are not caught here.
        /// </summary>
        public static void PurgeFolder(string strfolder)
        {
            if (!Directory.Exists(strfolder))
                return;
            string[] files = Directory.GetFiles(strfolder, "*.*");
            foreach (string strfile in files)
            {
                DeleteFile(strfile);
            }
            try
            {
                Directory.Delete(strfolder);
            }
            catch
            {
            }
        }
    }
}
