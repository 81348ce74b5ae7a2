/*
 * Identifies SMS providers; None is zero and later members count up from it.
 */
namespace SMS.Provider.Enums;

public enum SmsProviderEnum
{
    None = 0,
    GenericProvider,
    My_Jeeb
}
