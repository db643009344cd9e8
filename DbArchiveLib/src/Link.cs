/*
 * Holds one link definition read from a native query result: a description, a destination table,
 * and the source and destination field numbers. RemoteGetLink fills all four from link number
 * linkno of the result handle hresults.
 */
using System.Text;


namespace DbArchiveLib
{
    public class Link
    {
        private int m_sourcefieldno;
        private int m_destfieldno;
        private string m_destdocumenttype;
        private string m_destdescription;

        public int Sourcefieldno
        {
            get { return m_sourcefieldno; }
            set { m_sourcefieldno = value; }
        }
        public int Destfieldno
        {
            get { return m_destfieldno; }
            set { m_destfieldno = value; }
        }
        public string Destdocumenttype
        {
            get { return m_destdocumenttype; }
            set { m_destdocumenttype = value; }
        }
        public string Destdescription
        {
            get { return m_destdescription; }
            set { m_destdescription = value; }
        }
        
        /// <summary>
        /// Returns true whatever the native calls return. A description or destination table that
        /// cannot be read keeps its previous value, while both field numbers are overwritten with
        /// the native results.
        /// </summary>
        public bool RemoteGetLink(int hresults, int linkno)
        {
            RemoteGetLinkDescription(hresults, linkno);
            RemoteGetLinkDestDocumentType(hresults, linkno);
            RemoteGetSourceFieldNumber(hresults, linkno);
            RemoteGetDestFieldNumber(hresults, linkno);
            return true;
        }
        private string RemoteGetLinkDescription(int hresults, int linkno)
        {
            int nret = 0;
            StringBuilder objinfo = new StringBuilder(256);

            // The size passed to the native call equals the StringBuilder capacity; keep the two
            // in step if either changes.
            nret = DbArchiveIF.DbCSGetLinkNDescription(hresults, linkno, objinfo, 256);

            if (nret == 0)
                return null;
            else
            {
                m_destdescription = objinfo.ToString();
                return m_destdescription;
            }
        }
        private string RemoteGetLinkDestDocumentType(int hresults, int linkno)
        {
            int nret = 0;
            StringBuilder objname = new StringBuilder(1024);

            // A zero result leaves m_destdocumenttype unchanged; otherwise the builder's text
            // replaces it.
            nret = DbArchiveIF.DbCSGetLinkNDestTable(hresults, linkno, objname, 1024);
            if (nret == 0)
                return null;
            else
            {
                m_destdocumenttype = objname.ToString();
                return m_destdocumenttype;
            }
        }

        private int RemoteGetSourceFieldNumber(int hresults, int linkno)
        {
            m_sourcefieldno = DbArchiveIF.DbCSGetLinkNSrcField(hresults, linkno);

            return m_sourcefieldno;
        }
        private int RemoteGetDestFieldNumber(int hresults, int linkno)
        {
            m_destfieldno = DbArchiveIF.DbCSGetLinkNDestField(hresults, linkno);
            return m_destfieldno;
        }
    }
}
