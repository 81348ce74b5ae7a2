/*
 * Exposes localized user-facing message texts as static string properties, each resolved through a
 * translation helper at the moment it is read. Every property passes its own identifier, obtained
 * with nameof, as the lookup key to CheckLanguage, which indexes the helper returned by T. Nothing
 * is cached: each read fetches the helper from ServiceHelper again and performs a fresh lookup, so
 * the text reflects whatever that helper returns at read time. The class holds no state of its
 * own.
 */
namespace ZALMEZO.Data.Constants;

public class MessageConstants
{
    /// <summary>
    /// Looks the key up through the helper's string indexer and returns the result unchanged. There
    /// is no check or fallback here, so what comes back for a key the helper does not know depends
    /// entirely on the ITranslateHelper implementation. Every property below goes through this
    /// method, so a change here affects all messages.
    /// </summary>
    public static string CheckLanguage(string key)
    {
        return T[key];
    }

    /// <summary>
    /// Expression-bodied, so ServiceHelper.GetTranslateHelper is called on every access rather than
    /// once. Each message read therefore retrieves the helper again, and that retrieval must
    /// succeed whenever any property is read, not only at startup.
    /// </summary>
    static Interfaces.Base.ITranslateHelper T => ZALMEZO.Data.Helpers.ServiceHelper.GetTranslateHelper();

