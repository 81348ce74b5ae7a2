/*
 * Gives settings fixed uint codes; each child code begins with Root's digits 1001.
 */
using ZENRILIO.Extensions;

namespace ZENRILIO.Enums
{
    public enum SettingsEnum : uint
    {
        Root = 1001,

        LDAP = 10010003,
        Admin = 10010001,
        Password = 10010011,
        Email = 10010004

    }
}
