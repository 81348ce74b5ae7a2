/*
 * Request giving the device age limit in months, annotated as 1 through 36.
 */
using System.ComponentModel.DataAnnotations;

namespace ZALMEZO.Exchange
{
    public class OldDeviceRemoveIntervalItem
    {
        [Range(1, 36)]
        public int Month { get; set; }
    }
}
