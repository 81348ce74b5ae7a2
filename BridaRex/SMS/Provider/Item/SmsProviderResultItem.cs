namespace SMS.Provider.Item;

/// <summary>
/// What a provider reports for one send: whether the gateway took the message, and its answer.
/// </summary>
public class SmsProviderResultItem
{
    public bool IsSend { get; set; }
    public string Result { get; set; }
}
