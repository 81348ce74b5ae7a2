/*
 * Tells directory entries apart as User (1) or Group (2).
 */
using ZENRILIO.Extensions;
using System.DirectoryServices;
using System.Security.Principal;
using System.DirectoryServices.AccountManagement;

namespace ZENRILIO.Helpers
{
    public enum LdapItemTypeEnum { User = 1, Group }
}
