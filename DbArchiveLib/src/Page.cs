/*
 * Holds the settings for both sides of a page, each as a position, a name, a file name and a
 * rotation, with no logic beyond plain get and set. The setters store whatever they are given,
 * negative ints included.
 */
namespace DbArchiveLib
{
    public class Page
    {
        private int m_frontposition = 0;
        public int FrontPosition
        {
            get { return m_frontposition; }
            set { m_frontposition = value; }
        }

        private string m_frontname = null;
        public string FrontName
        {
            get { return m_frontname; }
            set { m_frontname = value; }
        }

        private string m_frontfilename = null;
        public string FrontFileName
        {
            get { return m_frontfilename; }
            set { m_frontfilename = value; }
        }

        private int m_frontrotation = 0;
        public int FrontRotation
        {
            get { return m_frontrotation; }
            set { m_frontrotation = value; }
        }

        /// <summary>
        /// The back fields mirror the front ones and start with the same defaults. A page whose
        /// back was never set therefore reads position 0, rotation 0 and null strings, with no
        /// separate marker for absence.
        /// </summary>
        private int m_backposition = 0;
        public int BackPosition
        {
            get { return m_backposition; }
            set { m_backposition = value; }
        }

        private string m_backname = null;
        public string BackName
        {
            get { return m_backname; }
            set { m_backname = value; }
        }

        private string m_backfilename = null;
        public string BackFileName
        {
            get { return m_backfilename; }
            set { m_backfilename = value; }
        }

        private int m_backrotation = 0;
        public int BackRotation
        {
            get { return m_backrotation; }
            set { m_backrotation = value; }
        }
    }
}
