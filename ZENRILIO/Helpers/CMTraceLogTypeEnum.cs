/*
 * Defines a single log entry type, Log, with value 1.
 */
namespace ZENRILIO.Helpers
{
    public enum CMTraceLogTypeEnum { Log = 1 }
}
