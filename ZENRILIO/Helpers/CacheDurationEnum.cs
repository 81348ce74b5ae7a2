/*
 * Lists cache lifetimes by position, from Never at 0 to Infinitive at 13.
 */
using Newtonsoft.Json;
using System.Runtime.Caching;

namespace ZENRILIO.Helpers
{
    public enum CacheDurationEnum { Never, Second5, Second15, Second30, Minute01, Minute05, Minute15, Minute30, Hour01, Hour03, Hour06, Hour12, Day01, Infinitive }

}
