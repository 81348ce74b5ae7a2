/*
 * Input for a test SMS; provider settings and phone number are required.
 */
using System.ComponentModel.DataAnnotations;

namespace ZALMEZO.Domain.Dto.SMS
{
    public class SmsTestItem
    {
        [Required]
        public SmsProviderItem BaseSettings { get; set; }
        [Required]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Validation rejects text over 128 characters; null passes.
        /// </summary>
        [MaxLength(128)]
        public string? TestMessage { get; set; }
    }
}
