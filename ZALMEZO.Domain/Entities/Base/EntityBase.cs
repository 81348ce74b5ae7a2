/*
 * Base class shared by the entity types, giving each a key Id, 0/1 IsDeleted and IsEnabled flags,
 * and creation and modification stamps; Id, CreatedAt and CreatedBy carry EventHashAttribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Interfaces.Base;

namespace ZALMEZO.Domain.Entities.Base;

public class EntityBase : IEntity
{
    [Key]
    [EventHashAttribute]
    public long Id { get; set; }

    /// <summary>
    /// Deletion is an int flag kept to 0 or 1 by Range rather than a bool.
    /// </summary>
    [Required]
    [Range(0, 1)]
    public int IsDeleted { get; set; }

    [Required]
    [Range(0, 1)]
    public int IsEnabled { get; set; }

    [Required]
    [EventHashAttribute]
    public DateTime CreatedAt { get; set; }

    [RequiredGuid]
    [EventHashAttribute]
    public Guid CreatedBy { get; set; }

    public DateTime? ModifiedAt { get; set; }

    public Guid? ModifiedBy { get; set; }
}
