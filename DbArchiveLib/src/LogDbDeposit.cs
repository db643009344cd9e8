using System;

namespace DbArchiveLib
{
    public class LogDbDeposit
    {
        /**
         * Write message to log
         * @param strmsg Message text
         * @param id Windows event id
         * @param type Error type
         * 
         * Write message to log.
         * Remarks
         * The DbDeposit log file contains details of the document deposit, the information recorded is determined by the logging level of the application.
         */
        public static void Write(string strmsg, int id, int type)
        {
            // Date and time are taken once so both parts of the console line agree.
            DateTime dtm = DateTime.Now;
            string localdate = dtm.ToShortDateString();
            string localtime = dtm.ToLongTimeString();

            // logmode 1 writes to the event log, 2 to a temp log file, 3 to both; 1 is used when
            // the setting is missing.
            int msgmode = RegEdit.GetSetting("HKEY_CURRENT_USER\\Software\\Version One\\DbDeposit\\Settings", "logmode", 1);
            if (msgmode == 1 || msgmode == 3)
            {
                EventViewer.WriteWindowsEvent(strmsg, "DbDeposit", id, type);
            }
            if (msgmode == 2 || msgmode == 3)
            {
                // Types 1 and 2 go to the error file and type 4 to the access file; other types
                // are not written to a file.
                if (type == 1 || type == 2)
                {
                  LogFile.WriteEventToTempFile("error", "DbDeposit", strmsg);
                }
                else
                    if(type == 4)
                        LogFile.WriteEventToTempFile("access", "DbDeposit", strmsg);

            }
            // Every message is written to the console whatever logmode is set.
            Console.WriteLine(localdate + " " + localtime + " " + strmsg);
        }
    }
}
