/*
 * Transfer form of an SMS code record: a code of up to six characters, token JSON, a login status
 * flag, an attempt count and an account name.
 */
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_SmsPassDto : DtoBase
{
    [Required]
    [MaxLength(6)]
    public string SmsPassCode { get; set; }

    [Required]
    public string TokenInfoJson { get; set; }

    public bool LoginStatusCode { get; set; }

    /// <summary>
    /// A byte, so the count can range from 0 to 255.
    /// </summary>
    [Required]
    public byte AttemptCount { get; set; }

    [Required]
    public string SamAccountName { get; set; }
}
