using System.DirectoryServices.AccountManagement;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items.Settings;

namespace ZALMEZO.Data.Helpers
{
    public class UserGroupHelper
    {
        /// <summary>
        /// The group with this objectGUID in the directory of ZALMEZOAppSettings.ADEntity, or null.
        /// </summary>
        public async Task<GroupPrincipal> GetGroupByGuid(Guid groupGuid)
        {
            using (PrincipalContext context = new PrincipalContext(ContextType.Domain, Singleton<ZALMEZOAppSettings>.Instance.ADEntity, Singleton<ADConnectionHelper>.Instance.GetUsername(), Singleton<ADConnectionHelper>.Instance.GetPassword()))
            {
                return await Task.FromResult(GroupPrincipal.FindByIdentity(context, IdentityType.Guid, groupGuid.ToString()));
            }
        }
    }
}
