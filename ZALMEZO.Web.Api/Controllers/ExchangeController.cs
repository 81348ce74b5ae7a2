using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Exchange;
using ZALMEZO.Exchange.Enumerations;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Helpers;
using ZALMEZO.Exchange.Items;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZALMEZO.Web.Api.Controllers
{
	/// <summary>
	/// Exchange Controller
	/// </summary>
	[Route("api/zalmezo/[controller]")]
    [ApiController]
    public class ExchangeController : BaseController
    {
	    #region Ctor

	    /// <summary>
	    /// Controller ctor
	    /// </summary>
	    public ExchangeController(IHttpContextAccessor httpContextAccessor, IExchangeService exchangeService, ISettingsService<t_SettingsDto> settingsService, ILogsService<ResultItem> logService) : base(httpContextAccessor)
	    {
		    this.httpContextAccessor = httpContextAccessor;
		    this.exchangeService = exchangeService;
		    this.settingsService = settingsService;
		    this.logService = logService;
	    }

	    #endregion

	    #region Services

	    private readonly IHttpContextAccessor httpContextAccessor;
	    private readonly IExchangeService exchangeService;
	    private readonly ISettingsService<t_SettingsDto> settingsService;
	    private readonly ILogsService<ResultItem> logService;

	    #endregion

	    /// <summary>
	    ///  Sürüm:  2021-12-06
	    /// Ne                : Check Connection
	    /// Amaç              : PowerShell connection test
	    /// </summary>
	    [Authorize]
	    [HttpPost("CheckConnection")]
	    public async Task<PowerShellResultItem<string>> CheckConnection(ExchangeLoginItem exchangeLoginItem)
	    {
		    try
		    {
				var result = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
				if (!result.IsOk) { return result; }

				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey); 
				
				var request = new CommunicationItem() { MessageType = MessageTypesEnum.CheckConnection, AdditionalMessage = exchangeLoginItem.Serialize() };
				var connection = PipelineHelper.Instance.SendSync(request, CommonConstants.Statics.PipelineGuidStr);
				t_EventLogs eventLogs = new();
				eventLogs.LookupGuid = LookupConstants.EventLogs;
				eventLogs.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
				eventLogs.EventTitle = "Connection Test";
				eventLogs.EventDescription = connection != null && !connection.AdditionalMessage.IsNullOrEmpty() ? "Success" : "Fail";
				eventLogs.IPAddress = SessionHelper.GetIp();
				eventLogs.IsSuccess = (connection != null && !connection.AdditionalMessage.IsNullOrEmpty()) ? 1 : 0;
				eventLogs.IsEnabled = 1;
				eventLogs.IsDeleted = 0;
				eventLogs.CreatedAt = DateTime.UtcNow;
				eventLogs.CreatedBy = SessionHelper.User.User.ObjectGuid;
				await logService.AddEventLogDb(eventLogs); 
				
				if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
			    {
				    return new PowerShellResultItem<string>(false, string.Empty, $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz", -1);
			    }

			    var resultItem = connection.AdditionalMessage.Deserialize<PowerShellResultItem<string>>();
			    return await Task.FromResult(resultItem);
		    }
		    catch (Exception ex)
		    {
			    LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"CheckConnection {ex.ToString()}");
			    return new PowerShellResultItem<string>(false, null, ex.ToString(), -1);
		    }
	    }

	    #region Organization

	    /// <summary>
		///  Sürüm:  2025-04-23
		/// Nerede             : Exchange.API/ExchangeController
		/// Ne                : GetActiveSyncOrganizationSettings
		/// Amaç              : Get Organization Settings
		/// </summary>
		[Authorize]
		[HttpGet("GetActiveSyncOrganizationSettings")]
        public async Task<PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>> GetActiveSyncOrganizationSettings()
        {
            try
            {
                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(resultItem.IsOk, null, resultItem.Message); }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Bağlantı ayarındaki json objesi boş"); }
				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);

				var request = new CommunicationItem() { MessageType = MessageTypesEnum.GetActiveSyncOrganizationSettings, AdditionalMessage = exchangeLoginItem.Serialize() };
				var connection = PipelineHelper.Instance.SendSync(request, CommonConstants.Statics.PipelineGuidStr);
                
                if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
                {
	                return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
                }

                var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>>();
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"GetActiveSyncOrganizationSettings {ex.ToString()}");
	            return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, ex.ToString(), -1);
            }
        }

        /// <summary>
		///  Sürüm:  2025-04-23
		/// Nerede             : Exchange.API/ExchangeController
		/// Ne                : SetActiveSyncOrganizationSettings
		/// Amaç              : Set Organization Settings
		/// </summary>
		[Authorize]
		[HttpPost("SetActiveSyncOrganizationSettings")]
        public async Task<PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>> SetActiveSyncOrganizationSettings(ExchangeActiveSyncOrganizationSettingsItem pSettingsItem)
        {
            try
            {
                // Organisation-wide settings, so root or administrators only, as the other settings.
                if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
                {
                    return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, MessageConstants.YouAreNotAuthorized);
                }

                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(resultItem.IsOk, null, resultItem.Message); }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);
				t_EventLogs log = new();
				log.LookupGuid = LookupConstants.EventLogs;
				log.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
				log.EventTitle = "Active Organization";
				log.EventDescription = settings != null && settings.Data != null ? "Success" : "Fail";
				log.IPAddress = SessionHelper.GetIp();
				log.IsSuccess = settings == null || settings.Data == null ? 0 : 1;
				log.IsEnabled = 1;
				log.IsDeleted = 0;
				log.CreatedAt = DateTime.UtcNow;
				log.CreatedBy = SessionHelper.User.User.ObjectGuid;
				await logService.AddEventLogDb(log);
				if (settings == null || settings.Data == null) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Bağlantı ayarındaki json objesi boş"); }
				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);

				
				var request = new SetOrganizationRequestItem() { LoginItem = exchangeLoginItem, SettingsItem = pSettingsItem };
				var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.SetOrganization, AdditionalMessage = request.Serialize() }, CommonConstants.Statics.PipelineGuidStr);

                if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
                {
	                return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, new ExchangeActiveSyncOrganizationSettingsItem(), $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
                }

                var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>>();
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"SetActiveSyncOrganizationSettings {ex.ToString()}");
	            return new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, ex.ToString(), -1);
            }
        }
        #endregion

        #region Device
        /// <summary>
        ///  Sürüm:  2022-01-11
        /// Ne                : Get Devices
        /// Amaç              : PowerShell Devicelist
        /// </summary>
        [Authorize]
        [HttpPost("GetDevices")]
        public async Task<PowerShellResultItem<List<ExchangeMobileDeviceItem>>> GetDevices(ExchangeMobileDevicesSearchItem pSearchItem)
        {
            try
            {
                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(resultItem.IsOk, null, resultItem.Message); }

                var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, new List<ExchangeMobileDeviceItem>(), $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, new List<ExchangeMobileDeviceItem>(), $"Bağlantı ayarındaki json objesi boş"); }
				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);
				SearchDevicesItem item = new SearchDevicesItem() { LoginItem = exchangeLoginItem, SearchItem = pSearchItem };
				var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.GetDevices, AdditionalMessage = item.Serialize() }, CommonConstants.Statics.PipelineGuidStr);
				
                if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
                {
                    return new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, new List<ExchangeMobileDeviceItem>(), $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
                }

                var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<List<ExchangeMobileDeviceItem>>>();
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"GetDevices {ex.ToString()}");
	            return new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, null, ex.ToString(), -1);
            }
        }

        /// <summary>
		///  Sürüm:  2025-04-23
		/// Nerede             : Exchange.API/ExchangeController
		/// Ne                : RemoveAllSessions
		/// Amaç              : Get Sessions
		/// </summary>
		[Authorize]
		[HttpGet("RemoveAllSessions")]
        public async Task<PowerShellResultItem<string>> RemoveAllSessions()
        {
            try
            {
                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return resultItem; }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarındaki json objesi boş"); }
                ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
                exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);

                var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.GetSessions, AdditionalMessage = exchangeLoginItem.Serialize() }, CommonConstants.Statics.PipelineGuidStr);
                
                if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
                {
                    return new PowerShellResultItem<string>(false, string.Empty, $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
                }

                var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<string>>();
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"RemoveAllSessions {ex.ToString()}");
	            return new PowerShellResultItem<string>(false, null, ex.ToString(), -1);
            }
        }

        /// <summary>
		///  Sürüm:  2025-04-23
		/// Nerede             : Exchange.API/ExchangeController
		/// Ne                : RemoveSingleDevice
		/// Amaç              : Remove Single Device
		/// </summary>
		[Authorize]
		[HttpPost("RemoveSingleDevice")]
		public async Task<PowerShellResultItem<string>> RemoveSingleDevice(ExchangeDeviceItem pDeviceItem)
		{
			try
			{
				var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
				if (!resultItem.IsOk) { return resultItem; }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarındaki json objesi boş"); }
				if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleHelpDeskOperator || a.RoleGuid == ScopeConstants.RoleAdministrators )
				    && !pDeviceItem.DistinguishedName.EndsWith(SessionHelper.User.User.DistinguishedName))
				{
					return await Task.FromResult(new PowerShellResultItem<string>(false, null, MessageConstants.YouAreNotAuthorized));
				}

				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);
				var request = new RemoveDeviceRequestItem() { LoginItem = exchangeLoginItem, DeviceItem = pDeviceItem };
				var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.RemoveDevice, AdditionalMessage = request.Serialize() }, CommonConstants.Statics.PipelineGuidStr);

				t_EventLogs eventLogs = new();
				eventLogs.LookupGuid = LookupConstants.DeviceLogs;
				eventLogs.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
				eventLogs.EventTitle = "Remove Single Device";
				eventLogs.EventDescription = (connection != null && !connection.AdditionalMessage.IsNullOrEmpty()) ? "Success" : $"Fail{connection?.AdditionalMessage}";
				eventLogs.IPAddress = SessionHelper.GetIp();
				eventLogs.IsSuccess = (connection != null && !connection.AdditionalMessage.IsNullOrEmpty()) ? 1 : 0;
				eventLogs.IsEnabled = 1;
				eventLogs.IsDeleted = 0;
				eventLogs.CreatedAt = DateTime.UtcNow;
				eventLogs.CreatedBy = SessionHelper.User.User.ObjectGuid;
				await logService.AddEventLogDb(eventLogs);

				if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
				{
					return new PowerShellResultItem<string>(false, string.Empty, $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
				}

				var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<string>>();
				result.Message = result.IsOk ? MessageConstants.DeviceStateChangeSuccessMessage : result.Message;
				return await Task.FromResult(result);
			}
			catch (Exception ex)
			{
				LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"RemoveSingleDevice {ex.ToString()}");
				return new PowerShellResultItem<string>(false, null, ex.ToString(), -1);
			}
		}

		/// <summary>
		///  Sürüm:  2025-04-23
		/// Nerede             : Exchange.API/ExchangeController
		/// Ne                : RemoveOldDevices
		/// Amaç              : Remove Old Devices
		/// </summary>
		[Authorize]
		[HttpPost("RemoveOldDevices")]
        public async Task<PowerShellResultItem<string>> RemoveOldDevices(OldDeviceRemoveIntervalItem pIntervalItem)
        {
            try
            {
                // Removes devices across the organisation, so root or administrators only.
                if (!SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators))
                {
                    return new PowerShellResultItem<string>(false, null, MessageConstants.YouAreNotAuthorized);
                }

                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return resultItem; }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting?.JSON.IsNullOrEmpty() ?? true) { return new PowerShellResultItem<string>(false, string.Empty, $"Bağlantı ayarındaki json objesi boş"); }
				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
				exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);

				var request = new RemoveOldDeviceRequestItem() { LoginItem = exchangeLoginItem, IntervalItem = pIntervalItem };
				var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.RemoveOldDevices, AdditionalMessage = request.Serialize() }, CommonConstants.Statics.PipelineGuidStr);

				t_EventLogs eventLogs = new();
				eventLogs.LookupGuid = LookupConstants.DeviceLogs;
				eventLogs.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
				eventLogs.EventTitle = "Delete Old Devices";
				eventLogs.EventDescription = (connection != null && !connection.AdditionalMessage.IsNullOrEmpty()) ? "Success" : $"Fail{connection?.AdditionalMessage}";
				eventLogs.IPAddress = SessionHelper.GetIp();
				eventLogs.IsSuccess = (connection != null && !connection.AdditionalMessage.IsNullOrEmpty()) ? 1 : 0;
				eventLogs.IsEnabled = 1;
				eventLogs.IsDeleted = 0;
				eventLogs.CreatedAt = DateTime.UtcNow;
				eventLogs.CreatedBy = SessionHelper.User.User.ObjectGuid;
				await logService.AddEventLogDb(eventLogs);

				if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
				{
					return new PowerShellResultItem<string>(false, string.Empty, $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
				}

				var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<string>>();
				return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"RemoveOldDevices {ex.ToString()}");
	            return new PowerShellResultItem<string>(false, null, ex.ToString(), -1);
            }
        }

        #endregion

        #region Statistics

        [Authorize]
        [HttpPost("GetMobileDeviceStatisticsByIdentity")]
        public async Task<PowerShellResultItem<ExchangeMobileDeviceStatisticItem>> GetMobileDeviceStatisticsByIdentity(ExchangeMobileDeviceIdentityItem pIdentityItem)
        {
            try
            {
                var resultItem = await exchangeService.CheckWindowsServiceAsync(SessionHelper.GeneralSettings.WindowsServiceName);
                if (!resultItem.IsOk) { return new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(resultItem.IsOk, null, resultItem.Message); }

				var settings = await settingsService.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

				if (settings == null || settings.Data == null) { return new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, new ExchangeMobileDeviceStatisticItem(), $"Bağlantı ayarları henüz yapılmamış, lütfen bağlantı ayarı yapınız"); }
				var resultSetting = settings.Data as t_Settings;
				if (resultSetting.JSON.IsNullOrEmpty()) { return new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, new ExchangeMobileDeviceStatisticItem(), $"Bağlantı ayarındaki json objesi boş");}
				ExchangeLoginItem exchangeLoginItem = resultSetting.JSON.Deserialize<ExchangeLoginItem>();
                exchangeLoginItem.Password = exchangeLoginItem.Password.ToDecrypt(GuidConstants.EncryptionKey);
				GetMobileDeviceStatisticsRequestItem request = new GetMobileDeviceStatisticsRequestItem() { LoginItem = exchangeLoginItem, IdentityItem = pIdentityItem };
				var connection = PipelineHelper.Instance.SendSync(new CommunicationItem() { MessageType = MessageTypesEnum.GetMobileDeviceStatisticsByIdentity, AdditionalMessage = request.Serialize() }, CommonConstants.Statics.PipelineGuidStr);
                
                if (connection == null || connection.AdditionalMessage.IsNullOrEmpty())
                {
                    return new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, new ExchangeMobileDeviceStatisticItem(), $"Servis ile bağlantı kurulamadı! Lütfen daha sonra tekrar deneyiniz");
                }

                var result = connection.AdditionalMessage.Deserialize<PowerShellResultItem<ExchangeMobileDeviceStatisticItem>>();
                return await Task.FromResult(result);
            }
            catch (Exception ex)
            {
	            LogHelper.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.PowerShellLogs, $"GetMobileDeviceStatisticsByIdentity {ex.ToString()}");
	            return new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, null, ex.ToString(), -1);
            }
        }

        #endregion
    }
}
