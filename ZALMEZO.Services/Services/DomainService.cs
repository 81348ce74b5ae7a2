/*
 * Manages stored Active Directory domain connections through the unit of work: listing them for
 * the login screen, adding, updating, soft-deleting and testing them, and returning the domain
 * tied to the current session. Every method except GetAllForLogin and CurrentClearDomainInfo first
 * requires the session user to hold the root or administrators role. Add and Update both run
 * AdHelper.ValidateDomain and persist the entity it returns, and Add hands off to Update when an
 * enabled domain already exists. Passwords are stored encrypted with GuidConstants.EncryptionKey;
 * Update decrypts its input before validation, and CurrentClearDomainInfo returns a decrypted
 * copy. Results are wrapped in ResultItem, mostly with HTTP 200 even on failure.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Dto.Base;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Domain.Helpers;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Helpers;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    /// <summary>
    /// Data access goes through _unitofwork and _mapper inherited from ServiceBase; the class keeps
    /// no state of its own between calls.
    /// </summary>
    public class DomainService : ServiceBase, IDomainService<t_DomainsDto>
    {
        public DomainService(Data.Interfaces.IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {

        }

        public async Task<ResultItem> GetAllForLogin()
        {
            // Soft-deleted rows are excluded, but disabled domains are still listed here, unlike
            // the lookup in Add, which also requires IsEnabled == 1.
            var query = await _unitofwork.DomainRepository.GetAllAsync(x => x.IsDeleted == 0);

            LoginResponseDto result = new LoginResponseDto();

            List<t_DomainsLoginDto> t_DomainsLoginDtoList = new List<t_DomainsLoginDto>();

            // Only NetBIOS and ObjectGUID are copied into the login DTOs, so no credentials or
            // connection settings reach this response.
            foreach (var item in query)
            {
                t_DomainsLoginDto t_DomainsLoginDto = new t_DomainsLoginDto();
                t_DomainsLoginDto.NetBIOS = item.NetBIOS;
                t_DomainsLoginDto.ObjectGUID = item.ObjectGUID;
                t_DomainsLoginDtoList.Add(t_DomainsLoginDto);
            }
            result.t_DomainsLoginDtoList = t_DomainsLoginDtoList;

            // The captcha and SMS flags are cached under the LoginControlParameter key; a cache
            // hit skips the settings query entirely.
            var data = CacheHelper.Get<LoginControlParameterDto>("LoginControlParameter");
            if (data == null)
            {
                var setting = await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.SmsSettingGuid && x.IsDeleted == 0 && x.IsEnabled == 1);

                // A missing SMS settings row or empty JSON turns both flags off and caches
                // nothing, so the next call queries the settings again.
                if (setting == null || setting.FirstOrDefault() == null || setting.FirstOrDefault().JSON.IsNullOrEmpty())
                {
                    result.isSmsEnable = false;
                    result.isCaptchaEnable = false;
                }
                else
                {
                    string json = setting.FirstOrDefault().JSON;

                    SMS.Provider.Item.ZALMEZOSmsProviderItem zalmeZoSmsProviderItem = Singleton<JsonHelper>.Instance.DeserizalizeObject<SMS.Provider.Item.ZALMEZOSmsProviderItem>(json);

                    LoginControlParameterDto loginControlParameterDto = new LoginControlParameterDto()
                    {
                        isCaptchaEnable = zalmeZoSmsProviderItem.isCaptchaEnable,
                        isSmsEnable = zalmeZoSmsProviderItem.isSmsEnable
                    };
                    // Only the two flags are cached, with CacheDurationEnum.Long, under the same
                    // key read above; the constructed object itself is discarded.
                    _ = new CachedItem<LoginControlParameterDto>("LoginControlParameter", loginControlParameterDto, Common.Enums.CacheDurationEnum.Long);

                    result.isCaptchaEnable = zalmeZoSmsProviderItem.isCaptchaEnable;
                    result.isSmsEnable = zalmeZoSmsProviderItem.isSmsEnable;
                }
            }
            else
            {
                result.isCaptchaEnable = data.isCaptchaEnable;
                result.isSmsEnable = data.isSmsEnable;
            }

            // Always reports success with HTTP 200; exceptions from the repository or JSON parsing
            // are not caught in this method.
            return await Task.FromResult(new ResultItem(true, result, string.Empty, HttpStatusCode.OK, string.Empty));
        }

        public async Task<ResultItem> Add(t_DomainsDto obj)
        {
            t_Domains domainConnectControl = null;
            try
            {
                // Only users holding the root or administrators role may proceed; everyone else
                // gets 401 with code -1.
                if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
                }

                // Looks for the first enabled, non-deleted domain; if one exists, the call becomes
                // an edit of that row instead of an insert.
                var query = await _unitofwork.DomainRepository.GetAllAsync(x => x.IsDeleted == 0 && x.IsEnabled == 1);
                var context = query.ToList().FirstOrDefault();

                if (context != null)
                {
                    // Only the connection fields are copied, and the password is copied as sent;
                    // Update decrypts it before validating and encrypts it again before saving.
                    context.TLS = obj.TLS;
                    context.FQDN = obj.FQDN;
                    context.UserName = obj.UserName;
                    context.Port = obj.Port;
                    context.Password = obj.Password;
                    context.AdAuthentication = obj.AdAuthentication;
                    context.MobileAttribute = obj.MobileAttribute;
                    context.ModifiedAt = DateTime.UtcNow;
                    context.ModifiedBy = SessionHelper.User.User.ObjectGuid;

                    t_DomainsDto actionParam = new t_DomainsDto();
                    actionParam = _mapper.Map<t_DomainsDto>(context);

                    // Update repeats the role check and the validation; its ResultItem is returned
                    // unchanged.
                    return await Update(actionParam);
                }


                // A null result from ValidateDomain is treated as a failed connection; otherwise
                // the entity it returns, not obj, is what gets stored.
                domainConnectControl = await AdHelper.ValidateDomain(obj.ToMap<t_Domains>());

                if (domainConnectControl != null)
                {
                    if (query.Count() > 0)
                    {
                        var guids = query.Any(x => x.ObjectGUID.Equals(domainConnectControl.ObjectGUID) && x.IsDeleted == 0);

                        if (guids == true)
                        {
                            return new ResultItem(false, null, MessageConstants.DomainExist, HttpStatusCode.OK, "");
                        }
                    }
                    var dmn = domainConnectControl;
                    // The password is encrypted with GuidConstants.EncryptionKey before the row is
                    // added, so this path stores it in encrypted form.
                    dmn.Password = dmn.Password.ToEncrypt(GuidConstants.EncryptionKey);
                    dmn.CreatedAt = DateTime.Now;
                    dmn.CreatedBy = SessionHelper.GetUser().User.ObjectGuid;
                    var retVal = await _unitofwork.DomainRepository.AddAsync(dmn);

                    var domainRes = retVal;

                    var httpContextAccessor = ServiceHelper.GetHttpContextAccessor()?.HttpContext;
                    var user = SessionHelper.User;
                    // The session user is pointed at the new domain's ObjectGUID and written back
                    // to the HTTP context before the commit runs; CurrentClearDomainInfo later
                    // looks the domain up by this guid.
                    user.DomainObjectGuid = domainRes.ObjectGUID;

                    UserSessionHelper userSessionHelper = new UserSessionHelper();
                    userSessionHelper.SetUser(httpContextAccessor, user);

                    var result = await _unitofwork.CommitChangesAsync();
                    // Success means exactly one row was written; any other count reports AddFail
                    // while the new ObjectGUID is still returned as data.
                    var message = result == 1 ? MessageConstants.AddSuccess : MessageConstants.AddFail;
                    return await Task.FromResult(new ResultItem(result == 1, domainRes.ObjectGUID, message, HttpStatusCode.OK, string.Empty));

                }
                else
                {
                    return new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.OK, "");
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged to the event log and reported as a connection failure
                // with HTTP 200.
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, Common.Enums.EventLogCustomType.ExceptionError, ex.ToString());
                return new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.OK, "");
            }
        }

        public async Task<ResultItem> Update(t_DomainsDto obj)
        {
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }


            // The incoming password is treated as encrypted and decrypted first, so ValidateDomain
            // receives the decrypted value.
            obj.Password = obj.Password.ToDecrypt(GuidConstants.EncryptionKey);


            t_Domains domainConnectControl = await AdHelper.ValidateDomain(obj.ToMap<t_Domains>());
            if (domainConnectControl != null)
            {
                t_Domains actionParam = domainConnectControl;
                // The decrypted password from obj is encrypted again for storage, replacing
                // whatever password ValidateDomain put on the entity.
                actionParam.Password = obj.Password.ToEncrypt(GuidConstants.EncryptionKey);

                if (actionParam.NetBIOS.IsNullOrEmpty() && actionParam.UserName.Contains("\\"))
                {
                    actionParam.NetBIOS = actionParam.UserName.LeftOrRight('\\', true, false);
                }
                var retVal = await _unitofwork.DomainRepository.UpdateAsync(actionParam);

                var result = await _unitofwork.CommitChangesAsync();
                // As in Add, only a commit count of exactly 1 counts as success.
                var message = result == 1 ? MessageConstants.UpdateSuccess : MessageConstants.UpdateFail;
                return await Task.FromResult(new ResultItem(result == 1, retVal, message, HttpStatusCode.OK, string.Empty));
            }
            else
            {
                return new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.OK, "");
            }
        }

        public async Task<ResultItem> GetAll()
        {
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }
            var retVal = await _unitofwork.DomainRepository.GetAllAsync(x => x.IsDeleted == 0);

            List<t_Domains> result = retVal.ToList();

            // An empty list is still a success, with null data and the DomainNotFound message.
            if (result.Count() <= 0)
            {
                return await Task.FromResult(new ResultItem(true, null, MessageConstants.DomainNotFound, HttpStatusCode.OK, string.Empty));
            }

            List<t_DomainsDto> actionParam = _mapper.Map<List<t_DomainsDto>>(result);

            return await Task.FromResult(new ResultItem(true, actionParam, string.Empty, HttpStatusCode.OK, string.Empty));
        }

        public async Task<ResultItem> ConnectionTest(t_DomainsDto obj)
        {
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
            }

            // Validates without storing anything; the password is passed as given, not decrypted
            // first as in Update.
            var validatedDomain = await AdHelper.ValidateDomain(obj.ToMap<t_Domains>());

            if (validatedDomain != null)
            {
                return await Task.FromResult(new ResultItem(true, null, MessageConstants.DomainConnectionSuccess, HttpStatusCode.OK, string.Empty));
            }
            else
            {
                return new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.OK, "");
            }
        }

        public async Task<ResultItem> DeleteById(string guid)
        {
            try
            {
                if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, HttpStatusCode.Unauthorized, "-1");
                }

                // Guid.Parse throws on a malformed value, and the catch below turns that into
                // DeletedFail with HTTP 400.
                Guid domainObjectGUID = Guid.Parse(guid);

                var query = await _unitofwork.DomainRepository.GetAllAsync(x => x.ObjectGUID.Equals(domainObjectGUID) && x.IsDeleted == 0);
                var context = query.FirstOrDefault();

                if (context is null)
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.DeletedFail, HttpStatusCode.BadRequest, "-1"));
                }

                // Deletion is soft: the row is flagged IsDeleted = 1 and stamped, so every
                // IsDeleted == 0 query in this class stops returning it.
                context.IsDeleted = 1;
                context.ModifiedAt = DateTime.Now;
                context.ModifiedBy = SessionHelper.User.User.ObjectGuid;
                var retVal = await _unitofwork.DomainRepository.UpdateAsync(context);

                // The commit count is not checked; success is reported once the commit completes
                // without throwing.
                await _unitofwork.CommitChangesAsync();

                return await Task.FromResult(new ResultItem(true, retVal, MessageConstants.DeletedSuccess, HttpStatusCode.OK, string.Empty));

            }
            catch
            {

                return await Task.FromResult(new ResultItem(false, null, MessageConstants.DeletedFail, HttpStatusCode.BadRequest, "-1"));
            }
        }

        public async Task<ResultItem> CurrentClearDomainInfo()
        {
            try
            {
                // Finds the domain whose ObjectGUID matches the session user's DomainObjectGuid,
                // which Add sets; no role check is made here.
                var query = await _unitofwork.DomainRepository.GetAllAsync(x => x.ObjectGUID.Equals(SessionHelper.User.DomainObjectGuid) && x.IsDeleted == 0);
                var context = query.FirstOrDefault();

                if (context is null)
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.BadRequest, "-1"));
                }

                // The password is decrypted on the loaded entity before mapping, so the returned
                // DTO carries it in plain form.
                context.Password = context.Password.ToDecrypt(GuidConstants.EncryptionKey);
                var domainDto = context.ToMap<t_DomainsDto>();

                return await Task.FromResult(new ResultItem(true, domainDto, MessageConstants.DomainConnectionSuccess, HttpStatusCode.OK, string.Empty));
            }
            catch
            {

                // Any exception gives DomainConnectionFail with HTTP 400, the same response as a
                // missing domain.
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.DomainConnectionFail, HttpStatusCode.BadRequest, "-1"));
            }
        }
    }
}