    /// <summary>
    /// Each property follows one pattern: nameof yields the property's own identifier as a
    /// compile-time string, so DomainNotFound looks up the key "DomainNotFound". Renaming a
    /// property silently changes its lookup key, so the translation entries must be renamed with
    /// it.
    /// </summary>
    public static string DomainNotFound => CheckLanguage(nameof(DomainNotFound));
    public static string PleaseCheckYourConnectionInformation => CheckLanguage(nameof(PleaseCheckYourConnectionInformation));
    public static string InvalidCredentialsMessage => CheckLanguage(nameof(InvalidCredentialsMessage));
    public static string InternalServerError => CheckLanguage(nameof(InternalServerError));
    public static string YouAreNotAuthorized => CheckLanguage(nameof(YouAreNotAuthorized));
    public static string DomainExist => CheckLanguage(nameof(DomainExist));
    public static string AddSuccess => CheckLanguage(nameof(AddSuccess));
    public static string AddFail => CheckLanguage(nameof(AddFail));
    public static string DomainConnectionFail => CheckLanguage(nameof(DomainConnectionFail));
    public static string DomainConnectionSuccess => CheckLanguage(nameof(DomainConnectionSuccess));
    public static string UpdateSuccess => CheckLanguage(nameof(UpdateSuccess));
    public static string UpdateFail => CheckLanguage(nameof(UpdateFail));
    public static string RoleClaimError => CheckLanguage(nameof(RoleClaimError));
    public static string DeletedFail => CheckLanguage(nameof(DeletedFail));
    public static string DeletedSuccess => CheckLanguage(nameof(DeletedSuccess));
    public static string DeviceNotFound => CheckLanguage(nameof(DeviceNotFound));
    public static string NoDevicesFound => CheckLanguage(nameof(NoDevicesFound));
    public static string UserNotFound => CheckLanguage(nameof(UserNotFound));
    public static string LoginSuccess => CheckLanguage(nameof(LoginSuccess));
    public static string LicenseSettingsOrMachineSettingsNotFound => CheckLanguage(nameof(LicenseSettingsOrMachineSettingsNotFound));
    public static string FileIncorrect => CheckLanguage(nameof(FileIncorrect));
    public static string OfflineLicenseUploadFail => CheckLanguage(nameof(OfflineLicenseUploadFail));
    public static string OfflineLicenseUploadSuccess => CheckLanguage(nameof(OfflineLicenseUploadSuccess));
    public static string LicenseSettingsNotFound => CheckLanguage(nameof(LicenseSettingsNotFound));
    public static string MachineIdDoesNotMatch => CheckLanguage(nameof(MachineIdDoesNotMatch));
    public static string MachineIdNotFound => CheckLanguage(nameof(MachineIdNotFound));
    public static string OutOfLicense => CheckLanguage(nameof(OutOfLicense));
    public static string DeviceStateChangeSuccessMessage => CheckLanguage(nameof(DeviceStateChangeSuccessMessage));
    public static string DomainMobileAttributeNotFound => CheckLanguage(nameof(DomainMobileAttributeNotFound));
    public static string MobileNotFound => CheckLanguage(nameof(MobileNotFound));
    public static string SmsCouldNotBeSend => CheckLanguage(nameof(SmsCouldNotBeSend));
    public static string CaptchaDataIsIncorrect => CheckLanguage(nameof(CaptchaDataIsIncorrect));
    public static string CheckYourSmsSettings => CheckLanguage(nameof(CheckYourSmsSettings));
    public static string ErrorWhileSendingSms => CheckLanguage(nameof(ErrorWhileSendingSms));
    public static string SmsSent => CheckLanguage(nameof(SmsSent));
    public static string CaptchaDataCannotBeEmpty => CheckLanguage(nameof(CaptchaDataCannotBeEmpty));
    public static string CaptchaHasExpired => CheckLanguage(nameof(CaptchaHasExpired));
    public static string WrongCaptchaCode => CheckLanguage(nameof(WrongCaptchaCode));
    public static string WrongSmsCode => CheckLanguage(nameof(WrongSmsCode));
    public static string YouHaveValidSmsCode => CheckLanguage(nameof(YouHaveValidSmsCode));
    public static string ThreeIncorrectEntries => CheckLanguage(nameof(ThreeIncorrectEntries));
    public static string MobilePhoneFormatEx => CheckLanguage(nameof(MobilePhoneFormatEx));
    public static string SmsLengthWarning => CheckLanguage(nameof(SmsLengthWarning));
    public static string InvalidOrCorruptedLicenseFile => CheckLanguage(nameof(InvalidOrCorruptedLicenseFile));
    public static string ReportNotFound => CheckLanguage(nameof(ReportNotFound));
    public static string AlreadyReportCalled => CheckLanguage(nameof(AlreadyReportCalled));
    public static string NotUploadFormat => CheckLanguage(nameof(NotUploadFormat));
    public static string UploadSuccessful => CheckLanguage(nameof(UploadSuccessful));
    public static string Failed => CheckLanguage(nameof(Failed));
    public static string Success => CheckLanguage(nameof(Success));
    /// <summary>
    /// The key is the identifier spelled exactly as written, "CheckMailAdress", so the translation
    /// entry has to carry the same spelling for the lookup to match.
    /// </summary>
    public static string CheckMailAdress => CheckLanguage(nameof(CheckMailAdress));
    public static string OldPasswordWrong => CheckLanguage(nameof(OldPasswordWrong));
    public static string NullOrEmpty => CheckLanguage(nameof(NullOrEmpty));
    public static string LoginUserParameterFailed => CheckLanguage(nameof(LoginUserParameterFailed));
    public static string PleaseCheckYourNotificationSettings => CheckLanguage(nameof(PleaseCheckYourNotificationSettings));
    public static string CorruptionDetectedInDb => CheckLanguage(nameof(CorruptionDetectedInDb));
    public static string EmailError => CheckLanguage(nameof(EmailError));
    public static string EmailSuccess => CheckLanguage(nameof(EmailSuccess));
    public static string RoleAssignAdded => CheckLanguage(nameof(RoleAssignAdded));
    public static string RoleDefinitionsFailed => CheckLanguage(nameof(RoleDefinitionsFailed));
    public static string RoleAlreadyExist => CheckLanguage(nameof(RoleAlreadyExist));
    public static string DeleteAllSuccess => CheckLanguage(nameof(DeleteAllSuccess));
    public static string DeleteAllFail => CheckLanguage(nameof(DeleteAllFail));
    /// <summary>
    /// TestMailSubject, BestRegards, EmailBodyMessage and the other mail texts are fetched
    /// separately on each read. A caller composing one mail from several of them performs one
    /// helper retrieval and one lookup per property used.
    /// </summary>
    public static string TestMailSubject => CheckLanguage(nameof(TestMailSubject));
    public static string BestRegards => CheckLanguage(nameof(BestRegards));
    public static string EmailSendError => CheckLanguage(nameof(EmailSendError));
    public static string EmailBodyMessage => CheckLanguage(nameof(EmailBodyMessage));
    public static string TestMail => CheckLanguage(nameof(TestMail));
    /// <summary>
    /// Likewise looked up as "ThisIsaTestMessage", with the lowercase a, because nameof copies the
    /// identifier character for character.
    /// </summary>
    public static string ThisIsaTestMessage => CheckLanguage(nameof(ThisIsaTestMessage));
    public static string LicenseExpired => CheckLanguage(nameof(LicenseExpired));
    public static string LicenseNotActivated => CheckLanguage(nameof(LicenseNotActivated));
    public static string LicenseNotEnabled => CheckLanguage(nameof(LicenseNotEnabled));
    public static string NoDataFound => CheckLanguage(nameof(NoDataFound));
    /// <summary>
    /// Key0001 and Key0002 resolve the same way, using the literal keys "Key0001" and "Key0002".
    /// </summary>
    public static string Key0001 => CheckLanguage(nameof(Key0001));
    public static string Key0002 => CheckLanguage(nameof(Key0002));
}
