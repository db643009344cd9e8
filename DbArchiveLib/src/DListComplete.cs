/*
 * Extends the base loader so that each page also gets full file paths, made by joining the list's
 * folder with the page names after a successful load. Those paths are then used to list, check for
 * or delete the list file together with its images.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DbArchiveLib
{
    public class DListComplete : DListBase
    {
        public override bool LoadPages(ref string err)
        {
            return LoadPages(Filename, ref err);
        }
        public override bool LoadPages(string filename, ref string err)
        {
            // Paths are filled only when the load succeeds, so pages kept from a failed load have
            // none.
            bool b = base.LoadPages(filename, ref err);
            if (b)
                UpdateFilenames();
            return b;
        }
        private void UpdateFilenames()
        {
            // A list given with no folder keeps its names relative, beside the list.
            string prefix = (Folder == "") ? "" : Folder + "\\";
            foreach (Page objpage in Pages)
            {
                if (objpage.FrontName != null)
                    objpage.FrontFileName = prefix + objpage.FrontName;
                if (objpage.BackName != null)
                    objpage.BackFileName = prefix + objpage.BackName;
            }
        }
        /// <summary>
        /// The list file comes first, then each page's front and back paths in page order. A null
        /// Filename is still added.
        /// </summary>
        public List<string> GetContents()
        {
            List<string> objcontents = new List<string>();
            objcontents.Add(Filename);
            AppendImages(ref objcontents);

            return objcontents;
        }
        public List<string> GetImages()
        {
            List<string> objimages = new List<string>();
            AppendImages(ref objimages);
            return objimages;
        }
        /// <summary>
        /// Joins the GetContents entries with a newline between each pair. Returns null when
        /// Filename is null.
        /// </summary>
        public string GetContents(string strdelim)
        {
            string strout = null;

            List<string> objimages = GetContents();

            if (Filename == null)
                return null;
            if (objimages.Count == 0)
                return null;

            foreach (string strimage in objimages)
            {
                if (strout != null)
                    strout += "\n";
                strout += strimage;
            }

            if (strout == null)
                return null;

            return strout;
        }
        private void AppendImages(ref List<string> objimages)
        {
            if (objimages == null)
                objimages = new List<string>();
            foreach (Page objpage in Pages)
            {
                if (objpage.FrontFileName != null)
                    objimages.Add(objpage.FrontFileName);
                if (objpage.BackFileName != null)
                    objimages.Add(objpage.BackFileName);
            }
        }
        /// <summary>
        /// Deletes the list file, then every image path. The result of each deletion is not
        /// checked.
        /// </summary>
        public void DeleteFiles()
        {
            FileHandler.DeleteFile(Filename);
            List<string> objimages = GetImages();
            foreach (string strimage in objimages)
            {
                FileHandler.DeleteFile(strimage);
            }
        }
        /// <summary>
        /// Stops at the first missing entry. File.Exists returns false for null, so an unset
        /// Filename also gives false.
        /// </summary>
        public Boolean FilesExist()
        {
            List<string> objcontents = null;

            objcontents = GetContents();
            foreach (string file in objcontents)
            {
                if (!File.Exists(file))
                    return false;
            }
            return true;
        }

    }
}
