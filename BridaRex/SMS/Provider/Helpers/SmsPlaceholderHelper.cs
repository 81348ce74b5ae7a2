namespace SMS.Provider.Helpers;

/// <summary>
/// The placeholders a provider's request text may hold: the message (the one-time code), the
/// phone number it is sent to and the token of the authorisation request. Matching ignores case.
/// </summary>
public static class SmsPlaceholderHelper
{
    public const string OtpPlaceholder = "<@OTP>";
    public const string PhonePlaceholder = "<@Phone>";
    public const string TokenPlaceholder = "<@Token>";

    public static string FillPlaceholders(string template, string message, string phone, string token = null)
    {
        if (string.IsNullOrEmpty(template))
            return template;

        return template
            .Replace(OtpPlaceholder, message ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            .Replace(PhonePlaceholder, phone ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            .Replace(TokenPlaceholder, token ?? string.Empty, StringComparison.OrdinalIgnoreCase);
    }
}
