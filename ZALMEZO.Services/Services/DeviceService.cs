/*
 * Exposes device operations (allow, block, list, search, model list and details) that delegate the
 * directory work to the AdDeviceHelper singleton. Outside the generated-list branches, every
 * method first runs settingsService.CheckLicense and then domainService.CurrentClearDomainInfo,
 * and returns the first failing ResultItem unchanged; the domain data it gets is what the helper
 * receives. Broad listings and searches also check the session user's roles from the static
 * SessionHelper before contacting the domain. Allow and block record an event log entry for both
 * success and failure. Listing methods then set each returned device's ShowDeleteButton from a
 * JSON settings record.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Dto.Base;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Exchange.Extensions;
using ZALMEZO.Exchange.Items;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{

    /// <summary>
    /// Stateless per call apart from the injected services; the session user, roles and client IP
    /// are read from SessionHelper inside each method.
    /// </summary>
    public class DeviceService : ServiceBase, IDeviceService<ResultItem>
    {
        /// <summary>
        /// Used both for the license gate and for loading JSON settings records by their GUID
        /// constants.
        /// </summary>
        private readonly ISettingsService<t_SettingsDto> settingsService;
        private readonly IDomainService<t_DomainsDto> domainService;        
        private readonly ILogsService<ResultItem> logService;


        /// <summary>
        /// The unit of work and mapper go to ServiceBase, which exposes them as _unitofwork and
        /// _mapper; allow and block reuse those to build an EventLogsService.
        /// </summary>
        public DeviceService(IUnitOfWork unitOfWork, IEDMMapper mapper, ISettingsService<t_SettingsDto> settingsService, IDomainService<t_DomainsDto> domainService,  ILogsService<ResultItem> logService) : base(unitOfWork, mapper)
        {
            this.settingsService = settingsService;
            this.domainService = domainService;            
            this.logService = logService;
        }

        public async Task<ResultItem> AllowDevice(RequestItem dto)
        {
            // The license check comes before any domain or directory access, so an unlicensed call
            // returns the settings service's own result and message.
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }


            // The domain lookup's Data is passed to the helper as-is; a failed lookup ends the
            // call before any device change or log entry.
            var activeDomain = await domainService.CurrentClearDomainInfo();
         
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            // Starts empty and stays empty unless the blacklist setting loads as a t_Settings with
            // non-empty JSON, so the helper always gets a list object even when no setting exists.
            var blackList = new List<string>();
            var model = await settingsService.GetBySettings(GuidConstants.ExchangeBlackListGuid);

            if (model.IsOk && model.Data != null)
            {
                // The `as` cast yields null when Data is some other type, and the following check
                // then skips parsing.
                var setting = model.Data as t_Settings;

                if (setting != null && !string.IsNullOrEmpty(setting.JSON))
                {
                    // The stored JSON is parsed into ExchangeBlackListSettingsDto, and its Models
                    // list replaces the empty default.
                    var exchangeBlackListSetting = Singleton<JsonHelper>.Instance.DeserizalizeObject<ExchangeBlackListSettingsDto>(setting.JSON);
                    blackList = exchangeBlackListSetting.Models;                    
                }
            }

            // The helper gets the request, the active domain and the blacklist; its ResultItem is
            // both logged and returned to the caller.
            var result = await AdDeviceHelper.Instance.AllowDevice(dto, activeDomain.Data, blackList);

            // The log entry is built after the helper call whatever the outcome, so failed
            // attempts are recorded too, with EventDescription "Fail" and IsSuccess 0.
            var userAction = new t_EventLogs();
            userAction.LookupGuid = LookupConstants.DeviceLogs;
            userAction.UserName = SessionHelper.User.User.SamAccountName.ToNullShow("System");
            userAction.EventTitle = $"Allow Device";
            userAction.EventDescription = result.IsOk ? "Success" : "Fail";
            userAction.IPAddress = SessionHelper.GetIp();
            userAction.IsSuccess = result.IsOk == true ? 1 : 0;
            userAction.IsEnabled = 1;
            userAction.IsDeleted = 0;
            userAction.CreatedAt = DateTime.UtcNow;
            userAction.CreatedBy = LookupConstants.SystemGuid;
            // The hash is computed only after every other field is assigned, so whatever fields
            // ToEventHash reads are already final.
            userAction.EventHash = userAction.ToEventHash();
            // A new EventLogsService is created on each call over the same unit of work and
            // mapper, and the entry is awaited before the result is returned.
            await new EventLogsService(_unitofwork, _mapper).Add(userAction);

            return result;
        }

        /// <summary>
        /// Same sequence as AllowDevice (license, domain, helper, event log), but no blacklist
        /// setting is loaded and the helper receives only the request and domain.
        /// </summary>
        public async Task<ResultItem> BlockDevice(RequestItem dto)
        {
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }

            var domainRes = await domainService.CurrentClearDomainInfo();

            if (!domainRes.IsOk)
            {
                return domainRes;
            }

            var result = await AdDeviceHelper.Instance.BlockDevice(dto, domainRes.Data);

            var userAction = new t_EventLogs();
            userAction.LookupGuid = LookupConstants.DeviceLogs;
            userAction.UserName = SessionHelper.User.User.SamAccountName.ToNullShow("System");

            userAction.EventTitle = $"Block Device";
            userAction.EventDescription = result.IsOk ? "Success" : "Fail";
            userAction.IPAddress = SessionHelper.GetIp();
            userAction.IsSuccess = result.IsOk == true ? 1 : 0;
            userAction.IsEnabled = 1;
            userAction.IsDeleted = 0;
            userAction.CreatedAt = DateTime.UtcNow;
            userAction.CreatedBy = LookupConstants.SystemGuid;
            userAction.EventHash = userAction.ToEventHash();
            await new EventLogsService(_unitofwork, _mapper).Add(userAction);

            return result;
        }

        /// <summary>
        /// Lists the devices of the session user: dto.ObjectGUID is replaced with the user's own
        /// GUID before the directory query, so a caller-supplied value only survives when the
        /// session GUID fails validation.
        /// </summary>
        public async Task<ResultItem> GetMyDeviceList(RequestItem dto)
        {
            // When the general setting flag is on, a generated list of 100 items is returned. The
            // license check, the domain lookup and the helper are all skipped.
            if (SessionHelper.GeneralSettings.IsDumyDataEnabled)
            {
                var showDeleteButton = false;

                var fakeList = new List<DeviceItem>();

                // ShowDeleteButton is false unless the delete setting loads and deserializes, and
                // then it takes that setting's IsActive value.
                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;
                    }
                }

                // Each index drives the item's fields. For example, i = 4 gives IsActive true (4 %
                // 2 = 0), access state Blocked (4 % 3 = 1) and reason Individual (4 % 2 = 0), with
                // the index appended to each string field.
                for (int i = 0; i < 100; i++)
                {
                    var item = new DeviceItem();
                    item.ObjectGUID = Guid.NewGuid();
                    item.Id = "androidc515635514" + i.ToString();
                    item.Model = "Redmi Note 8 Pro" + i.ToString();
                    item.Os = "Android 11" + i.ToString();
                    item.FriendlyName = "Redmi Note 8 Pro" + i.ToString();
                    item.DeviceType = "Android" + i.ToString();
                    item.CreatedTime = DateTime.Now;
                    item.ModifiedTime = DateTime.Now;
                    item.FirstSyncTime = DateTime.Now;
                    item.IsActive = i % 2 == 0;
                    item.msExchUserDisplayName = $"corp.example/ZALMEZOTest-Users/EDMtest.{i}";
                    item.ShowDeleteButton = showDeleteButton;

                    // i is never negative, so i % 3 is 0, 1 or 2 and the three states repeat in
                    // the order Quarantined, Blocked, Allowed.
                    switch (i % 3)
                    {
                        case 0:
                            item.DeviceAccessState = DeviceAccessState.Quarantined;
                            break;
                        case 1:
                            item.DeviceAccessState = DeviceAccessState.Blocked;
                            break;
                        case 2:
                            item.DeviceAccessState = DeviceAccessState.Allowed;
                            break;

                        default:
                            item.DeviceAccessState = DeviceAccessState.Quarantined;
                            break;
                    }

                    // Even indexes get Individual and odd ones GlobalBlacklist; the default arm is
                    // never reached.
                    switch (i % 2)
                    {
                        case 0:
                            item.DeviceAccessStateReason = DeviceAccessStateReason.Individual;
                            break;

                        case 1:
                            item.DeviceAccessStateReason = DeviceAccessStateReason.GlobalBlacklist;
                            break;

                        default:
                            break;
                    }

                    fakeList.Add(item);
                }
                // The constructor is given null data, and the object initializer then sets Data to
                // the generated list.
                return new ResultItem(isok: true, data: null, message: "", errorcode: System.Net.HttpStatusCode.OK)
                {
                    Data = fakeList
                };
            }


            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }


            // The session user's ObjectGuid is written into dto in uppercase string form only when
            // IsValidGuid(true) accepts it; otherwise dto.ObjectGUID keeps whatever the caller
            // sent.
            var sessionObjectGUID = SessionHelper.User.User.ObjectGuid;

            if (sessionObjectGUID.IsValidGuid(true))
            {
                dto.ObjectGUID = sessionObjectGUID.ToString().ToUpper();
            }



            var activeDomain = await domainService.CurrentClearDomainInfo();
            
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            // result.Data is cast straight to List<DeviceItem>. A null Data casts to null and
            // skips the post-processing, while any other runtime type would throw
            // InvalidCastException.
            var result = await AdDeviceHelper.Instance.GetDevices(dto, activeDomain.Data);
            var dataDevice = (List<DeviceItem>)result.Data;

            if (dataDevice != null)
            {
                var showDeleteButton = false;
                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                // Devices are only changed when the delete setting loads and deserializes;
                // otherwise each device keeps the ShowDeleteButton value the helper gave it.
                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;
                        
                        foreach (var device in dataDevice)
                        {
                            device.ShowDeleteButton = showDeleteButton;
                        }
                    }

                    // Reassigns the same list reference that was read from result.Data, so
                    // result.Data is unchanged.
                    result.Data = dataDevice;
                }
            }


            return result;
        }

        /// <summary>
        /// Like GetMyDeviceList, but the generated branch builds 300 items, a role gate applies,
        /// and dto is passed to the helper without replacing ObjectGUID with the session user's
        /// GUID.
        /// </summary>
        public async Task<ResultItem> GetAllDeviceList(RequestItem dto)
        {
            if (SessionHelper.GeneralSettings.IsDumyDataEnabled)
            {
                var showDeleteButton = false;

                var fakeList = new List<DeviceItem>();

                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;
                    }
                }

                for (int i = 0; i < 300; i++)
                {
                    var item = new DeviceItem();
                    item.ObjectGUID = Guid.NewGuid();
                    item.Id = "androidc515635514" + i.ToString();
                    item.Model = "Redmi Note 8 Pro" + i.ToString();
                    item.Os = "Android 11" + i.ToString();
                    item.FriendlyName = "Redmi Note 8 Pro" + i.ToString();
                    item.DeviceType = "Android" + i.ToString();
                    item.CreatedTime = DateTime.Now;
                    item.ModifiedTime = DateTime.Now;
                    item.FirstSyncTime = DateTime.Now;
                    item.IsActive = i % 2 == 0;
                    item.msExchUserDisplayName = $"corp.example/ZALMEZOTest-Users/EDMtest.{i}";
                    item.ShowDeleteButton = showDeleteButton;

                    switch (i % 3)
                    {
                        case 0:
                            item.DeviceAccessState = DeviceAccessState.Quarantined;
                            break;
                        case 1:
                            item.DeviceAccessState = DeviceAccessState.Blocked;
                            break;
                        case 2:
                            item.DeviceAccessState = DeviceAccessState.Allowed;
                            break;

                        default:
                            item.DeviceAccessState = DeviceAccessState.Quarantined;
                            break;
                    }

                    switch (i % 2)
                    {
                        case 0:
                            item.DeviceAccessStateReason = DeviceAccessStateReason.Individual;
                            break;

                        case 1:
                            item.DeviceAccessStateReason = DeviceAccessStateReason.GlobalBlacklist;
                            break;

                        default:
                            break;
                    }

                    fakeList.Add(item);
                }
                return new ResultItem(isok: true, data: null, message: "", errorcode: System.Net.HttpStatusCode.OK)
                {
                    Data = fakeList
                };
            }


            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }
            
            var roleList = SessionHelper.User.Roles;

            // Only Administrators or HelpDesk Operators pass. Anyone else gets Unauthorized with
            // code "-1", after the license check but before the domain lookup.
            if (!roleList.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators || a.RoleGuid == ScopeConstants.RoleHelpDeskOperator))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            var activeDomain = await domainService.CurrentClearDomainInfo();
            
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }
             
            // The same GetDevices call as the per-user listing; whatever filtering takes place
            // depends on the fields already set in dto.
            var result = await AdDeviceHelper.Instance.GetDevices(dto, activeDomain.Data);
            var dataDevice = (List<DeviceItem>)result.Data;

            if (dataDevice != null)
            {
                var showDeleteButton = false;
                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;
                        
                        foreach (var device in dataDevice)
                        {
                            device.ShowDeleteButton = showDeleteButton;
                        }
                    }

                    result.Data = dataDevice;
                }
            }

            return result;
        }

        /// <summary>
        /// Has no generated-list branch and calls GetDevices2, but keeps the same license check,
        /// role gate and ShowDeleteButton post-processing as GetAllDeviceList.
        /// </summary>
        public async Task<ResultItem> GetAllDeviceList2(RequestItem dto)
        {
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }
            
            var roleList = SessionHelper.User.Roles;

            if (!roleList.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators || a.RoleGuid == ScopeConstants.RoleHelpDeskOperator))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            var activeDomain = await domainService.CurrentClearDomainInfo();
             
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            // GetDevices2's Data goes through the same hard cast to List<DeviceItem>, so it must
            // be null or that list type.
            var result = await AdDeviceHelper.Instance.GetDevices2(dto, activeDomain.Data);
            var dataDevice = (List<DeviceItem>)result.Data;

            if (dataDevice != null)
            {
                var showDeleteButton = false;
                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;
                        
                        foreach (var device in dataDevice)
                        {
                            device.ShowDeleteButton = showDeleteButton;
                        }
                    }

                    result.Data = dataDevice;
                }
            }

            return result;
        }

        /// <summary>
        /// Stricter than the listings: only the Administrators role passes, and a HelpDesk Operator
        /// alone is refused with Unauthorized.
        /// </summary>
        public async Task<ResultItem> GetAllDeviceModels(RequestItem dto)
        {
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }


            var roleList = SessionHelper.User.Roles;

            if (!roleList.Any(a => a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            var activeDomain = await domainService.CurrentClearDomainInfo();
            
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            // The helper's result is returned directly, with no ShowDeleteButton pass or other
            // post-processing.
            return await AdDeviceHelper.Instance.GetAllDeviceModels(dto, activeDomain.Data);
        }

        /// <summary>
        /// Search is open to HelpDesk Operators and Administrators, checked after the license and
        /// before the domain lookup; the helper's result is returned unchanged.
        /// </summary>
        public async Task<ResultItem> MakeSearch(RequestItem dto)
        {
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }


            var roleList = SessionHelper.User.Roles;

            if (!roleList.Any(a => a.RoleGuid == ScopeConstants.RoleHelpDeskOperator || a.RoleGuid == ScopeConstants.RoleAdministrators))
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            var activeDomain = await domainService.CurrentClearDomainInfo();
            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            return await AdDeviceHelper.Instance.MakeSearch(dto, activeDomain.Data);
        }

        /// <summary>
        /// The session user's own devices are fetched first so that access can be decided. Staff
        /// roles may read any device, and other users may read only a device in their own list.
        /// </summary>
        public async Task<ResultItem> GetDeviceDetails(RequestItem dto)
        {
            var checkLicense = await settingsService.CheckLicense();

            if (!checkLicense.IsOk)
            {
                return checkLicense;
            }


            var activeDomain = await domainService.CurrentClearDomainInfo();

            if (!activeDomain.IsOk)
            {
                return activeDomain;
            }

            // The query uses the session user's uppercased ObjectGuid and ignores dto's GUID, so
            // the ownership list never depends on caller input.
            var domainResult = await AdDeviceHelper.Instance.GetDevices(new RequestItem { ObjectGUID = SessionHelper.User.User.ObjectGuid.ToString().ToUpper() }, activeDomain.Data);
            var dataDevice = (List<DeviceItem>)domainResult.Data;

            if (dataDevice != null)
            {
                var showDeleteButton = false;
                // The ShowDeleteButton values set here go only onto the ownership list, which is
                // used for the access decision and is not part of the returned result.
                var settingresult = await settingsService.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

                if (settingresult.IsOk && settingresult.Data != null)
                {
                    var setting = settingresult.Data as t_Settings;
                    var deviceDeleteSetting = setting.JSON.Deserialize<ExcahngeDeviceDeleteSettingsDto>();
                    if (deviceDeleteSetting != null)
                    {
                        showDeleteButton = deviceDeleteSetting.IsActive;                        
                        foreach (var device in dataDevice)
                        {
                            device.ShowDeleteButton = showDeleteButton;
                        }
                    }
                }                
            }

            var roleList = SessionHelper.User.Roles;
            // The role test is evaluated first. Ownership compares a.ObjectGUID.ToString() with
            // dto.ObjectGUID as an ordinal string match, and Guid.ToString yields lowercase
            // hyphenated hex, so a non-staff caller's GUID must be in that exact form to match.
            if (roleList.Any(a => a.RoleGuid == ScopeConstants.RoleHelpDeskOperator || a.RoleGuid == ScopeConstants.RoleAdministrators) || (dataDevice != null && dataDevice.Any(a => a.ObjectGUID.ToString() == dto.ObjectGUID)))
            {
                // Details come from a separate helper call using the caller's dto, not from the
                // list fetched above.
                return await AdDeviceHelper.Instance.GetDeviceDetails(dto, activeDomain.Data);
            }
            else
            {
                // Access is refused with BadRequest, MessageConstants.UpdateFail and code "-1"
                // rather than Unauthorized. Task.FromResult only wraps the already built item.
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.UpdateFail, System.Net.HttpStatusCode.BadRequest, "-1"));
            }
        }
    }
}
