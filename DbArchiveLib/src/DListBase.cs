/*
 * Reads a document list text file into an ordered list of Page objects, one per data line, each
 * with a front side and an optional back side. LoadPages stores the file name and derives its
 * folder. It checks each comma-separated line with ParseDLPageData and IsNameInFolder, and numbers
 * the sides one after another across the whole list. GetSidesCount and GetPageBySidePosition read
 * that numbering back, so pages must be loaded or built before they are called.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DbArchiveLib
{
    public class DListBase
    {
        /// <summary>
        /// Null until a list is loaded or Filename is set; GetFolder treats null as no folder.
        /// </summary>
        private string m_filename = null;
        private string m_folder = "";
        private List<Page> m_pages;

        public string Folder { get { return m_folder; } set { m_folder = value; } }
        public List<Page> Pages { get { return m_pages; } set { m_pages = value; } }
        public string Filename { get { return m_filename; } set { m_filename = value;} }

        public DListBase()
        {
            m_pages = new List<Page>();
        }

        /// <summary>
        /// Cuts the path at its last backslash only, so forward slashes do not count as separators.
        /// Example: C:\docs\list.dl gives C:\docs, while list.dl, or \list.dl with the backslash at
        /// position 0, gives an empty folder.
        /// </summary>
        private string GetFolder()
        {
            string strfolder = "";
            int pos;

            if (m_filename == null)
                return "";
            pos = m_filename.LastIndexOf("\\");
            if (pos <= 0)
                strfolder = "";
            else
                strfolder = m_filename.Substring(0, pos);

            return strfolder;
        }
        /// <summary>
        /// Null or empty passes, which covers a missing back side. Invalid path characters, any
        /// colon, a rooted path or any segment that trims to .. fails. Example: sub\p1.tif and
        /// a..b.tif pass, while ..\p1.tif and sub/../p1.tif fail.
        /// </summary>
        private static bool IsNameInFolder(string name)
        {
            if (string.IsNullOrEmpty(name))
                return true;
            if (name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || name.Contains(":") || Path.IsPathRooted(name))
                return false;
            foreach (string part in name.Split('\\', '/'))
            {
                if (part.Trim() == "..")
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Counts one side per page plus one for each non-null BackName. LoadPages sets BackName
        /// only for non-empty names, so after a load this equals the highest side position.
        /// </summary>
        public int GetSidesCount()
        {
            int n = 0;
            foreach (Page objpage in m_pages)
            {
                n++;
                if (objpage.BackName != null)
                {
                    n++;
                }
            }
            return n;
        }
        /// <summary>
        /// Returns the first page whose front or back position equals npos, testing the front
        /// first, and sets back to show which side matched. On no match it returns null and leaves
        /// back unchanged. Example from LoadPages numbering: page A with a back and page B without
        /// give A front 1, A back 2, B front 3.
        /// </summary>
        public Page GetPageBySidePosition(int npos, ref bool back)
        {
            foreach (Page objpage in m_pages)
            {
                if (objpage.FrontPosition == npos)
                {
                    back = false;
                    return objpage;
                }
                if (objpage.BackName != null)
                {
                    if (objpage.BackPosition == npos)
                    {
                        back = true;
                        return objpage;
                    }
                }
            }
            return null;
        }

        //cols from csv file
        public static bool ParseDLPageData(string strin, out string frontname, out int frontrotation, out string backname, out int backrotation)
        {
            // Splits on every comma and ignores quotes, so a name that contains a comma makes more
            // than four fields, which the array overload rejects.
            string[] arrin = strin.Split(new char[] { ',' });
            frontname = "";
            frontrotation = 0;
            backname = "";
            backrotation = 0;
            return ParseDLPageData(arrin, out frontname, out frontrotation, out backname, out backrotation);
        }
        /// <summary>
        /// Needs exactly four columns: front name, front rotation, back name, back rotation. The
        /// front pair is required, and each rotation must parse as an integer from 0 to 3. Double
        /// quotes are stripped anywhere in a name. A back name without a rotation fails. Example:
        /// "p1.tif",1,p2.tif,0 succeeds, while p1.tif,4,, fails on range.
        /// </summary>
        public static bool ParseDLPageData(string[] arrpage, out string frontname, out int frontrotation, out string backname, out int backrotation)
        {
            char squot = '"';
            string strfrontname = "";
            string strbackname = "";

            frontname = "";
            frontrotation = 0;
            backname = "";
            backrotation = 0;

            if (arrpage == null)
                return false;
            if (arrpage.Length != 4)
                return false;
            if (string.IsNullOrEmpty(arrpage[0]) || string.IsNullOrEmpty(arrpage[1]))
                return false;
            frontname = arrpage[0].Trim();
            frontname = frontname.Replace(squot.ToString(), "");
            strfrontname = arrpage[1].Trim();
            if (!(int.TryParse(strfrontname, out frontrotation)))
                return false;
            if ((frontrotation < 0) || (frontrotation > 3))
                return false;

            if (!string.IsNullOrEmpty(arrpage[2]))
            {
                if (string.IsNullOrEmpty(arrpage[3]))
                    return false;
                backname = arrpage[2].Trim();
                backname = backname.Replace(squot.ToString(), "");
                strbackname = arrpage[3].Trim();
                if (!(int.TryParse(strbackname, out backrotation)))
                    return false;
                if ((backrotation < 0) || (backrotation > 3))
                    return false;
            }

            return true;

        }
        public virtual bool LoadPages(ref string err)
        {
            return LoadPages(m_filename, ref err);
        }
        public virtual bool LoadPages(string filename, ref string err)
        {
            string strtitle;
            Page objpage;
            string frontname = null;
            string backname = null;
            int frontangle = 0, backangle = 0;
            int frontside = 0;
            char squot = '"';

            // The name, folder and cleared list are set before the file opens, so a failed load
            // keeps the new name and any pages added before the bad line.
            m_filename = filename;
            m_folder = GetFolder();

            m_pages.Clear();

            try
            {
                using (StreamReader sr = File.OpenText(filename))
                {
                    // The first line is a title: it must be non-empty and is never parsed as page
                    // data.
                    strtitle = sr.ReadLine();
                    if ((strtitle == null) || (strtitle == ""))
                    {
                        err = "Incorrect dl format";
                        return false;
                    }
                    strtitle = strtitle.Replace(squot.ToString(), "");
                    string strdata;
                    while ((strdata = sr.ReadLine()) != null)
                    {
                        // Any line that fails, including a blank line, aborts the whole load.
                        if (!ParseDLPageData(strdata, out frontname, out frontangle, out backname, out backangle))
                        {
                            err = ("Illegal data input to document list generator");
                            return false;
                        }
                        if (!IsNameInFolder(frontname) || !IsNameInFolder(backname))
                        {
                            err = ("Illegal data input to document list generator");
                            return false;
                        }

                        objpage = new Page();
                        objpage.FrontName = frontname;
                        objpage.FrontRotation = frontangle;
                        frontside++; 
                        objpage.FrontPosition = frontside;

                        if (!string.IsNullOrEmpty(backname))
                        {
                            objpage.BackName = backname;
                            objpage.BackRotation = backangle;
                            frontside++;
                            objpage.BackPosition = frontside;
                        }

                        m_pages.Add(objpage);

                    }
                }
	        }
	        catch (Exception e)
	        {
		        // A missing or unreadable file is reported through err, not thrown.
		        err = ("dl read. " + e.Message);
		        return false;
	        }

            return true;

        }
        /// <summary>
        /// Appends numpages front-only pages named pg1, pg2 and so on, each followed by extn, at
        /// positions 1 to numpages. Existing pages are kept, so positions can repeat.
        /// </summary>
        public void BuildDefaultDocumentList(int blob, int numpages, string extn)
        {
            for (int n = 0; n < numpages; n++)
            {
                Page p = new Page();
                p.FrontName = "pg" + (n + 1) + extn;
                p.FrontRotation = 0;
                p.FrontPosition = n + 1;
                m_pages.Add(p);
            }
        }

    }
}
