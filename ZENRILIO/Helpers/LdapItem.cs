using System;

namespace ZENRILIO.Helpers
{
    /// <summary>
    /// One user or group of the directory, as offered in the wizard's administrator pick-list.
    /// </summary>
    public class LdapItem
    {
        public Guid ObjectGuid { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string DistinguishedName { get; set; }
        public LdapItemTypeEnum ItemType { get; set; }
    }
}
