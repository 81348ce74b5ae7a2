using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using System.Diagnostics;

namespace ZALMEZO.Data.Helpers
{
    public class LogHelper : Singleton<LogHelper>
    {
        /// <summary>
        /// Writes to the Application log under source "ZALMEZO". The custom type becomes the event id.
        /// Errors are returned rather than thrown.
        /// </summary>
        public (bool Status, string Message) WriteLog(EventLogEntryType entryType, EventLogCustomType logEnum, string data)
        {
            try
            {
                // Registering a source needs administrative rights. Once it exists, later calls
                // skip this step.
                if (!EventLog.SourceExists("ZALMEZO"))
                {
                    EventLog.CreateEventSource("ZALMEZO", "Application");
                }

                EventLog.WriteEntry("ZALMEZO", data, entryType, (int)logEnum);
                return (true, string.Empty);
            }
            catch (System.Exception ex)
            {
                return (false, ex.Message);
            }
        }
    }
}
