namespace ZALMEZO.Common.Enums
{
    /// <summary>
    /// How the mail server is logged into. The settings screen calls the modes Basic and
    /// Anonymous_Server, the mail helper OpenAuthenticationMode and AnonymousAuthenticationMode:
    /// each pair is one value.
    /// </summary>
    public enum EmailSettingsAuthenticationTypeEnum
    {
        OpenAuthenticationMode = 1,
        Basic = OpenAuthenticationMode,
        AnonymousAuthenticationMode = 2,
        Anonymous_Server = AnonymousAuthenticationMode
    }
}
