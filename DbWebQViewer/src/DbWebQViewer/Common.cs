/*
 * Static helpers that reformat stored text for display in the current culture and return the input
 * unchanged when it cannot be parsed. Also declares the FindNext delegate type used for search
 * callbacks.
 */
using System;
using DbArchiveLib;
using System.Drawing.Drawing2D;

namespace DbWebQViewer
{
    public class Common
    {
        /// <summary>
        /// isFound is passed by reference so the handler can report whether a match was found.
        /// </summary>
        public delegate void FindNext(string findText,
                bool isMatchWholeWord,
                bool isMatchCase,
                ref bool isFound);

        public static string DateGBToLocale(string strin)
        {
            string sdateRet;

            DateTime objdate;

            // The input is read as day/month/year. Anything without exactly three numeric parts,
            // or that names an impossible date, is returned as given.
            string[] sarr = strin.Split('/');

            if (sarr.Length != 3)
                return strin;

            int nyear = 0;
            int nmonth = 0;
            int nday = 0;

            if (!int.TryParse(sarr[0], out nday))
                return strin;

            if (!int.TryParse(sarr[1], out nmonth))
                return (strin);

            if (!int.TryParse(sarr[2], out nyear))
                return (strin);

            try
            {
                objdate = new DateTime(nyear, nmonth, nday);
            }
            catch
            {
                return (strin);
            }

            sdateRet = objdate.ToShortDateString();

            return (sdateRet);
        }

        public static string TimeSecsSinceMidnightToLocale(string strin)
        {
            string strRet = "";

            int nval = 0;

            if (!int.TryParse(strin, out nval))
                return strin;

            // The seconds are added to DateTime's zero value, so only the time of day is shown. In
            // a 24-hour culture, 3661 gives 01:01:01, and 90000 wraps past midnight to 01:00:00.
            TimeSpan objtimespan = TimeSpan.FromSeconds(nval);

            DateTime odate,odateret;

            odate = new DateTime();

            odateret = odate + objtimespan;

            strRet = odateret.ToLongTimeString();

            return (strRet);
        }
    }

}
