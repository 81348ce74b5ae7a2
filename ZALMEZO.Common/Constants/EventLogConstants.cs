namespace ZALMEZO.Common.Constants
{
    /// <summary>
    /// The texts written to the event log by the login jobs.
    /// </summary>
    public static class EventLogConstants
    {
        public const string NullOrEmpty = "The login request is empty.";
        public const string CheckYourSmsSettings = "The SMS settings could not be read.";
        public const string CatpchaKeyOrUserEntryNull = "The captcha key or the user's entry is empty.";
        public const string GenerateTokenCaptcha = "The captcha could not be checked.";
        public const string GenerateTokenCaptchaNull = "The captcha key could not be read.";
        public const string DomainNotFoundFromDB = "The domain was not found in the database.";
        public const string DomainMobileAttrNotFound = "The domain has no mobile number attribute.";
        public const string ErrorWhileSendSMS = "The SMS could not be sent.";
        public const string CriticalDataManipulation = "The stored login data was changed.";
        public const string WrongSMSLength = "The SMS code has the wrong length.";
        public const string WrongSMSCode = "The SMS code is wrong.";
        public const string ErrorWhileSMSPassLogin = "The SMS login failed.";
        public const string LoginParameterCheckError = "The login parameters could not be checked.";
    }
}
