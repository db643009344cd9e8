using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace DbWebQCommon
{
	/// <summary>
	/// Describes a link from one document type to another, pairing a tag index in the source with
	/// one in the target.
	/// </summary>
	public class Link
    {
        /// <summary>
        /// transfer to different document type
        /// </summary>
        public string DocumentTypeName
        {
            get { return m_documenttypename; }
            set { m_documenttypename = value; }
        }

        /// <summary>
        /// this link has a description
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// transfer to a queue
        /// </summary>
        public string DocumentTypeNameTarget
        {
            get { return m_documenttypenametarget; }
            set { m_documenttypenametarget = value; }
        }

        /// <summary>
        /// current source (type) should be noted
        /// </summary>
        public int TagIndexSource
        {
            get { return m_tagindexsource; }
            set { m_tagindexsource = value; }
        }

        /// <summary>
        /// the tag index corresponding in the target type
        /// </summary>
        public int TagIndexTarget
        {
            get { return m_tagindextarget; }
            set { m_tagindextarget = value; }
        }

		private string m_documenttypename = "";
		private string m_description = "";
		private string m_documenttypenametarget = "";
		/// <summary>
		/// -1 marks a tag index that has not been set; any real index is zero or above.
		/// </summary>
		private int m_tagindexsource = -1;
		private int m_tagindextarget = -1;
    }

    public class MapiIf
    {
        public const int SUCCESS_SUCCESS = 0;
        public const int USER_ABORT = 1;

        /// <summary>
        /// Strings are marshalled as ANSI, so characters outside the system code page may not
        /// survive the call.
        /// </summary>
        [DllImport("dbmapi.dll", CharSet = CharSet.Ansi)]
        public static extern int MailSend(string name, string address, string subject, string message, string files, int numfiles);
    }
}
