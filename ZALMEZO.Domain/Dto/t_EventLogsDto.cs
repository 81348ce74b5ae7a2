/*
 * Transfer form of an event log entry on top of DtoBase: user, title, description, payload, source
 * IP address, a stored EventHash and a success flag, with lengths matching t_EventLogs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_EventLogsDto : DtoBase
{
    [RequiredGuid]
    public Guid LookupGuid { get; set; }

    [Required]
    [MaxLength(128)]
    public string UserName { get; set; }

    [Required]
    [MaxLength(256)]
    public string EventTitle { get; set; }

    [MaxLength(1024)]
    public string EventDescription { get; set; }

    /// <summary>
    /// MaxLength(int.MaxValue) leaves EventData effectively unbounded.
    /// </summary>
    [MaxLength(int.MaxValue)]
    public string EventData { get; set; }

    [Required]
    [MaxLength(50)]
    public string IPAddress { get; set; }

    [Required]
    [MaxLength(128)]
    public string EventHash { get; set; }

    /// <summary>
    /// IsSuccess is an int flag kept to 0 or 1.
    /// </summary>
    [Required]
    [Range(0, 1)]
    public int IsSuccess { get; set; }
}
