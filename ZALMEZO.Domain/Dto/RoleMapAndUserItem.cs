/*
 * Groups a list of t_UsersDto entries with one role GUID and a SearchBase string.
 */
using System;
using System.Collections.Generic;

namespace ZALMEZO.Domain.Dto;

public class RoleMapAndUserItem
{
    public List<t_UsersDto> Users { get; set; }

    public Guid RoleGuid { get; set; }

    public string SearchBase { get; set; }
}
