using SMS.Provider.Enums;

namespace SMS.Provider.Item;

/// <summary>
/// A provider and its settings as JSON text, ready for ToJsonStringToSmsProvider.
/// </summary>
public class SmsProviderItem
{
    public SmsProviderEnum smsProviderEnum { get; set; }
    public string smsProvider { get; set; }
}
