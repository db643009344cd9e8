/*
 * Holds the state of one annotation on a document page: a page index, an untyped graphical
 * payload, date and time text, and separate new, dirty and deleted flags. Every property reads and
 * writes its field directly. The flags never change one another, and nothing checks the page
 * index, so callers must keep them consistent.
 */
namespace DbWebQCommon
{
    public class DocumentAnnotation
    {
        private int m_pageidx = 0;

        private bool m_isdirty = false;

        private bool m_isnew = false;

        private bool m_isdeleted = false;

        /// <summary>
        /// Typed as object, so callers cast it back to whatever drawing data they stored.
        /// </summary>
        private object m_graphicaldata = null;

        private string m_date = "";

        private string m_time = "";

        public string Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        public string Time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public object GraphicalData
        {
            get { return m_graphicaldata; }
            set { m_graphicaldata = value; }
        }

        public bool IsDeleted
        {
            get { return m_isdeleted; }
            set { m_isdeleted = value; }
        }

        public int PageIdx
        {
            get { return m_pageidx; }
            set { m_pageidx = value; }
        }

        public bool IsDirty
        {
            get { return m_isdirty; }
            set { m_isdirty = value; }
        }

        public bool IsNew
        {
            get { return m_isnew; }
            set { m_isnew = value; }
        }

        public DocumentAnnotation()
        {
        }

    }
}
