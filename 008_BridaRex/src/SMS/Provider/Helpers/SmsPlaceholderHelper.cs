namespace SMS.Provider.Helpers;

/// <summary>
/// The placeholders a provider's request text may hold: the message (the one-time code) and the
/// phone number it is sent to. Matching ignores case.
/// </summary>
public static class SmsPlaceholderHelper
{
    public const string OtpPlaceholder = "<@OTP>";
    public const string PhonePlaceholder = "<@Phone>";

    public static string FillPlaceholders(string template, string message, string phone)
    {
        if (string.IsNullOrEmpty(template))
            return template;

        return template
            .Replace(OtpPlaceholder, message ?? string.Empty, StringComparison.OrdinalIgnoreCase)
            .Replace(PhonePlaceholder, phone ?? string.Empty, StringComparison.OrdinalIgnoreCase);
    }
}
