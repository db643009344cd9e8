/*
 * Holds one sheet of a document list: a front side and an optional back side, each with a display
 * name, a file name, a rotation and a 1-based side position. BackName null marks a single-sided
 * sheet, and DListBase counts and searches back sides only when it is non-null.
 */
namespace V1DocumentList
{
    public class Page
    {
        private int m_frontposition = 0;

        private string m_frontname = null;

        private string m_frontfilename = null;

        private int m_frontrotation = 0;

        /// <summary>
        /// Stays 0 on a single-sided sheet, so lookups must check BackName first, as DListBase
        /// does.
        /// </summary>
        private int m_backposition = 0;

        private string m_backname = null;

        private string m_backfilename = null;

        private int m_backrotation = 0;

        public int FrontPosition
        {
            get { return m_frontposition; }
            set { m_frontposition = value; }
        }

        public string FrontName
        {
            get { return m_frontname; }
            set { m_frontname = value; }
        }

        public string FrontFileName
        {
            get { return m_frontfilename; }
            set { m_frontfilename = value; }
        }

        public int FrontRotation
        {
            get { return m_frontrotation; }
            set { m_frontrotation = value; }
        }

        public int BackPosition
        {
            get { return m_backposition; }
            set { m_backposition = value; }
        }

        public string BackName
        {
            get { return m_backname; }
            set { m_backname = value; }
        }

        public string BackFileName
        {
            get { return m_backfilename; }
            set { m_backfilename = value; }
        }

        public int BackRotation
        {
            get { return m_backrotation; }
            set { m_backrotation = value; }
        }
   }
}
