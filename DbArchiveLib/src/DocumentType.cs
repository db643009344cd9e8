using System;
using System.Collections.Generic;
using System.Text;

/**
 * @file DocumentType.cs
 * @brief Document type class methods.
 * 
 * Implementation of DbArchive document type classes and methods.
 */

namespace DbArchiveLib
{
    /**
     * @class DocumentType
     * @brief Document type class methods.
     * 
     * Implementation of DbArchive document type classes and methods.
     */
    public class DocumentType : IDocumentType
    {
        /**
         * @var m_Name
         * @brief document type name held in normal form.
         */
        private string m_Name;
        /**
         * @var m_DisplayName
         * @brief document type name held in preferred display form.
         */
        private string m_DisplayName;
        /**
         * @var m_Position
         * @brief document type position in the list on the server.
         */
        private int m_Position;
        /**
         * @var m_hDocType
         * @brief remote document type handle
         */
        private int m_hDocType;
        /**
         * @var m_Permissions
         * @brief document type flags, which dictates behaviour on the server side.
         */
        private int m_Permissions;
        /**
         * @var m_Numfields
         * @brief number of fields held in document
         */
        private int m_Numfields;
        /**
         * @var m_fields
         * @brief generic list of document fields
         */
        private List<Field> m_fields;
        /**
         * @var m_links
         * @brief generic list of links
         */
        private List<Link> m_links;
        /**
         * @var m_ftsfield
         * @brief document field marked as the full text field.
         */
        private Field m_ftsfield;
        /**
         * @var m_BLOBfield
         * @brief document field marked as the BLOB handle field.
         */
        private Field m_BLOBfield;
        /**
         * @var m_dbarchive
         * @brief dbArchive client class
         */
        private IDbArchiveClient m_dbarchive;

