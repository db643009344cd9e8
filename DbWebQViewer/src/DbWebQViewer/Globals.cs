using System;
using System.Globalization;

namespace DbWebQViewer
{
    /// <summary>
    /// Annotation dates are stored day/month/year (GB); Common.DateGBToLocale turns them back into
    /// the current culture's form.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// Reads a date in the current culture and gives it as dd/MM/yyyy; text that is no date is
        /// returned unchanged.
        /// </summary>
        public static string DateLocaleToGB(string strin)
        {
            DateTime objdate;
            if (!DateTime.TryParse(strin, CultureInfo.CurrentCulture, DateTimeStyles.None, out objdate))
                return strin;
            return objdate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Swaps day and month of a day/month/year date; other text leaves strout unchanged.
        /// </summary>
        public static bool DateGBToUS(string strin, ref string strout)
        {
            string[] sarr = strin.Split('/');
            if (sarr.Length != 3)
                return false;
            strout = sarr[1] + "/" + sarr[0] + "/" + sarr[2];
            return true;
        }
    }
}
