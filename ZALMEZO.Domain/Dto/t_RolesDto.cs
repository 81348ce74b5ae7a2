/*
 * Carries a role's GUID, name and description on top of DtoBase, without validation attributes.
 */
using System;
using ZALMEZO.Domain.Dto.Base;

namespace ZALMEZO.Domain.Dto;

public class t_RolesDto : DtoBase
{
    public Guid ObjectGUID { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

}
