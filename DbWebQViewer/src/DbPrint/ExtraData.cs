/*
 * Per-entry settings that DbPrintHandler keeps beside each queued reference: the job type (2
 * prints as text, any other value as an image), the entry's queue position, and where it comes
 * from (1 local file, 2 web address, 3 string printed directly).
 */
namespace DbPrint
{
    /// <summary>
    /// Print job types for DbPrintHandler.AddURLRef; 2 prints as text.
    /// </summary>
    public enum DbPrintType
    {
        MULTIPAGETIFF = 1,
        TEXT = 2
    }

    public class ExtraData
    {
        private int m_jobtype = 1;
        /// <summary>
        /// -1 matches no queue position until the index is set.
        /// </summary>
        private int m_queueindex = -1;
        private int m_location = 1;

        public int Location
        {
            get
            {
                return m_location;
            }
            set
            {
                m_location = value;
            }
        }

        public int QueueIndex
        {
            get
            {
                return m_queueindex;
            }
            set
            {
                m_queueindex = value;
            }
        }

        public int JobType
        {
            get
            {
                return m_jobtype;
            }
            set
            {
                m_jobtype = value;
            }
        }
    }
}
