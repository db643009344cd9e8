/*
 * Loads, edits and writes a document list: a header line followed by one line per sheet. Each line
 * names a front image and its rotation, plus an optional back image and rotation. Every loader
 * clears or replaces the page list, parses each line with ParseDLPageData, and numbers sides
 * consecutively from 1, with a back taking the number after its front. The side lookups rely on
 * that numbering. Write produces the same text format that the file loader reads, and Copy and
 * EqualPages work on the pages field by field.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;

#endregion // End of Using Directives

namespace V1DocumentList
{
	/// <summary>
	/// Holds the list of pages making up a controlled document
	/// </summary>
	public class DListBase
	{
		#region Fields
        /// <summary>
        /// Sheets in order. Side position numbers are assigned by the loaders, not taken from the
        /// list index.
        /// </summary>
        private List<Page> m_pages;

		/// <summary>
		/// Set by the file loader; GetFolder derives m_folder from it.
		/// </summary>
		private string m_filename = null;

        private string m_folder = "";

        /// <summary>
        /// The first line of the list, with its double quotes removed.
        /// </summary>
        private string m_header = "";

        public string Header
        {
            get { return m_header; }
            set { m_header = value; }
        }

		public string Folder
		{
			get{ return m_folder; }
            set { m_folder = value; }
		}

        public List<Page> Pages
        {
            get { return m_pages; }
            set { m_pages = value; }
        }
        #endregion // End of Fields
		
		#region Properties

		public string Filename
		{
			get { return m_filename; }
            set { m_filename = value; }
		}

		#endregion // End of Properties

		#region Constructor

		/// <summary>
		/// Default contructor
		/// </summary>
		public DListBase()
		{
            m_pages = new List<Page>();
		}
		#endregion // End of Constructor

		#region Utility Methods

        /// <summary>
        /// Splits on every comma, so a name containing a comma produces more than four fields and
        /// the line is rejected.
        /// </summary>
        public static bool ParseDLPageData(string strin, out string frontname, out int frontrotation, out string backname, out int backrotation)
        {
            string[] arrpage = strin.Split(',');

            frontname = "";
            frontrotation = 0;
            backname = "";
            backrotation = 0;

            return(ParseDLPageData(arrpage, out frontname, out frontrotation, out backname, out backrotation));
        }

        public static bool ParseDLPageData(string[] arrpage, out string frontname, out int frontrotation, out string backname, out int backrotation)
        {
            char qc = '"';
            string sfrontrotation = "";
            string sbackrotation = "";

            frontname = "";
            frontrotation = 0;
            backname = "";
            backrotation = 0;

            /*  file format is
                "g7370782reqform.png",0,"g7370782continuation.png",0
            */

            // Ensure that we have 4 arrpage elements - namely, front image name, rotation
            // back image name, rotation. Missing back image name and rotation are empty strings
            // corresponding to index 2 and index 3.

            if (arrpage == null)
                return (false);

            // Exactly four fields are required. A front-only line must still carry two back
            // fields, such as "a.png",0,"",0 as written by Write.
            if (arrpage.Length != 4)
                return (false);

            // A rotation field that holds only spaces passes this check and then fails the number
            // parse below.
            if (String.IsNullOrEmpty(arrpage[0]) || String.IsNullOrEmpty(arrpage[1]))
                return (false);

            frontname = arrpage[0].Trim();

            // Quotes are removed anywhere in the name, not only at its ends.
            frontname = frontname.Replace(qc.ToString(), "");

            sfrontrotation = arrpage[1].Trim();

            if (!int.TryParse(sfrontrotation, out frontrotation))
                return (false);

            // Rotations are limited to the range 0 to 3.
            if ((frontrotation < 0) || (frontrotation > 3))
                return (false);

            // A quoted empty back field ("") is not empty at this point. It is parsed and yields
            // backname "" with its rotation, and the loaders treat an empty backname as no back
            // side.
            if (!String.IsNullOrEmpty(arrpage[2]))
            {
                if(String.IsNullOrEmpty(arrpage[3]))
                    return (false);

                backname = arrpage[2].Trim();

                backname = backname.Replace(qc.ToString(), "");

                sbackrotation = arrpage[3].Trim();

                if (!int.TryParse(sbackrotation, out backrotation))
                    return (false);

                if ((backrotation < 0) || (backrotation > 3))
                    return (false);
            }

            return (true);
        }

        /// <summary>
        /// Returns the part of m_filename before its last backslash, so C:\lists\doc.dl gives
        /// C:\lists. A name with no backslash, or with one only at the start, gives an empty
        /// string.
        /// </summary>
        private string GetFolder()
		{
			string sreturn = "";

			if(m_filename == null)
				return("");

			int n = m_filename.LastIndexOf("\\");

			if(n > 0)
                sreturn = m_filename.Substring(0, n);
			else
                sreturn = "";

            return (sreturn);
		}

        /// <summary>
        /// Gets the number of sides in the set of pages.
        /// </summary>
        /// <returns>The number of page sides.</returns>
        public int GetSidesCount()
        {
            // Counts one front per page plus a back wherever BackName is non-null; one two-sided
            // and one single-sided sheet give 3.
            int nCt = 0;

            foreach(Page opage in m_pages)
            {
                nCt++;

                if(opage.BackName != null)
                {
                    nCt++;
                }
            }

            return (nCt);
        }

        /// <summary>
        /// Gets a page side by the position of the page side.
        /// </summary>
        /// <param name="npos">The page position.</param>
        /// <param name="back">If set to <c>true</c> then get backing page back side, else front side.</param>
        /// <returns>The page containing the position.</returns>
        public Page GetPageBySidePosition(int npos, ref bool back)
        {
            // A linear search by side number. back reports which side matched, and it is left
            // unchanged when nothing matches and null is returned.
            foreach (Page opage in m_pages)
            {
                if(opage.FrontPosition == npos)
                {
                    back = false;   // no possibility of being the back of paper 

                    return (opage);
                }

                if(opage.BackName != null)
                {
                    if(opage.BackPosition == npos)
                    {
                        back = true;

                        return (opage);
                    }
                }
            }
            return (null);
        }

        /// <summary>
        /// Gets a page side by the position of the page side and the page index.
        /// </summary>
        /// <param name="npos">The side.</param>
        /// <param name="back">If set to <c>true</c> [back].</param>
        /// <param name="pageidx">The page index.</param>
        /// <returns>The page requested.</returns>
        public Page GetPageBySidePosition(int npos, ref bool back, ref int pageidx)
        {
            // pageidx counts the sheets passed before the match, giving the zero-based index of
            // the returned page. With no match, it ends equal to the page count.
            pageidx = 0;

            foreach (Page opage in m_pages)
            {
                if (opage.FrontPosition == npos)
                {
                    back = false;   // no possibility of being the back of paper 

                    return (opage);
                }

                if (opage.BackName != null)
                {
                    if (opage.BackPosition == npos)
                    {
                        back = true;

                        return (opage);
                    }
                }

                pageidx = pageidx + 1;
            }
            return (null);
        }

        /// <summary>
        /// Reloads from the stored filename, which must already be set through Filename or by an
        /// earlier load.
        /// </summary>
        public virtual bool LoadPages(ref string err)
        {
            return (LoadPages(m_filename, ref err));
        }

		/// <summary>
		/// Loads the pages for a controlled document
		/// </summary>
		/// <param name="filename">The document list file for the controlled document</param>
		/// <param name="err">Any error set in the event of a problem occurring</param>
		public virtual bool LoadPages(string filename, ref string err)
		{
			int nPp;

            StreamReader objsr;

            string ssdata;

            string sfrontname;
            int nfrontrotation;
            string sbackname;
            int nbackrotation;

            Page objpage;

            // The filename, folder and cleared list are updated before the file is opened, so a
            // failed load still leaves them changed.
            m_filename = filename;

            m_folder = GetFolder();

            m_pages.Clear();

            nPp = 0;

            char qc = '"';

            try
            {
                // Open and read errors are caught below and reported through err, and the using
                // block closes the file on every return path.
                using (objsr = File.OpenText(filename))
                {
                    m_header = objsr.ReadLine();    // header

                    if ((m_header == null) || (m_header == ""))
                    {
                        err = "Incorrect dl format";

                        return (false);
                    }

                    m_header = m_header.Replace(qc.ToString(), "");

                    while ((ssdata = objsr.ReadLine()) != null)
                    {
                        // On a bad line, the pages parsed so far stay in the list.
                        if (!ParseDLPageData(ssdata, out sfrontname, out nfrontrotation, out sbackname, out nbackrotation))
                        {
                            err = "Illegal data input to document list generator";

                            return (false);
                        }

                        objpage = new Page();

                        objpage.FrontName = sfrontname;
                        objpage.FrontRotation = nfrontrotation;

                        // For example, a two-sided first sheet takes positions 1 and 2, and the
                        // next sheet's front becomes 3.
                        ++nPp;

                        objpage.FrontPosition = nPp;

                        if (!String.IsNullOrEmpty(sbackname))
                        {
                            objpage.BackName = sbackname;

                            objpage.BackRotation = nbackrotation;

                            ++nPp;

                            objpage.BackPosition = nPp;
                        }

                        m_pages.Add(objpage);
                    }
                }
                return (true);
            }
            catch(Exception ioe)
            {
                err = "dl read. " + ioe.Message;

                return (false);
            }
        }

        /// <summary>
        /// Loads from lines held in memory: element 0 is the header and later elements are page
        /// lines. m_filename is left unchanged.
        /// </summary>
        public bool LoadPages(string folder, string[] arrpages, ref string strerrmsg)
        {
            int i = 0;
            char qc = '"';
            int nData = 0;
            string sfrontname;
            string sbackname;
            int nfrontrotation;
            int nbackrotation;

            m_folder = folder;

            m_pages.Clear();

            foreach (string smeta in arrpages)
            {
                if (i == 0)
                {
                    if (String.IsNullOrEmpty(smeta))
                    {
                        strerrmsg = "Illegal data input to document list generator";

                        return (false);
                    }
                    this.m_header = smeta.Replace(qc.ToString(), "");
                }

                if (i > 0)
                {
                    // The first empty element after the header ends the list successfully, and
                    // anything after it is ignored.
                    if (String.IsNullOrEmpty(smeta))
                        return (true);

                    if (!ParseDLPageData(smeta, out sfrontname, out nfrontrotation, out sbackname, out nbackrotation))
                    {
                        // Pages added before the bad line are kept.
                        strerrmsg = "Illegal data input to document list generator";

                        return (false);
                    }

                    Page odPg = new Page();

                    odPg.FrontName = sfrontname;

                    odPg.FrontRotation = nfrontrotation;

                    nData = nData + 1;

                    odPg.FrontPosition = nData;

                    if (!String.IsNullOrEmpty(sbackname))
                    {
                        odPg.BackName = sbackname;

                        odPg.BackRotation = nbackrotation;

                        nData = nData + 1;

                        odPg.BackPosition = nData;
                    }

                    m_pages.Add(odPg);
                }

                i++;
            }

            return (true);
        }

        /// <summary>
        /// Loads entries already split into four fields, with no header. A new list object replaces
        /// m_pages, so a list fetched earlier through Pages no longer reflects this instance.
        /// </summary>
        public bool LoadPages(string folder, List<string[]> arrpages, ref string strerrmsg)
        {
            m_pages = new List<Page>();

            this.Folder = folder;

            int nPp = 0;

            string sfrontname;
            int nfrontrotation;
            string sbackname;
            int nbackrotation;

            Page objpage;

            foreach (string[] smeta in arrpages)
            {
                if (!ParseDLPageData(smeta, out sfrontname, out nfrontrotation, out sbackname, out nbackrotation))
                {
                    strerrmsg = "Illegal data input to document list generator";

                    // Unlike the other loaders, this one empties the list when an entry is bad.
                    m_pages.Clear();

                    return (false);
                }

                objpage = new Page();

                objpage.FrontName = sfrontname;
                objpage.FrontRotation = nfrontrotation;

                ++nPp;

                objpage.FrontPosition = nPp;

                if (!String.IsNullOrEmpty(sbackname))
                {
                    objpage.BackName = sbackname;

                    objpage.BackRotation = nbackrotation;

                    ++nPp;

                    objpage.BackPosition = nPp;
                }

                this.m_pages.Add(objpage);
            }
            return (true);
        }

        /// <summary>
        /// Provides a default set of pages
		/// </summary>
		/// <param name="blob">Blob number</param>
		/// <param name="numpages">Total page sides in document</param>
		/// <param name="extn">Page image file extensions</param>
		public void BuildDefaultDocumentList(int blob, int numpages, string extn)
		{
			// Appends to the current pages without clearing them, and blob is not used. Names are
			// "pg" plus the 1-based number plus extn, so extn ".tif" gives pg1.tif, pg2.tif. Every
			// page is front-only, so numpages sides make numpages pages.
			for(int nidx = 0; nidx < numpages; nidx++)
			{
				Page objpage = new Page();

				objpage.FrontName = "pg" + (nidx + 1) + extn;

				objpage.FrontRotation = 0;

				objpage.FrontPosition = nidx + 1;

				m_pages.Add(objpage);
			}
        }

        /// <summary>
        /// Builds a new list with the same filename and folder and a field-by-field copy of every
        /// page, assigns it to outpages and also returns it. The header is not copied.
        /// </summary>
        public DListBase Copy(ref DListBase outpages)
        {
            outpages = new DListBase();

            outpages.Filename = this.m_filename;
            outpages.Folder = this.m_folder;
            
            foreach(Page opage in m_pages)
            {
                Page opageout = new Page();

                opageout.FrontName = opage.FrontName;
                opageout.FrontFileName = opage.FrontFileName;
                opageout.FrontRotation = opage.FrontRotation;
                opageout.FrontPosition = opage.FrontPosition;

                opageout.BackName = opage.BackName;
                opageout.BackFileName = opage.BackFileName;
                opageout.BackRotation = opage.BackRotation;
                opageout.BackPosition = opage.BackPosition;

                outpages.Pages.Add(opageout);
            }

            return (outpages);
        }

        /// <summary>
        /// Compares the pages in order across all eight page fields; folder, filename and header
        /// are not compared. Strings compare by value, so a null name and an empty name differ.
        /// </summary>
        public bool EqualPages(DListBase pages)
        {
            int nidx = 0;
            if (this.m_pages.Count != pages.Pages.Count)
                return(false);

            foreach(Page opagein in this.m_pages)
            {
                if ((opagein.FrontName != pages.Pages[nidx].FrontName) ||
                    (opagein.FrontFileName != pages.Pages[nidx].FrontFileName) ||
                    (opagein.FrontRotation != pages.Pages[nidx].FrontRotation) ||
                    (opagein.FrontPosition != pages.Pages[nidx].FrontPosition) ||
                    (opagein.BackName != pages.Pages[nidx].BackName) ||
                    (opagein.BackFileName != pages.Pages[nidx].BackFileName) ||
                    (opagein.BackRotation != pages.Pages[nidx].BackRotation) ||
                    (opagein.BackPosition != pages.Pages[nidx].BackPosition))
                {
                    return (false);
                }

                nidx++;
            }
            return(true);
        }

        /// <summary>
        /// Uses the header from the last load or from the Header property.
        /// </summary>
        public  bool Write(string FileName, ref string err)
        {
            return (Write(FileName, this.m_header, ref err));
        }

        /// <summary>
        /// Writes the controlled document files to the specified document list file
        /// </summary>
        /// <param name="FileName">The name of the document list file</param>
        /// <param name="err">Any error set in the event of a problem occurring</param>
        public  bool Write(string FileName, string header, ref string err)
		{
			try
			{
				using (StreamWriter sr = File.CreateText(FileName))
				{
                    // The header is written as given; the loaders strip quotes from it when
                    // reading it back.
                    sr.WriteLine(header);

                    foreach (Page opage in m_pages)
                    {
                        string sline = "";
                        sline = @"""" + opage.FrontName + @""",";
                        sline += opage.FrontRotation + ",";
                        // A null back is written as an empty quoted name with rotation 0, which
                        // ParseDLPageData reads back as an empty name, so the page reloads as
                        // front-only. Only names and rotations are written; file names are lost
                        // and positions are renumbered on load.
                        if (opage.BackName == null)
                        {
                            sline += @"""""" + ",0";
                        }
                        else
                        {
                            sline += @"""" + opage.BackName + @""",";
                            sline += opage.BackRotation;
                        }
                        sr.WriteLine(sline);
                    }
                }
                    
                return(true);
            }
			catch(Exception dbe)
			{
                // Creation and write errors end here, with the exception message after the fixed
                // prefix.
                err = "Write dl file error" + "\n" + dbe.Message;

				return(false);
			}	
		}

		#endregion // End of Utility Methods
	}
}
