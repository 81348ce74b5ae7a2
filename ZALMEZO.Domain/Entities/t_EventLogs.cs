/*
 * Stored event log entry; UserName, EventTitle, EventDescription and IPAddress carry
 * EventHashAttribute, as do the inherited Id, CreatedAt and CreatedBy, while LookupGuid, EventData
 * and IsSuccess do not.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_EventLogs : EntityBase
{
    [RequiredGuid]
    public Guid LookupGuid { get; set; }

    [EventHashAttribute]
    [Required]
    [MaxLength(128)]
    public string UserName { get; set; }

    [EventHashAttribute]
    [Required]
    [MaxLength(256)]
    public string EventTitle { get; set; }

    [EventHashAttribute]
    [MaxLength(1024)]
    public string EventDescription { get; set; }

    [MaxLength(int.MaxValue)]
    public string EventData { get; set; }

    [Required]
    [EventHashAttribute]
    [MaxLength(50)]
    public string IPAddress { get; set; }

    /// <summary>
    /// Holds up to 128 characters and is itself not marked with EventHashAttribute.
    /// </summary>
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
