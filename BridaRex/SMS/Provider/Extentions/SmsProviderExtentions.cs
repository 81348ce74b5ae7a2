using System.Text.Json;
using SMS.Provider.Enums;
using SMS.Provider.Models.Interface;
using SMS.Provider.Providers;

namespace SMS.Provider.Extentions;

public static class SmsProviderExtentions
{
    static readonly JsonSerializerOptions options = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The provider of this kind, configured by its settings as JSON text.
    /// </summary>
    public static ISmsProvider ToJsonStringToSmsProvider(this SmsProviderEnum providerEnum, string json)
    {
        return JsonSerializer.Deserialize(string.IsNullOrWhiteSpace(json) ? "{}" : json, ProviderType(providerEnum), options) as ISmsProvider;
    }

    internal static Type ProviderType(SmsProviderEnum providerEnum)
    {
        return providerEnum switch
        {
            SmsProviderEnum.GenericProvider => typeof(GenericSmsProvider),
            _ => throw new NotSupportedException($"No SMS provider is available for {providerEnum}.")
        };
    }
}

/// <summary>
/// One settings field of a provider, for the settings screen.
/// </summary>
public class InputPropertyItem
{
    public string Name { get; set; }
    public string Type { get; set; }
}

public static class InputPropertyExtentions
{
    /// <summary>
    /// The settings fields of a provider: its public settable properties but the message and the
    /// phone numbers, with their types ("string", "bool", or "object" for a nested group).
    /// </summary>
    public static List<InputPropertyItem> ToInputList(SmsProviderEnum providerEnum)
    {
        return SmsProviderExtentions.ProviderType(providerEnum).GetProperties()
            .Where(p => p.CanWrite && p.Name != nameof(ISmsProvider.Message) && p.Name != nameof(ISmsProvider.Phones))
            .Select(p => new InputPropertyItem
            {
                Name = p.Name,
                Type = (Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType) switch
                {
                    var t when t == typeof(string) => "string",
                    var t when t == typeof(bool) => "bool",
                    _ => "object"
                }
            }).ToList();
    }
}
