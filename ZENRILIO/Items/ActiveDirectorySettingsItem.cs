namespace ZENRILIO.Items
{
    /// <summary>
    /// The domain the wizard reads users and groups from; UserName may be sAMAccountName, UPN,
    /// DOMAIN\user or a DN.
    /// </summary>
    public class ActiveDirectorySettingsItem
    {
        public string Domain { get; set; }
        public int Port { get; set; } = 389;
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
