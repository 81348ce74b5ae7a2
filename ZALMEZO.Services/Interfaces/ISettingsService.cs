/*
 * Declares the settings contract: SMS and email test sends, admin password change, screen
 * personalization, cache and logo reset, and license checks, uploads and logins, each returning a
 * ResultItem asynchronously. The TDto type parameter is not used by any member declared here.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Dto.SMS;
using ZALMEZO.Exchange.License;
using ZALMEZO.Services.Interfaces.Base;
using Microsoft.AspNetCore.Http;
using SMS.Provider.Item;

namespace ZALMEZO.Services.Interfaces;

public interface ISettingsService<TDto> : IServiceBase
{
    Task<ResultItem> GetActiveDirectoryAttributes(Guid pdto);
    Task<ResultItem> SmsSettingUpdate(ZALMEZOSmsProviderItem zalmeZoSmsProviderItem);
    Task<ResultItem> SmsSettingGet();
    Task<ResultItem> AddAsync(t_SettingsDto obj);
    Task<ResultItem> UpdateAsync(t_SettingsDto obj);
    /// <summary>
    /// Both flags default to true, so a call with only the guid passes true for crypted and hashed.
    /// </summary>
    Task<ResultItem> GetBySettingCrypted(Guid guid, bool crypted = true, bool hashed = true);
    Task<ResultItem> ChangeAdminPassword(ChangeAdminPasswordItem changePasswd);
    Task<ResultItem> SendTestEmail(NotificationTestDto settings);
    Task<ResultItem> SendTestSMS(string testMessage, SMSProviderItem zalmezoSmsTestItem);
    Task<ResultItem> GetBySettings(Guid guid);
    Task<ResultItem> AddOrUpdateAsync(t_SettingsDto obj);
    Task<ResultItem> GetExchangeSettings();
    Task<ResultItem> GetSecreenSettingsByGuid(Guid? lastModifyGuid);
    Task<ResultItem> AddScreenPersonalizationSettings(ScreenPersonalizationDto screenPersonalizationDto);
    Task<ResultItem> GetMachineId();
    Task<ResultItem> ClearAllCache();
    Task<ResultItem> ResetLogo(int logoType);
    Task<ResultItem> GetLicenseInformation();
    Task<ResultItem> CheckLicense();
    /// <summary>
    /// The three license strings are nullable, so a caller may pass null for any of them alongside
    /// the required saveDto.
    /// </summary>
    Task<ResultItem> AddLicenseSettings(LicenseSaveDto saveDto, string? licenseData1, string? licenseData2, string? primaryLicense);
    Task<ResultItem> OfflineLicenseUpload(IFormFile licenseFile);
    Task<ResultItem> OnlineLicenseLogin(OnlineLicenseLoginCustomerRequestItemDto item);
}
