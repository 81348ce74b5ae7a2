using SMS.Provider.Item;
using SMS.Provider.Models.Interface;

namespace SMS.Provider.Providers.Base;

/// <summary>
/// What every provider shares: the message and the numbers it goes to; each provider sends in its
/// own way.
/// </summary>
public abstract class SmsProviderBase : ISmsProvider
{
    public string Message { get; set; }

    public List<string>? Phones { get; set; }

    public abstract Task<SmsProviderResultItem> SendMessage();
}
