using System;
using System.IO;
using System.Threading;
using ZENRILIO.Constants;
using ZENRILIO.Enums;
using ZENRILIO.Generics;

namespace ZENRILIO.Helpers
{
    public class LogHelper : Singleton<LogHelper>
    {
        public const string DefaultLogFileName = "ZENRILIO.log";

        private static readonly object _lock = new object();

        /// <summary>
        /// Appends one line in CMTrace format to logFile (the app folder's ZENRILIO.log when null);
        /// the severity is CMTrace's type (1 information, 2 warning, 3 error). Never throws.
        /// </summary>
        public bool ToCMLog(string logFile, bool writeToConsole, CMTraceLogTypeEnum logType, string message, string component, LogSeverityEnum severity)
        {
            try
            {
                var now = DateTime.Now;
                var bias = (int)TimeZoneInfo.Local.GetUtcOffset(now).TotalMinutes;
                var line = $"<![LOG[{message}]LOG]!><time=\"{now:HH:mm:ss.fff}{(bias >= 0 ? "+" : "-")}{Math.Abs(bias):000}\" date=\"{now:MM-dd-yyyy}\" component=\"{component}\" context=\"\" type=\"{(int)severity}\" thread=\"{Thread.CurrentThread.ManagedThreadId}\" file=\"\">";
                if (writeToConsole)
                {
                    Console.WriteLine(line);
                }

                if (logType == CMTraceLogTypeEnum.Log)
                {
                    lock (_lock)
                    {
                        File.AppendAllText(logFile ?? Path.Combine(PathConstants.AppPath, DefaultLogFileName), line + Environment.NewLine);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