        /**
         * @brief get the search link list
         * @return List of Links
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public List<Link> Links
        {
            get
            {
                return m_links;
            }
        }
        /**
         * @brief get the FtsField
         * @return Field
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public Field FtsField
        {
            get
            {
                return m_ftsfield;
            }
        }
        /**
         * @brief get the BLOBField
         * @return Field
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public Field BLOBField
        {
            get
            {
                return m_BLOBfield;
            }
        }
        /**
         * @brief get the IDbArchiveClient
         * @return IDbArchiveClient
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public IDbArchiveClient DbArchive
        {
            get
            {
                return m_dbarchive;
            }
        }
        /**
         * @brief get the Numfields
         * @return int
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public int Numfields
        {
            get
            {
                return m_Numfields;
            }
        }
        /**
         * @brief get the Field list
         * @return List of Field
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public List<Field> Fields
        {
            get
            {
                return m_fields;
            }
        }
        /**
         * @brief get the Permissions
         * @return int
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public int Permissions
        {
            get
            {
                return m_Permissions;
            }
        }
        /**
         * @brief get the hDocType
         * @return int
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public int hDocType
        {
            get
            {
                return m_hDocType;
            }
        }
        /**
         * @brief get the Position
         * @return int
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public int Position
        {
            get
            {
                return m_Position;
            }
        }
        /**
         * @brief get the Name
         * @return string
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public string Name
        {
            get
            {
                return m_Name;
            }
        }
        /**
         * @brief get the DisplayName
         * @return string
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
        }
        /**
         * @brief Default constructor
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public DocumentType()
        {
            m_fields = new List<Field>();
            m_links = new List<Link>();
            m_Numfields = 0;
            m_Permissions = 0;
            m_hDocType = 0;
            m_Position = 0;
            m_dbarchive = null;
            m_ftsfield = null;
            m_BLOBfield = null;
            m_Name = null;
            m_DisplayName = null;
        }
        /**
         * @brief Default destructor
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        ~DocumentType()
        {
            // The finalizer frees the server handle if it is still held; RemoteReleaseDocumentType
            // sets it to zero, so it is never freed twice.
            RemoteReleaseDocumentType();
        }

        /**
         * @brief Remote get document type
         * @param connection Connection handle
         * @param position List position
         * @param dbarchive IDbArchiveClient
         * @return bool
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public bool RemoteGetDocumentType(int connection, int position, IDbArchiveClient dbarchive)
        {
            int hdoctype;

            hdoctype = DbArchiveIF.DbCSGetDocumentTypeN(connection, position);
            // A zero handle means the server has no type at that position.
            if (hdoctype == 0)
                return false;

            // A rejected type's handle is released, as it is not kept.
            RemoteGetDocumentTypeName(hdoctype); 
            if(m_Name == null)
                { RemoteReleaseDocumentType(hdoctype); return false; }
            if(m_Name.Length == 0)
                { RemoteReleaseDocumentType(hdoctype); return false; }
            // Names starting with "_" mark hidden types, which are rejected.
            if(m_Name.Substring(0, 1) == "_") // dont return hidden types
                { RemoteReleaseDocumentType(hdoctype); return false; }

            RemoteGetPermissions(hdoctype);
            // Bit 1 of the flags also marks a hidden type.
            if(Convert.ToBoolean(m_Permissions & 1))  // dont return hidden types
                { RemoteReleaseDocumentType(hdoctype); return false; }

            RemoteGetDocumentTypeDisplayName(hdoctype);

            // The position, handle and client are kept only for accepted types; rejected ones
            // return false before this.
            m_Position = position;
            m_hDocType = hdoctype;
            m_dbarchive = dbarchive;

            return true;
        }
        /**
         * @brief Remote release document type
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public void RemoteReleaseDocumentType()
        {
            if (m_hDocType != 0)
            {
                DbArchiveIF.DbCSReleaseDocumentTypeHandle(m_hDocType);
                m_hDocType = 0;
            }
        }
         /**
         * @brief Remote release document type from handle
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public void RemoteReleaseDocumentType(int hdoctype)
        {
            // Releases the given handle without changing m_hDocType, so the finalizer may still
            // release the stored one.
            DbArchiveIF.DbCSReleaseDocumentTypeHandle(hdoctype);
        }

        /**
         * @brief Remote get doc type permissions 
         * @param hdoctype Handle to document type
         * @return int
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        private int RemoteGetPermissions(int hdoctype)
        {
            m_Permissions = DbArchiveIF.DbCSGetDocumentFlags(hdoctype);
            
            return  m_Permissions;
        }

        /**
         * @brief Remote get doc type name
         * @param hdoctype Handle to document type
         * @return string
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        private string RemoteGetDocumentTypeName(int hdoctype)
        {
            Int32 status;
            // The buffer size is passed to the call as its limit, so names are cut at 256
            // characters.
            StringBuilder sb = new StringBuilder(256);

            status = DbArchiveIF.DbCSGetDocumentTypeName(hdoctype, sb, 256);
            // On failure m_Name keeps its earlier value, so the caller checks it for null.
            if (status == 0)
                return null;

            m_Name = sb.ToString();
            return m_Name;
        }
        /**
         * @brief Remote get doc type display name
         * @param hdoctype Handle to document type
         * @return string
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        private string RemoteGetDocumentTypeDisplayName(int hdoctype)
        {
            Int32 status;
            StringBuilder sb = new StringBuilder(256);

            status = DbArchiveIF.DbCSGetDocumentTypeDisplayName(hdoctype, sb, 256);
            if (status == 0)
                return null;

            m_DisplayName = sb.ToString();
            return m_DisplayName;
        }


        /**
         * 
         * @brief Remote get link list 
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public void RemoteGetLinks()
        {
            Int32 ls;
            Int32 hmem;
            Int32 numlinks = 0;
            Int32 hi;

            // DbArchive is null until RemoteGetDocumentType has succeeded, so calling this earlier
            // throws.
            ls = DbArchiveIF.CreateLinkSearch(DbArchive.Connection, m_Name);
            m_links.Clear();
            hmem = DbArchiveIF.DbCSGetLinks(DbArchive.Connection, ls, ref numlinks);
            // Links the server cannot read are skipped, so the Links count may be less than
            // numlinks.
            for(hi = 0; hi < numlinks; hi++)
            {
                Link lk = new Link();
                if (lk.RemoteGetLink(hmem, hi) == true)
                    m_links.Add(lk);
            }
            // The buffer and search are freed only when their handles are positive.
            if(hmem > 0)
                DbArchiveIF.DbCSFreeBuffer(hmem);
            if(ls > 0)
                DbArchiveIF.DbCSEndLinkSearch(DbArchive.Connection, ls);
        }
        /**
         * @brief Remote get field list held in the logged in connection document type.
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public void RemoteGetFields()
        {
            RemoteGetFields(DbArchive.Connection, m_hDocType);
        }

        /**
         * @brief Remote get field list held in document type
         * @param connection dbArchive connection handle
         * @param hdoctype document type handle
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public void RemoteGetFields(int connection, int hdoctype)
        {
            int fi = 0;
            int fieldtype = 0;
            // The lists and special fields are reset so that reloading does not add duplicate
            // fields.
            m_fields.Clear();
            m_ftsfield = null;
            m_BLOBfield = null;

            // Numfields counts every server field, including the full text and BLOB fields that
            // are not put into Fields.
            m_Numfields = DbArchiveIF.DbCSGetNumFields(hdoctype);
            for (fi = 0; fi < m_Numfields; fi++)
            {
                Field fld = new Field();
                if (fld.RemoteGetField(hdoctype, fi, this, ref fieldtype) == true)
                {
                    // Type 2 marks the full text field and type 3 the BLOB field; they are held
                    // apart, and a later field of the same type replaces an earlier one.
                    if(fieldtype == 2)
                        m_ftsfield = fld;
                    else
                        if(fieldtype == 3)
                            m_BLOBfield = fld;
                        else
                            m_fields.Add(fld);
                }
            }

        }

        /**
         * @brief Find field by name
         * @param name Field name
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public Field FindField(string name)
        {
            List<Field> fields;

            fields = m_fields.FindAll(
                delegate(Field fieldtest)
                {
                    // The match ignores case and the first match wins; a null name throws.
                    return fieldtest.Name.ToUpper() == name.ToUpper();
                }
                );
            
            if (fields.Count == 0)
                return null;
            else
                return fields[0];
        }
        /**
         * @brief Find field by list position
         * @param position List position
         * @return Field
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public Field FindField(int position)
        {
            List<Field> fields;

            fields = m_fields.FindAll(
                delegate(Field fieldtest)
                {
                    // Position is the field's own value, not its index in Fields, because the full
                    // text and BLOB fields are left out of that list.
                    return fieldtest.Position == position;
                }
                );
            
            if (fields.Count == 0)
                return null;
            else
                return fields[0];
        }
        /**
         * @brief Subtitute for ToString
         * @return string 
         * 
         * Implementation of DbArchive document type classes and methods.
         */
        public override string ToString()
        {
            return m_Name;
        }

    }
}
