/*
 * Request carrying one device identity, marked required by data annotations.
 */
using System.ComponentModel.DataAnnotations;

namespace ZALMEZO.Exchange
{
    public class ExchangeMobileDeviceIdentityItem
    {
        [Required]
        public string Identity { get; set; }
    }
}
