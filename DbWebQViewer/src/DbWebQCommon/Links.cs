/*
 * Turns an array of text lines into a list of Link objects for one document type. The first
 * non-empty line names the source type, and a NUM_LINKS:n line gives the count. After that,
 * key:value lines numbered LK1_ to LKn_ fill each link in turn, and a link is stored once all four
 * of its keys have valid values. Each GetData call clears and rebuilds the list that DocumentLinks
 * exposes, and succeeds only if exactly n links were stored.
 */
using System;
using System.Collections.Generic;

namespace DbWebQCommon
{
    /// <summary>
    /// Parses link definitions between document types from key:value lines.
    /// </summary>
    public class Links
    {
        /// <summary>
        /// The list of document links.
        /// </summary>
        private List<Link> m_documentlinks = new List<Link>();

        /// <summary>
        /// Gets or sets the list of document links.
        /// </summary>
        /// <value>The list of document links.</value>
        public List<Link> DocumentLinks
        {
            get { return m_documentlinks; }
            // GetData clears and refills whatever list is set here, so a list assigned by a caller
            // is emptied on the next call.
            set { m_documentlinks = value; }
        }
        /// <summary>
        /// Retrieve the document links.
        /// </summary>
        /// <param name="arrdata">The data.</param>
        /// <returns>True, if data retrieved.</returns>
        public bool GetData(string[] arrdata)
        {
            // numlinks stays -1 until a valid NUM_LINKS value is read; numlink is the 1-based
            // number of the link being filled; hitlinks only receives parsed integers.
            string doctypename = null;
            int numlinks = -1;
            int hitlinks = 0;
            int numlink = 0;
            string[] stokens = new string[2];
            bool bSourceField = false;
            bool bTargetField = false;
            bool bDescript = false;
            bool bTargetDocType = false;
            Link link = null;

            // The list is cleared before the null check, so a null array returns false and leaves
            // an empty list.
            this.m_documentlinks.Clear();

            if (arrdata == null)
                return (false);

            for (int i = 0; i < arrdata.Length; i++)
            {
                // Any non-empty first line, even a NUM_LINKS line, is taken as the type name; an
                // empty line does not set it.
                if (doctypename == null)
                {
                    if (!String.IsNullOrEmpty(arrdata[i]))
                    {
                        doctypename = arrdata[i];

                        continue;
                    }
                }

                // Until NUM_LINKS is read, other lines are ignored.
                if (numlinks < 0)
                {   
                    // A fresh array means both tokens start as null before Split, so values from
                    // an earlier line never carry over.
                    stokens = new string[2];

                    if (DbArchiveLib.Common.Split(arrdata[i], ref stokens[0], ref stokens[1], ':'))
                    {
                        if (stokens[0].ToUpper() == "NUM_LINKS")
                        {
                            // A non-numeric count is skipped, so a later NUM_LINKS line can still
                            // be read. A negative count, say NUM_LINKS:-2, keeps numlinks below
                            // zero, so no link lines are read and the final check fails.
                            if (int.TryParse(stokens[1], out hitlinks))
                            {
                                numlinks = hitlinks;
                                numlink = 1;

                                bSourceField = false;
                                bTargetField = false;
                                bDescript = false;
                                bTargetDocType = false;

                                link = new Link();
                                link.DocumentTypeName = doctypename;

                                continue;
                            }
                        }
                    }
                }

                if (numlinks > 0)
                {
                    bool bgotLink = false;

                    stokens = new string[2];

                    if (DbArchiveLib.Common.Split(arrdata[i], ref stokens[0], ref stokens[1], ':'))
                    {
                        // Keys are matched in upper case and only for the current link number, so
                        // a line for a later link arriving early is skipped.
                        if (stokens[0].ToUpper() == String.Format("LK{0}_DESC", numlink))
                        {
                            // An empty value leaves its flag false, so the link stays incomplete
                            // and is never stored.
                            if (!String.IsNullOrEmpty(stokens[1]))
                            {
                                link.Description = stokens[1];

                                bDescript = true;

                                bgotLink = true;
                            }
                        }
                        else if(stokens[0].ToUpper() == String.Format("LK{0}_DEST_DOC_TYPE", numlink))
                        {
                            if (!String.IsNullOrEmpty(stokens[1]))
                            {
                                link.DocumentTypeNameTarget = stokens[1];

                                bTargetDocType = true;

                                bgotLink = true;
                            }
                        }
                        else if (stokens[0].ToUpper() == String.Format("LK{0}_SOURCE_FIELD_NO", numlink))
                        {
                            // A repeated key for the same link overwrites the earlier value.
                            if (int.TryParse(stokens[1], out hitlinks))
                            {
                                link.TagIndexSource = hitlinks;

                                bSourceField = true;

                                bgotLink = true;
                            }
                        }
                        else if (stokens[0].ToUpper() == String.Format("LK{0}_DEST_FIELD_NO", numlink))
                        {
                            if (int.TryParse(stokens[1], out hitlinks))
                            {
                                link.TagIndexTarget = hitlinks;

                                bTargetField = true;

                                bgotLink = true;
                            }
                        }

                        if(bgotLink)
                        {
                            // The four keys may come in any order. With NUM_LINKS:2, the fourth
                            // LK1_ key stores link 1 and moves on to LK2_ keys; the fourth LK2_
                            // key stores link 2 and ends the loop.
                            if (bTargetField && bSourceField && bTargetDocType && bDescript)
                            {
                                m_documentlinks.Add(link);

                                // Stops reading once the last declared link is complete; the lines
                                // that follow are not read.
                                if (numlink == numlinks)
                                    break;

                                numlink++;

                                bSourceField = false;
                                bTargetField = false;
                                bDescript = false;
                                bTargetDocType = false;

                                // A new Link is made so the stored one is not changed by the next
                                // link's lines.
                                link = new Link();
                                link.DocumentTypeName = doctypename;
                            }
                        }
                    }
                }
            }

            // NUM_LINKS:0 leaves numlinks at 0 and an empty list, so it succeeds. A missing
            // NUM_LINKS leaves -1 and fails.
            if (m_documentlinks.Count != numlinks)
                return false;

            return (true);
        }
    }
}
