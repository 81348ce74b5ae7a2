/*
 * Writes messages to the Windows Application event log through the shared Instance. WriteLog
 * creates the event source on first use, writes the entry with the custom type as its event id,
 * and returns success or the exception message instead of throwing.
 */
using System;
using System.Diagnostics;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;

namespace ZALMEZO.Domain.Helpers;

public class LogHelper2 : Singleton<LogHelper2>
{
    public (bool Status, string Message) WriteLog(EventLogEntryType entryType, EventLogCustomType logEnum, string data)
    {
        try
        {
            var logName = "ZALMEZO";
            if (!EventLog.SourceExists(logName))
            {
                // Creating a source needs administrative rights; without them the exception comes
                // back as (false, message).
                EventLog.CreateEventSource(logName, "Application");
            }

            EventLog.WriteEntry(logName, data, entryType, (int)logEnum);

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }
}
