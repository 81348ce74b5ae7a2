using System;

namespace ZALMEZO.Domain.Dto;

/// <summary>
/// Role assignment joined with the member's name fields for display.
/// </summary>
public class UI_Res_RoleMapDto
{
    public long Id { get; set; }

    /// <summary>
    /// user-group or ou guid value(refer t_users)
    /// </summary>
    public Guid MemberObjectGuid { get; set; }

    /// <summary>
    /// row guid value(refer t_roles)
    /// </summary>
    public Guid RoleObjectGuid { get; set; }

    public string RoleName { get; set; }

    /// <summary>
    /// 1-user,2-group,3-ou
    /// </summary>
    public int MemberType { get; set; }

    /// <summary>
    /// user or group sam-account value
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    ///  user or group display name value
    /// </summary>
    public string DisplayName { get; set; }

    public string SearchBase { get; set; }

    /// <summary>
    /// Distinguished name form of SearchBase.
    /// </summary>
    public string SearchBaseDistinguishedName { get; set; }
}
