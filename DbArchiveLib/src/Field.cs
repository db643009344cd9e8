/*
 * Holds one field's metadata, read through DbArchiveIF calls for a document type handle and a
 * field position. RemoteGetField fetches the name and flags first. It rejects the field when flag
 * bit 2 is set, the name is missing or empty, or the name starts with an underscore. Only then
 * does it fetch the display name, comment, max length, size and type. Each fetch sets a marker,
 * and Information refuses a summary until the name, type and max length are marked.
 */
using System;
using System.Text;

namespace DbArchiveLib
{
    public class Field
    {
        private string	    m_name;
        private string	    m_displayname;
        private string	    m_comment;
        private int		    m_maxlength;
        private int		    m_type;
        private int		    m_size;
        private int         m_Position;
        private IDocumentType     m_DocumentType;
        private int         m_Permissions;
        
        /// <summary>
        /// Set by the fetch methods; Information requires bname, btype and bmaxlength.
        /// </summary>
        private bool	bname = false;
        private bool	bdisplayname = false;
        private bool	bcomment = false;
        private bool	bmaxlength = false;
        private bool	btype = false;
        private bool	bsize = false;
        private bool	bpermissions = false;


        public Field()
        {
            m_name = null;
            m_displayname = null;
            m_comment = null;
            m_maxlength = 0;
            m_type = 0;
            m_size = 0;
            m_Position = 0;
            m_DocumentType = null;
            m_Permissions = 0;
        }
        public int Permissions { get { return m_Permissions; }}
        public IDocumentType DocumentType { get { return m_DocumentType; }}
        public int Position { get { return m_Position; } }
        public int Size { get { return m_size; } }
        public string Name { get { return m_name; } }
        public string DisplayName { get { return m_displayname; } }
        public string Comment { get { return m_comment; } }
        public int Maxlength { get { return m_maxlength; } }
        public int Type { get { return m_type; } }

        /// <summary>
        /// Returns false for a field to skip and true otherwise. Type becomes 1 normally, 2 for a
        /// name exactly FTS and 3 for exactly BLOB. Position and document type are stored even for
        /// a rejected field. A rejected field never has its max length or type read, so Information
        /// on a new Field rejected here returns null. The Image ID display name applies to BLOB in
        /// any letter case and replaces the fetched display name.
        /// </summary>
        public bool RemoteGetField(int hdoctype, int pos, IDocumentType idoctype, ref int type)
        {
            type = 1;
            m_Position = pos;
            m_DocumentType = idoctype;

            // If this fetch returns 0, m_name keeps its earlier value, which is null on a new
            // Field, and the checks below reject it.
            RemoteGetFieldName(hdoctype, pos);

            RemoteGetFieldFlags(hdoctype, pos);
            if (Convert.ToBoolean(m_Permissions & 2))
                return false;

            if (m_name == null)
                return false;
            if (m_name.Length == 0)
                return false;
            if (m_name.Substring(0, 1) == "_")
                return false;

            if (m_name == "FTS")
                type = 2;
            if (m_name == "BLOB")
                type = 3;

            RemoteGetFieldDisplayName(hdoctype, pos);
            RemoteGetFieldComment(hdoctype, pos);
            RemoteGetFieldMaxLength(hdoctype, pos);
            RemoteGetFieldSize(hdoctype, pos);
            RemoteGetFieldType(hdoctype, pos);

            if (m_name.ToUpper() == "BLOB")
                m_displayname = "Image ID";

            return true;
        }
        /// <summary>
        /// Passes a 256-character buffer with its size. A zero result leaves m_name and bname
        /// unchanged and returns null.
        /// </summary>
        private string RemoteGetFieldName(int hdoctype, int pos)
        {
            int n;
            StringBuilder s1 = new StringBuilder(256);

            n = DbArchiveIF.DbCSGetFieldName(hdoctype, pos, s1, 256);
            if (n == 0)
                return null;
            m_name = s1.ToString();
            bname = true;
            return m_name;
        }
        /// <summary>
        /// Same pattern as the name fetch: a zero result keeps the previous display name.
        /// </summary>
        private string RemoteGetFieldDisplayName(int hdoctype, int pos)
        {
            int n;
            StringBuilder s1 = new StringBuilder(256);

            n = DbArchiveIF.DbCSGetFieldDisplayName(hdoctype, pos, s1, 256);
            if (n == 0)
                return null;
            m_displayname = s1.ToString();
            bdisplayname = true;
            return m_displayname;
        }
        private string RemoteGetFieldComment(int hdoctype, int pos)
        {
            int n;
            StringBuilder s1 = new StringBuilder(256);

            n = DbArchiveIF.DbCSGetFieldComment(hdoctype, pos, s1, 256);
            if (n == 0)
                return null;
            m_comment = s1.ToString();
            bcomment = true;
            return m_comment;
        }
        /// <summary>
        /// Numeric fetches have no failure check: the returned value is stored and the marker set.
        /// </summary>
        private int RemoteGetFieldMaxLength(int hdoctype, int pos)
        {
            m_maxlength = DbArchiveIF.DbCSGetFieldMaxLen(hdoctype, pos);
            bmaxlength = true;
            return m_maxlength;
        }
        private int RemoteGetFieldSize(int hdoctype, int pos)
        {
            m_size = DbArchiveIF.DbCSGetFieldSize(hdoctype, pos);
            bsize = true;
            return m_size;
        }
        private int RemoteGetFieldFlags(int hdoctype, int pos)
        {
            m_Permissions = DbArchiveIF.DbCSGetFieldFlags(hdoctype, pos);
            bpermissions = true;
            return m_Permissions;
        }
        /// <summary>
        /// The value the call writes to o is discarded; only the return value becomes the type.
        /// </summary>
        private int RemoteGetFieldType(int hdoctype, int pos)
        {
            int o = 0;
            m_type = DbArchiveIF.DbCSGetFieldType(hdoctype, pos, ref o);
            btype = true;
            return m_type;
        }
        /// <summary>
        /// Returns null until the name, type and max length have been fetched. Otherwise it gives
        /// name:typename and adds the max length in brackets for code 9 (String). An unmatched code
        /// leaves the type name empty. Example: String field NAME with max length 40 gives
        /// NAME:String(40).
        /// </summary>
        public string Information()
        {
            string typestr = "";
            string infostr = "";

            if (!btype || !bname || !bmaxlength)
                return null;

            if (m_type == 12)
                typestr = "Blob";
            else if (m_type == 5)
                typestr = "Byte";
            else if (m_type == 13)
                typestr = "Currency";
            else if (m_type == 10)
                typestr = "Date";
            else if (m_type == 7)
                typestr = "Dword";
            else if (m_type == 8)
                typestr = "Floating point";
            else if (m_type == 3)
                typestr = "Int16";
            else if (m_type == 2)
                typestr = "Int32";
            else if (m_type == 4)
                typestr = "Int8";
            else if (m_type == 1)
                typestr = "Integer";
            else if (m_type == 9)
                typestr = "String";
            else if (m_type == 11)
                typestr = "Time";
            else if (m_type == 6)
                typestr = "Word";
            else if (m_type == 0)
                typestr = "Unknown";

            infostr = m_name + ":" + typestr;
            if (m_type == 9)
            {
                infostr += "(" + m_maxlength + ")";
            }

            return infostr;
        }
    }
}
