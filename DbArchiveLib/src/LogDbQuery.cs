/*
 * Logs one message to the console on every call, and also to the Windows event log, a temp log
 * file, or both, depending on a log mode read from the registry each time.
 */
using System;

namespace DbArchiveLib
{
    public class LogDbQuery
    {
        public static void Write(string strmsg, int id, int type)
        {
            DateTime Current = DateTime.Now;
            string strDate = Current.ToShortDateString();
            string strTime = Current.ToLongTimeString();

            // Mode 1, also the default when unset or unparsable, selects the event log; 2 selects
            // files; 3 selects both; any other value leaves only the console.
            int nLogMode = RegEdit.GetSetting(@"HKEY_CURRENT_USER\Software\Sample Vendor\DbQuery\Settings", "logmode", 1);
            if (nLogMode == 1 || nLogMode == 3)
                EventViewer.WriteWindowsEvent(strmsg, "DbQuery", id, type);
            if (nLogMode == 2 || nLogMode == 3) {
                // Types 1 and 2 go to the error log and type 4 to the access log; other types get
                // no file entry.
                if (type == 1 || type == 2) {
                    LogFile.WriteEventToTempFile("error", "DbQuery", strmsg);
                }
                else if (type == 4) LogFile.WriteEventToTempFile("access", "DbQuery", strmsg);
            }
            
            Console.WriteLine(strDate + " " + strTime + " " +  strmsg);
             

        }
    }
} 
