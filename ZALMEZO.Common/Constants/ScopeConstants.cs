using System;

namespace ZALMEZO.Common.Constants
{
    /// <summary>
    /// The roles (t_Roles.ObjectGUID) that the jobs check.
    /// </summary>
    public static class ScopeConstants
    {
        public static readonly Guid RoleRoot = new Guid("0F7A3C2E-9B14-4D6A-8E21-5C3B7D9A1E01");
        public static readonly Guid RoleAdministrators = new Guid("0F7A3C2E-9B14-4D6A-8E21-5C3B7D9A1E02");
        public static readonly Guid RoleReportOperators = new Guid("0F7A3C2E-9B14-4D6A-8E21-5C3B7D9A1E03");
        public static readonly Guid RoleHelpDeskOperator = new Guid("0F7A3C2E-9B14-4D6A-8E21-5C3B7D9A1E04");
    }
}
