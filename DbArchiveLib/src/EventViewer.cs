/*
 * Writes a message to the Windows Application event log under a named source, registering the
 * source first when missing. Any exception is instead recorded through LogFile in a temporary
 * file.
 */
using System;

using System.Diagnostics;

namespace DbArchiveLib
{
    public class EventViewer
    {
        public static void WriteWindowsEvent(string evt, string ssource, int id, int type)
        {
            try
            {
                if (!EventLog.SourceExists(ssource))
                    EventLog.CreateEventSource(ssource, "Application");
                // type is cast straight to EventLogEntryType, so callers pass its numeric values,
                // such as 1 for Error or 4 for Information.
                EventLog.WriteEntry(ssource, evt, (EventLogEntryType)type, id);
            }
            catch (Exception)
            {
                LogFile.WriteEventToTempFile("error", "DbArchive", "Error occurred writing system event");
            }
        }
    }
}
