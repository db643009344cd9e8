/*
 * Describes one retrieved document: its name, extension, side count, two integer blob fields, and
 * a Tags object whose DocumentTypeName follows the name.
 */
namespace DbWebQViewer
{
    public class Document
    {
        private Tags m_tags = new Tags();

        private string m_name = "";

        private int m_blobtype = 0;

        private int m_totalsides = 0;

        private int m_blobvalue = 0;

        private string m_extension = "";

        public string Extension
        {
            get {return m_extension;} 
            set {m_extension = value;}
        }

        public int BlobValue
        {
            get {return m_blobvalue;}
            set {m_blobvalue = value;}
        }

        public int BlobType
        {
            get {return m_blobtype;}
            set {m_blobtype = value;}
        }

        public int TotalSides
        {
            get { return m_totalsides; }
            set { m_totalsides = value; }
        }

        public string Name
        {
            get {return m_name;}
            set 
            {
                m_name = value;
                
                // Keeps the tags' type name in step with Name. A Tags object assigned later
                // through the Tags setter is not updated until Name is set again.
                m_tags.DocumentTypeName = value;
            }
        }

        public Tags Tags
        {
            get { return m_tags; }
            set { m_tags = value; }
        }
    }
}
