/*
 * Requires a GUID checked by RequiredGuid and a NetBIOS name of at most 15 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;

namespace ZALMEZO.Domain.Dto;

public class t_DomainsLoginDto
{
    [RequiredGuid]
    public Guid ObjectGUID { get; set; }

    [Required]
    [MaxLength(15)]
    public string NetBIOS { get; set; }
}
