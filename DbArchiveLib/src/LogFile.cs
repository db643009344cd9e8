/*
 * Appends timestamped lines to log files and reports success as a bool instead of throwing.
 * WriteEventToTempFile asks FileHandler for a temp file path built from the prefix, then hands off
 * to WriteEvent, which does the actual append.
 */
using System;
using System.IO;

namespace DbArchiveLib
{
    public class LogFile
    {
        public static bool WriteEventToTempFile(string fileprefix, string foldertitle, string msg) {
            //gets the temp file for the fileprefix + .log
            string strFileName = FileHandler.GetTempFileName(fileprefix, ".log", foldertitle);
            // A null path means FileHandler gave no file, so nothing is written.
            if(strFileName == null) {
                Console.WriteLine("Unable to write to " + fileprefix + ".log");
                return false;
            }
            else {
                WriteEvent(strFileName, msg);
                return true;
            }
        }

        public static bool WriteEvent(string FileName, string msg)
        {
            DateTime Current = DateTime.Now;
            string strDate = Current.ToShortDateString();
            string strTime = Current.ToLongTimeString();

            try
            {
                // Each entry is one CRLF-terminated line of date, time and message; AppendAllText
                // creates the file if it is absent.
                string strmsg = strDate + " " + strTime + " " + msg + "\r\n";
                File.AppendAllText(FileName, strmsg);
                return true;
            }
            catch (Exception exc)
            {
                
                // Any failure to write is only printed, so callers see just false.
                string errmsg = "Error writing to log file " + FileName + "\n" + exc.Message;
                Console.WriteLine(errmsg);
                return false;
            }
        }
    }
}
