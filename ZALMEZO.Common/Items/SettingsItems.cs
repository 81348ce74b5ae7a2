using System;

namespace ZALMEZO.Common.Items
{
    /// <summary>
    /// The code sent by SMS and the account it was sent for.
    /// </summary>
    public class SmsPassItem
    {
        public string SmsPassCode { get; set; }
        public string SamAccountName { get; set; }
    }

    /// <summary>
    /// The mail server settings. AuthRadioButton on: log in as UserEmail with UserPassword
    /// (stored encrypted); off: send anonymously from FromTo.
    /// </summary>
    public class NotificationSettingsItem
    {
        public string ServerName { get; set; }
        public int Port { get; set; }
        public bool TlsSwitch { get; set; }
        public bool AuthRadioButton { get; set; }
        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public string FromTo { get; set; }
    }

    /// <summary>
    /// A test mail: the server settings to try, and to whom and what to send.
    /// </summary>
    public class NotificationTestDto
    {
        public NotificationSettingsItem NotificationSettings { get; set; }
        public string MailAddr { get; set; }
        public string TestSubject { get; set; }
        public string TestMessage { get; set; }
    }

    public class ChangeAdminPasswordItem
    {
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// The built-in root user: its id and the SHA-256 hash of its password.
    /// </summary>
    public class BuiltInUserSettingsItem
    {
        public Guid ObjectGUID { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// An organisational unit of the directory.
    /// </summary>
    public class OUItem
    {
        public string Name { get; set; }
        public string DistinguishedName { get; set; }
        public Guid ObjectGuid { get; set; }
    }

    /// <summary>
    /// A role as the role list shows it.
    /// </summary>
    public class UI_Role_List
    {
        public Guid ObjectGUID { get; set; }
        public string Name { get; set; }
    }
}
