using System;
using System.Collections.Generic;
using System.Linq;

namespace DbWebQViewer
{
    /// <summary>
    /// Class to encapsulate all tag data functions.
    /// </summary>
    public class Tags
    {
        #region Public Tag data managment methods

        /// <summary>
        /// CHanges a string tag block to a Tag block, using a param array from GetTagData.
        /// </summary>
        /// <param name="arrdata">Param array of tag data.</param>
        public bool GetData(string[] arrdata)
        {
            string documenttypename = "" ;
            string[] splitdata = new string[2];

            // Both lists are cleared before the null check. A null array therefore leaves no tags,
            // returns false, and keeps the previous DocumentTypeName.
            m_names.Clear();
            m_values.Clear();

            if (arrdata == null) return false ;

            foreach (string s in arrdata)
            {
                if (String.IsNullOrEmpty(s))
                    continue;

                // The first non-empty entry is the document type name and is taken whole, without
                // splitting.
                if (documenttypename == "")
                {
                    documenttypename = s;
                    continue;
                }

                splitdata[0] = "";
                splitdata[1] = "";
                // Entries that Split rejects are dropped. Duplicate names are all kept here,
                // unlike AddTagData.
                if (DbArchiveLib.Common.Split(s, ref splitdata[0], ref splitdata[1], ':') == false)
                    continue;

                string name = splitdata[0];
                string value = splitdata[1];
                m_names.Add(name);
                m_values.Add(value);
            }

            // When the array holds only null or empty entries, the previous DocumentTypeName is
            // kept.
            if (String.IsNullOrEmpty(documenttypename) == false)
                m_documenttypename = documenttypename;

            return true;
        }

        /// <summary>
        /// Converts the member names and values into a suitable string to post back in a URL.
        /// </summary>
        public string TagsToURLPart()
        {
            // Tags are numbered by list position. Example: type "INV" with one tag A:1 gives
            // "DocId=INV&T0F=A&T0V=1". Names and values are URL-encoded (UTF-8).
            string part = "DocId=" + m_documenttypename;
            for (int i = 0; i < m_names.Count; i++)
            {
                part = part + "&T" + i + "F=" + System.Web.HttpUtility.UrlEncode(m_names[i]);
                part = part + "&T" + i + "V=" + System.Web.HttpUtility.UrlEncode(m_values[i]);
            }
            return part;
        }

        /// <summary>
        /// Function to lookup a tag and obtain its value.
        /// </summary>
        /// <param name="name">Tag name</param>
        /// <param name="value">Value of tag, set when found</param>
        /// <returns>Index of tag or -1 if not found</returns>
        public int FindTagData(string name, ref string value)
        {
            int i = 0;
            foreach (string s in m_names)
            {
                // Names are compared in upper case and the first match wins. The index returned is
                // valid for both m_names and m_values.
                if (s.ToUpper() == name.ToUpper())
                {
                    value = m_values[i];
                    return i;
                }
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Routine to add a name/value pair to the tags data.
        /// </summary>
        /// <param name="name">Name of pair.</param>
        /// <param name="value">Value of pair.</param>
        public void AddTagData(string name, string value)
        {
            string curvalue = "" ;
            // An existing tag is updated in place, so it keeps its position and its T-number in
            // TagsToURLPart.
            int index = FindTagData(name, ref curvalue);

            if (index < 0)
            {
                m_names.Add(name);
                m_values.Add(value);
            }
            else
                m_values[index] = value;
        }
        #endregion

        #region Private tag members

        /// <summary>
        /// Tag names.
        /// </summary>
        private List<string> m_names = new List<string> ();

        /// <summary>
        /// Tag values.
        /// </summary>
        private List<string> m_values = new List<string>();

        /// <summary>
        /// Document type identifier if used.
        /// </summary>
        private string m_documenttypename = "";

        #endregion

        #region Public Tag properties

        /// <summary>
        /// Exposes the member variable m_documenttypename as a public property.
        /// </summary>
        public string DocumentTypeName
        {
            get
            {
                return m_documenttypename;
            }
            set
            {
                m_documenttypename = value;
            }
        }

        /// <summary>
        /// Exposes the member variable m_names as a public property.
        /// </summary>
        public List<string> Names
        {
            get
            {
                // The live list is returned. Anyone adding or removing names must do the same to
                // Values, because TagsToURLPart and FindTagData index both lists together.
                return m_names;
            }
        }

        /// <summary>
        /// Exposes the member variable m_values as a public property.
        /// </summary>
        public List<string> Values
        {
            get
            {
                return m_values;
            }
        }
        #endregion

    }
}
