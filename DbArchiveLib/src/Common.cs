/*
 * Maps a BLOB type code to its handling: whether the server converts it, whether a document list
 * is downloaded, whether its MIME type comes from the server's list, and which viewer shows it.
 * EvaluateBLOBViewing holds the whole table, and the three small helpers call it with throwaway
 * outputs to return one answer each. Split is a separate string helper.
 */
using System;


namespace DbArchiveLib
{
    public class Common
    {
        /// <summary>
        /// True only for types that carry a document list: TIFF, TTIFF, CTIFF and TJPEG.
        /// </summary>
        public static bool BLOBIsContainer(int type)
        {
            bool bconvert = false;
            bool blistprocess = false;
            bool mimerequest = false;
            int nviewer = 0;

            if (!EvaluateBLOBViewing(type, ref bconvert, ref blistprocess, ref mimerequest, ref nviewer))
                return false;
            return blistprocess;
        }
        /// <summary>
        /// The recognition result is ignored, so an unknown type yields 0, the same value the image
        /// types get.
        /// </summary>
        public static int BLOBViewer(int type)
        {
            bool bconvert = false;
            bool blistprocess = false;
            bool mimerequest = false;
            int nviewer = 0;

            EvaluateBLOBViewing(type, ref bconvert, ref blistprocess, ref mimerequest,  ref nviewer);
            return nviewer;
        }
        public static bool BLOBValid(int type)
        {
            bool bconvert = false;
            bool blistprocess = false;
            bool mimerequest = false;
            int nviewer = 0;

            return EvaluateBLOBViewing(type, ref bconvert, ref blistprocess, ref mimerequest, ref nviewer); 
        }
        /// <summary>
        /// All four outputs are reset first, so a false result leaves them false and 0. Conversion
        /// applies to the TIFF and JPEG types and to codes 1, 2 and 12. Only TIFF, TTIFF, CTIFF and
        /// TJPEG set bdlprocess, and only codes of 1000 or more set mimerequest. Branch order
        /// decides ties, so a type matching an earlier test never reaches a later one.
        /// </summary>
        public static bool EvaluateBLOBViewing(int type, ref bool bconvert, ref bool bdlprocess, ref bool mimerequest, ref int nviewer)
        {
            bconvert = false;
            bdlprocess = false;
            mimerequest = false;
            nviewer = 0;

            if (type == DbArchiveIF.TIFF || type == DbArchiveIF.TTIFF || type == DbArchiveIF.CTIFF)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = true;
                return true;
            }
            else if (type == DbArchiveIF.TJPEG)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = true;
                return true;
            }
            else if (type == 2)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = false;
                return true;
            }
            else if (type == DbArchiveIF.JPEG)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = false;
                return true;
            }
            else if (type == 1)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = false;
                return true;
            }
            else if (type == 12)
            {
                mimerequest = false;
                bconvert = true;
                bdlprocess = false;
                nviewer = 1;
                return true;
            }
            else if (type == DbArchiveIF.PDF || type == DbArchiveIF.XML || type == DbArchiveIF.HTML)
            {
                mimerequest = false;
                bconvert = false;
                bdlprocess = false;
                nviewer = 1;
                return true;
            }
            else if (type == DbArchiveIF.TEXT)
            {
                mimerequest = false;
                bconvert = false;
                bdlprocess = false;
                nviewer = 2;
                return true;
            }
            else if (type >= 1000)
            {
                mimerequest = true;
                bconvert = false;
                bdlprocess = false;
                nviewer = 1;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Splits at the first delim only: "a=b=c" with "=" gives "a" and "b=c", and "a=" gives "a"
        /// and an empty string. Returns false and leaves both outputs untouched for null or empty
        /// input or when delim is absent.
        /// </summary>
        public static bool Split(string strin, ref string strfirst, ref string strsecond, char delim)
        {
            int cutpoint;
            if (String.IsNullOrEmpty(strin))
                return false;
            cutpoint = strin.IndexOf(delim);
            if (cutpoint < 0)
                return false;
            strfirst = strin.Substring(0, cutpoint);
            strsecond = strin.Substring(cutpoint + 1, strin.Length - (cutpoint + 1));
            return true;
        }
    }
}
