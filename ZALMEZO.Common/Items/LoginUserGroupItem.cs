using System;
using System.Collections.Generic;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The signed-in user with the roles he holds; the token carries it serialised, and each
    /// request finds it in HttpContext.Items["LoginUserGroupItem"].
    /// </summary>
    public class LoginUserGroupItem
    {
        public LoginUserGroupItem()
        {
            User = new LoginUserItem();
            Roles = new List<RoleGuidItem>();
        }

        public LoginUserItem User { get; set; }

        public List<RoleGuidItem> Roles { get; set; }

        public Guid DomainObjectGuid { get; set; }
    }

    public class LoginUserItem
    {
        public Guid ObjectGuid { get; set; }
        public string DisplayName { get; set; }
        public string SamAccountName { get; set; }
        public string UserPrincipalName { get; set; }
        public string MobileNumber { get; set; }
        public string DistinguishedName { get; set; }
    }

    /// <summary>
    /// One role of the user; SearchBase limits what the role reaches in the directory.
    /// </summary>
    public class RoleGuidItem
    {
        public Guid RoleGuid { get; set; }
        public string DisplayName { get; set; }
        public string SearchBase { get; set; }
        public string SearchBaseDistinguishedName { get; set; }
    }
}
