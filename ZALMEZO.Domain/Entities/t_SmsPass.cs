/*
 * Stored SMS code record: a code of at most six characters, token JSON, a login status flag, a
 * byte attempt count and the account name.
 */
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_SmsPass : EntityBase
{
    [Required]
    [MaxLength(6)]
    public string SmsPassCode { get; set; }

    [Required]
    public string TokenInfoJson { get; set; }

    public bool LoginStatusCode { get; set; }

    [Required]
    public byte AttemptCount { get; set; }

    [Required]
    public string SamAccountName { get; set; }
}
