using System;
using System.Collections;
using System.Windows.Forms;

namespace DbWebQViewer
{
    /// <summary>
    /// Form to get the details required to Find text on the current page.
    /// </summary>
    public partial class frmFind : Form
    {
        /// <summary>
        /// Data store of the successful finds since the search text last changed.
        /// </summary>
        ArrayList arr = new ArrayList();

        #region Public constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public frmFind()
        {
            InitializeComponent();
        }

        #endregion

        #region Public properties

        #region Public properties - exposing private variables m_findvalue, m_matchwholeword and m_matchcase as public properties

        /// <summary>
        /// The text to find.
        /// </summary>
        public string FindValue
        {
            get
            {
                return m_findvalue ;
            }
            set 
            {
                m_findvalue = value ;
            }
        }

        /// <summary>
        /// The MatchWholeWord flag.
        /// </summary>
        public bool MatchWholeWord
        {
            get
            {
                return m_matchwholeword ;
            }
            set
            {
                m_matchwholeword = value ;
            }
        }

        /// <summary>
        /// The MatchCase flag.
        /// </summary>
        public bool MatchCase
        {
            get
            {
                return m_matchcase ;
            }
            set
            {
                m_matchcase = value ;
            }
        }

        #endregion

        #endregion

        #region Public events

        /// <summary>
        /// Raised when the Find Next button is clicked.
        /// </summary>
        public event Common.FindNext _findNext;

        #endregion

        #region Private variables (declarations)

        /// <summary>
        /// The text to find.
        /// </summary>
        private string m_findvalue = "";

        /// <summary>
        /// The MatchWholeWord flag.
        /// </summary>
        private bool m_matchwholeword = false;

        /// <summary>
        /// The MatchCase flag>
        /// </summary>
        private bool m_matchcase = false ;
        
        #endregion

        #region Event handlers - form and button events

        /// <summary>
        /// This event handler handles the Load event of the form.
        /// </summary>
        private void frmFind_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This event handler handles the Click event of the Find Next button. First the private variables are set 
        /// from the UI controls. Then the _findNext event is raised causing the find 
        /// process to apply to the active document. A success variable is set if the find def (specified in the
        /// variable m_findvalue) is found in the active document. 
        /// </summary>
        private void btnFindNext_Click(object sender, EventArgs e)
        {
            // The controls are copied into the fields before the event is raised, so the public
            // properties hold the last search used and frmFind_Shown can restore them when the
            // dialog is reopened.
            m_matchcase = chkCase.Checked;
            m_matchwholeword = chkWholeWord.Checked ;
            m_findvalue = txtFind.Text ;
            bool success = false ;

            // The handler reports a match through the ref flag. With no subscriber, success stays
            // false and the dialog ends with the not-found message.
            if(_findNext != null) _findNext(m_findvalue,m_matchwholeword,m_matchcase,ref success) ;

            if(success)
            {
                // Only the count of arr is read; every item added is true. The count means "at
                // least one match since the search text last changed".
                arr.Add(success);
            }

            // No match since the text changed means the text was never found. Earlier matches
            // followed by a miss mean the search has run past the last occurrence. Either way the
            // dialog closes.
            if (arr.Count == 0)
            {
                MessageBox.Show("Finish searching. The search text was not found.", "Find", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                 Close();
            }
            else if (!success)
            {
                MessageBox.Show("Finish searching.", "Find", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
          
        }

        /// <summary>
        /// This event handler handles the Click event of the Cancel button, closing the form.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close() ;
        }

        /// <summary>
        /// This event handler handles the Shown event of the form, updating the UI controls to reflect the current
        /// state of the variables - which will reflect the variables used in the previous Find operation.
        /// </summary>
        private void frmFind_Shown(object sender, EventArgs e)
        {
            // Setting txtFind.Text raises TextChanged, which empties arr, so every showing starts
            // with no record of earlier matches.
            chkCase.Checked = m_matchcase ;
            chkWholeWord.Checked = m_matchwholeword ;
            txtFind.Text = m_findvalue;
        }
        #endregion

        #region Event handlers - code events

        /// <summary>
        /// This event handler handles the TextChanged event of the txtFind text box, resetting the record
        /// of successful finds.
        /// </summary>
        private void txtFind_TextChanged(object sender, EventArgs e)
        {
            // A new list is made rather than cleared; nothing else holds the old one.
            arr = new ArrayList();
        }

        #endregion
    }
}
