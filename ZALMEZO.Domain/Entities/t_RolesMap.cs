/*
 * Stored link from a member GUID to a role GUID, with an int MemberType and an optional SearchBase
 * of up to 1024 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZALMEZO.Common.Attributes;
using ZALMEZO.Domain.Entities.Base;

namespace ZALMEZO.Domain.Entities;

public class t_RolesMap : EntityBase
{
    [RequiredGuid]
    public Guid MemberObjectGUID { get; set; }

    [RequiredGuid]
    public Guid RoleObjectGUID { get; set; }

    [Required]
    public int MemberType { get; set; }

    [MaxLength(1024)]
    public string SearchBase { get; set; }
}
