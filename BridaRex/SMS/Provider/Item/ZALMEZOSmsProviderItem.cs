using SMS.Provider.Enums;

namespace SMS.Provider.Item;

/// <summary>
/// The stored SMS settings: whether SMS login and captcha are on, the chosen provider and its
/// settings object.
/// </summary>
public class ZALMEZOSmsProviderItem
{
    public bool isSmsEnable { get; set; }
    public bool isCaptchaEnable { get; set; }
    public SmsProviderEnum smsProviderEnum { get; set; }
    public object smsProvider { get; set; }
}
