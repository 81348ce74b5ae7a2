using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Dto.Base;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Helpers;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SMS.Provider.Extentions;
using SMS.Provider.Item;
using SMS.Provider.Models.Interface;

namespace ZALMEZO.Services.Services
{
    /// <summary>
    /// Login service that reports every outcome as a ResultItem, including most failures, which are
    /// logged and returned rather than thrown; each public method has its own catch block.
    /// </summary>
    public class LoginService : ServiceBase, ILoginService<ResultItem>
    {
        /// <summary>
        /// Collaborators from the constructor; of these, only userService (credential checks) and
        /// tokenService (token issue) are called in this class.
        /// </summary>
        private readonly IUsersService userService;
        private readonly ITokenService tokenService;
        private readonly IRolesService<ZALMEZO.Domain.Dto.t_RolesDto> rolesService;
        private readonly IRolesMapService<ZALMEZO.Domain.Dto.t_RolesMapDto> rolesMapService;
        private readonly IDomainService<ZALMEZO.Domain.Dto.t_DomainsDto> domainService;

        /// <summary>
        /// Makes the captcha image and text; GenerateCaptcha is its only user.
        /// </summary>
        private CaptchaBusiness _captchaBusiness;
        /// <summary>
        /// Gives CaptchaExpireSecond, the lifetime in seconds written into each captcha key.
        /// </summary>
        private IOptions<CaptchaOptionsItem> captchaConfig;


        /// <summary>
        /// The unit of work and mapper go to the base class and come back as _unitofwork and
        /// _mapper, which are also used to build the EventLogsService instances that write login
        /// events.
        /// </summary>
        public LoginService(ZALMEZO.Data.Interfaces.IUnitOfWork unitOfWork,
                IEDMMapper mapper,
                IUsersService userService,
                ITokenService tokenService,
                ZALMEZO.Services.Interfaces.IRolesService<ZALMEZO.Domain.Dto.t_RolesDto> rolesService,
                ZALMEZO.Services.Interfaces.IRolesMapService<ZALMEZO.Domain.Dto.t_RolesMapDto> rolesMapService,
                IDomainService<ZALMEZO.Domain.Dto.t_DomainsDto> domainService,
                CaptchaBusiness captchaBusiness,
                IOptions<CaptchaOptionsItem> captchaConfig)
             : base(unitOfWork, mapper)
        {
            this.userService = userService;
            this.tokenService = tokenService;
            _captchaBusiness = captchaBusiness;
            this.captchaConfig = captchaConfig;

            this.rolesMapService = rolesMapService;
            this.rolesService = rolesService;
            this.domainService = domainService;
        }

        /// <summary>
        /// First login step: checks input, captcha, root user, domain and SMS settings in that
        /// order, then either returns a token or sends an SMS code and returns its remaining
        /// validity. Any exception becomes an InternalServerError result whose message is the
        /// exception text.
        /// </summary>
        public async Task<ResultItem> LoginZALMEZO(LoginRequestItem obj)
        {
            try
            {
                // IsNullOrWhiteSpace also catches null and empty, so a username of only spaces is
                // refused here with IsOk false but status OK.
                if (obj.Username.IsNullOrEmpty()
                      || String.IsNullOrWhiteSpace(obj.Username)
                      || obj.Password.IsNullOrEmpty() || String.IsNullOrWhiteSpace(obj.Password))
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginNullOrEmpty, ZALMEZO.Common.Constants.EventLogConstants.NullOrEmpty);
                    return new ResultItem(false, null, MessageConstants.NullOrEmpty, HttpStatusCode.OK, "");
                }

                // Captcha and SMS switches are looked up under the "LoginControlParameter" key;
                // when the entry is absent they are rebuilt from the SMS settings row by
                // LoginSettingsCacheSet.
                var captchaEnableRes = CacheHelper.Get<LoginControlParameterDto>("LoginControlParameter");
                if (captchaEnableRes == null)
                {
                    var loginSettingsResult = await LoginSettingsCacheSet();
                    if (loginSettingsResult != null)
                    {
                        if (loginSettingsResult.IsOk == false)
                        {
                            Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.CheckYourSmsSettings, ZALMEZO.Common.Constants.EventLogConstants.CheckYourSmsSettings);
                            return new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.OK, "");
                        }
                        else
                        {
                            // LoginSettingsCacheSet puts a LoginControlParameterDto in Data on
                            // success, so this cast matches what it returns.
                            captchaEnableRes = (LoginControlParameterDto)loginSettingsResult.Data;
                        }
                    }
                }

                // With captcha on, both the encrypted key from GenerateCaptcha and the text the
                // user typed must be present before any credential work starts.
                if (captchaEnableRes.isCaptchaEnable)
                {
                    if (obj.CaptchaKey.IsNullOrEmpty() || obj.CaptchaUserEntry.IsNullOrEmpty())
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.CaptchaWarning, ZALMEZO.Common.Constants.EventLogConstants.CatpchaKeyOrUserEntryNull);
                        return new ResultItem(false, null, MessageConstants.CaptchaDataIsIncorrect, HttpStatusCode.OK, "-1");
                    }

                    // GenerateTokenCaptcha sets Data to true only when the key decrypts, has not
                    // expired and matches the entry; on every other path Data stays null, so the
                    // null check below is the usual rejection path and the false check covers an
                    // explicit false.
                    var captchaResult = await GenerateTokenCaptcha(obj.CaptchaKey, obj.CaptchaUserEntry);
                    if (captchaResult.Data == null)
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.TokenError, ZALMEZO.Common.Constants.EventLogConstants.GenerateTokenCaptchaNull);
                        return new ResultItem(false, null, MessageConstants.CaptchaDataIsIncorrect, HttpStatusCode.BadRequest, "-1");
                    }
                    if (!(bool)captchaResult.Data)
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.CaptchaInvalid, "isValidCaptchaResult is false");
                        return new ResultItem(false, null, MessageConstants.CaptchaDataIsIncorrect, HttpStatusCode.BadRequest, "-1");
                    }

                }

                // Compared in lower case, so "root", "ROOT" and "Root" all take the built-in path,
                // which skips the domain lookup, the SMS settings and the two-step SMS check.
                if (obj.Username.ToLowerEng() == "Root".ToLowerEng())
                {
                    return await BuiltInUserLogin(obj);
                }

                // obj.Domain must hold a domain ObjectGUID, as LoginParameterCheck fills it; only
                // rows not deleted and enabled count.
                var domain = await _unitofwork.DomainRepository.GetAllAsync(x => x.ObjectGUID == obj.Domain && x.IsDeleted == 0 && x.IsEnabled == 1);
                if (domain == null || domain.Count() == 0)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.DomainNotFound, ZALMEZO.Common.Constants.EventLogConstants.DomainNotFoundFromDB);
                    return new ResultItem(false, null, MessageConstants.DomainNotFound, HttpStatusCode.OK, "-1");
                }

                var oDomain = domain.FirstOrDefault();
                if (oDomain == null)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginDomainNull, ZALMEZO.Common.Constants.EventLogConstants.DomainNotFoundFromDB);
                    return new ResultItem(false, null, MessageConstants.DomainNotFound, HttpStatusCode.BadRequest);
                }
                // The SMS settings row is needed even when SMS is off, because its JSON also
                // carries the isSmsEnable switch read below; a missing row or empty JSON stops the
                // login with BadRequest.
                var oSettings = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.SmsSettingGuid && x.IsDeleted == 0 && x.IsEnabled == 1)).FirstOrDefault();

                bool isSmsEnable = false;
                if (oSettings == null || oSettings.JSON.IsNullOrEmpty())
                {
                    return new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.BadRequest);
                }

                // The deserialized provider item supplies both the SMS switch and, later, the
                // provider type and its settings used to send the code.
                ZALMEZOSmsProviderItem? smsJson = new ZALMEZOSmsProviderItem();
                smsJson = JsonHelper.Instance.DeserizalizeObject<ZALMEZOSmsProviderItem>(oSettings.JSON);
                isSmsEnable = smsJson.isSmsEnable;

                // Two-step login needs a mobile number, so the domain must name a mobile attribute
                // before credentials are checked.
                if (isSmsEnable && oDomain.MobileAttribute.IsNullOrEmpty())
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginCheckYourDomain, ZALMEZO.Common.Constants.EventLogConstants.DomainMobileAttrNotFound);
                    return new ResultItem(false, null, MessageConstants.DomainMobileAttributeNotFound, HttpStatusCode.BadRequest, "-1");
                }

                ResultItem checkCredentialsRes = new ResultItem(true);
                // The domain entity is mapped to its DTO for CheckCredentials, which also gets the
                // SMS flag; on success its Data is expected to be a LoginUserGroupItem.
                checkCredentialsRes = await userService.CheckCredentials(obj, oDomain.ToMap<t_DomainsDto>(), isSmsEnable);
                //Kullanıcı adı ya da şifre yanlış kontrolü
                if (checkCredentialsRes.IsOk == false)
                {
                    // A failed credential check writes a "Fail" login event with IsSuccess 0 and
                    // the caller's IP, then returns CheckCredentials' own result unchanged.
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.InvalidCredentialsMessage, MessageConstants.InvalidCredentialsMessage);
                    var oEventLog = new t_EventLogs();
                    oEventLog.LookupGuid = LookupConstants.LoginLogs;
                    oEventLog.UserName = obj.Username.ToNullShow("System");
                    oEventLog.EventTitle = "User Login";
                    oEventLog.EventDescription = "Fail";
                    oEventLog.IPAddress = SessionHelper.GetIp();
                    oEventLog.IsSuccess = 0;
                    oEventLog.IsEnabled = 1;
                    oEventLog.IsDeleted = 0;
                    oEventLog.CreatedAt = DateTime.UtcNow;
                    oEventLog.CreatedBy = LookupConstants.SystemGuid;
                    // EventHash is set last, after every other field of the event row has its
                    // value.
                    oEventLog.EventHash = oEventLog.ToEventHash("");
                    await new EventLogsService(_unitofwork, _mapper).Add(oEventLog);
                    return checkCredentialsRes;
                }
                LoginUserGroupItem loginUserGroupItem = checkCredentialsRes.Data as LoginUserGroupItem;
                // A success result whose Data is not a LoginUserGroupItem is treated as empty
                // input and refused.
                if (loginUserGroupItem == null)
                {
                    return new ResultItem(false, null, MessageConstants.NullOrEmpty, HttpStatusCode.BadRequest, "-1");
                }
                // SMS branch: either reports a code that is still valid or sends a new one; in
                // both cases the caller must then call SmsPassZALMEZO, and no token is returned
                // here.
                if (isSmsEnable)
                {
                    // Outstanding codes are rows for this account that are enabled, not deleted
                    // and not yet used (LoginStatusCode false).
                    var sp = await _unitofwork.SmsPassRepository.GetAllAsync(a => a.SamAccountName == loginUserGroupItem.User.SamAccountName
                                 && a.IsEnabled == 1 && a.IsDeleted == 0 && !a.LoginStatusCode);
                    if (sp != null && sp.Count() > 0)
                    {
                        var res = sp.OrderByDescending(a => a.CreatedAt).FirstOrDefault();
                        // The newest unused code stays valid for five minutes. For example,
                        // created at 10:00:00 and checked at 10:03:19.2, val is 100.8 seconds and
                        // ValidPeriod becomes 101, with no new SMS sent.
                        if (DateTime.Now < res.CreatedAt.AddMinutes(5))
                        {
                            var val = (res.CreatedAt.AddMinutes(5) - DateTime.Now).TotalSeconds;
                            UI_Res_LoginDto dto = new UI_Res_LoginDto();
                            dto.ValidPeriod = Math.Ceiling(val);
                            dto.SamAccountName = loginUserGroupItem.User?.SamAccountName;
                            return new ResultItem(true, dto, MessageConstants.YouHaveValidSmsCode);
                        }
                    }
                    // A new code can only be sent when CheckCredentials gave back a mobile number
                    // for the user.
                    if (loginUserGroupItem.User.MobileNumber.IsNullOrEmpty())
                    {
                        return new ResultItem(false, null, MessageConstants.MobileNotFound);
                    }
                    //6 Haneli random kod üretildi.
                    int iRandomSmsNumber = System.Security.Cryptography.RandomNumberGenerator.GetInt32(100000, 999999);
                    string randomSmsNumberStr = iRandomSmsNumber.ToString();
                    // The serialized user data is encrypted with the product GUID followed by the
                    // code as key, so SmsPassZALMEZO can only decrypt it using the same code.
                    string userInfoEncrypt = loginUserGroupItem == null ? "" : JsonHelper.Instance.SerializeObject(loginUserGroupItem).ToEncrypt($"{GuidConstants.ZALMEZOProductGuid}{randomSmsNumberStr}");

                    // The new row starts with zero attempts and is unused. CreatedAt uses local
                    // time, as do the five-minute checks here and in SmsPassZALMEZO; event logs
                    // use UtcNow instead.
                    var oInsertDto = new t_SmsPass
                    {
                        TokenInfoJson = userInfoEncrypt,
                        CreatedAt = DateTime.Now,
                        CreatedBy = GuidConstants.ZALMEZOProductGuid,
                        IsDeleted = 0,
                        IsEnabled = 1,
                        AttemptCount = 0,
                        LoginStatusCode = false,
                        SamAccountName = loginUserGroupItem.User?.SamAccountName,
                        SmsPassCode = randomSmsNumberStr
                    };

                    // The provider settings are serialized back to JSON and turned into a concrete
                    // ISmsProvider chosen by the enum; the message body is just the bare code.
                    SmsProviderItem smsProviderItem = new SmsProviderItem();
                    smsProviderItem.smsProviderEnum = smsJson.smsProviderEnum;
                    smsProviderItem.smsProvider = JsonHelper.Instance.SerializeObject(smsJson.smsProvider, false);
                    ISmsProvider _sms = smsProviderItem.smsProviderEnum.ToJsonStringToSmsProvider(smsProviderItem.smsProvider);
                    _sms.Message = oInsertDto.SmsPassCode;
                    _sms.Phones = new List<string> { loginUserGroupItem.User?.MobileNumber };
                    var smsResultItem = await _sms.SendMessage();
                    // The row is only saved after the send succeeds, so a failed send leaves no
                    // stored code; a commit that changes no rows returns AddFail.
                    if (smsResultItem.IsSend)
                    {
                        await _unitofwork.SmsPassRepository.AddAsync(oInsertDto);
                        var commitresult = await _unitofwork.CommitChangesAsync();
                        if (commitresult > 0)
                        {
                            var res = new UI_Res_LoginDto();
                            // 300 seconds equals the five-minute window checked above and in
                            // SmsPassZALMEZO.
                            res.ValidPeriod = 300;
                            res.SamAccountName = loginUserGroupItem.User?.SamAccountName;
                            return new ResultItem(true, res, MessageConstants.SmsSent);
                        }
                        else
                        {
                            Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.SmsPassLoginError, "SMS kodu db ye commit yapılamadı");
                            return new ResultItem(false, null, MessageConstants.AddFail);
                        }
                    }
                    else
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.SmsPassLoginError, ZALMEZO.Common.Constants.EventLogConstants.ErrorWhileSendSMS);
                        return new ResultItem(false, null, MessageConstants.ErrorWhileSendingSms);
                    }

                }
                // Path without SMS: the token is issued at once. Item1 is the token payload and
                // Item2 the success flag.
                var token = await tokenService.GetTokenAsync(loginUserGroupItem);
                if (token.Item2 == false)
                {
                    ResultItem result = new ResultItem(false);
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginTokenCheckFalse, "token result is false");
                    return await Task.FromResult(result);
                }
                // The token is wrapped as Data before the success event is written, so a
                // successful login always leaves a "Success" login event first.
                ResultItem tokenResult = new ResultItem(true, token.Item1);
                var loginEventLog = new t_EventLogs();
                loginEventLog.LookupGuid = LookupConstants.LoginLogs;
                loginEventLog.UserName = obj.Username.ToNullShow("System");
                loginEventLog.EventTitle = "User Login";
                loginEventLog.EventDescription = "Success";
                loginEventLog.IPAddress = SessionHelper.GetIp();
                loginEventLog.IsSuccess = 1;
                loginEventLog.IsEnabled = 1;
                loginEventLog.IsDeleted = 0;
                loginEventLog.CreatedAt = DateTime.UtcNow;
                loginEventLog.CreatedBy = LookupConstants.SystemGuid;
                loginEventLog.EventHash = loginEventLog.ToEventHash("");
                await new EventLogsService(_unitofwork, _mapper).Add(loginEventLog);
                return await Task.FromResult(tokenResult);

            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginException, ex.ToString());
                return new ResultItem(false, null, ex.ToString(), HttpStatusCode.InternalServerError, "-1"); ;
            }
        }

        /// <summary>
        /// Clears the current user's cached login entry under the key made by
        /// UserSessionHelper.CacheKey. Every outcome except an exception returns IsOk true, but
        /// when nothing was cached the result carries BadRequest and "-1".
        /// </summary>
        public async Task<ResultItem> RemoveCacheZALMEZO()
        {
            try
            {
                var oUser = ZALMEZO.Data.Helpers.SessionHelper.GetUser();
                string oUserInfo = oUser.User.SamAccountName;
                // A session user without an account name gives an empty success and nothing is
                // removed.
                if (oUserInfo == null)
                {
                    return new ResultItem(true, null,null);
                }
                var cache = UserSessionHelper.CacheKey(oUser);

                var item = CacheHelper.Get<LoginUserGroupItem>(cache);
                if (item != null)
                {
                    CacheHelper.Remove(cache);

                    return await Task.FromResult(new ResultItem(true, null,null));
                }
                else
                {
                    return await Task.FromResult(new ResultItem(true, null, null,HttpStatusCode.BadRequest, "-1"));
                }
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.OperationError, ex.ToString());
                return await Task.FromResult(new ResultItem(false, null, ex.ToString(), HttpStatusCode.BadRequest, "-1"));
            }
        }

        /// <summary>
        /// Login for the built-in Root account. It checks the password against the hash stored in
        /// the built-in user settings row and, on a match, builds an in-memory user with the root
        /// role and issues a token without any domain, captcha-independent SMS or credential
        /// service call.
        /// </summary>
        public async Task<ResultItem> BuiltInUserLogin(LoginRequestItem obj)
        {
            try
            {
                // The row is chosen by SettingsGUID alone, with no IsDeleted or IsEnabled filter,
                // and the first match is mapped to its DTO.
                var oSettings = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.BuiltInUserSettings)).FirstOrDefault().ToMap<t_SettingsDto>();
                if (oSettings == null)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.BuiltInUserSettingsNotFound, ZALMEZO.Common.Constants.EventLogConstants.CheckYourSmsSettings);
                    return new ResultItem(false, null, null, HttpStatusCode.Unauthorized);
                }

                var dto = oSettings ?? new t_SettingsDto();
                var builtInUserSettings = JsonHelper.Instance.DeserizalizeObject<BuiltInUserSettingsItem>(dto.JSON);
                // The password is hashed with ToHash("") and compared with the stored value, so
                // the settings JSON must hold the hashed form, not plain text.
                if (obj.Password.ToHash("") == builtInUserSettings.Password)
                {
                    LoginUserGroupItem oUser = new LoginUserGroupItem();
                    oUser.User.ObjectGuid = builtInUserSettings.ObjectGUID;
                    oUser.User.DisplayName = "Root";
                    oUser.User.SamAccountName = "Root";
                    oUser.User.UserPrincipalName = "Root";
                    // The domain GUID comes from the request as is; it is not looked up for the
                    // root user.
                    oUser.DomainObjectGuid = obj.Domain;
                    oUser.Roles.Add(new RoleGuidItem
                    {
                        RoleGuid = ScopeConstants.RoleRoot,
                        DisplayName = "Root"
                    });

                    var resultToken = await tokenService.GetTokenAsync(oUser);
                    if (resultToken.Item2 == false)
                    {
                        ResultItem resultFalse = new ResultItem(false);
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.TokenTrueFalseFail, "Token result is false");
                        return await Task.FromResult(resultFalse);
                    }
                    // The result is a success in both cases; only its message changes, staying
                    // empty when the configured ObjectGUID is a valid GUID.
                    string logMessage = builtInUserSettings.ObjectGUID.IsValidGuid(false) == true ? "" : MessageConstants.InvalidCredentialsMessage;
                    ResultItem res = new ResultItem(true, resultToken.Item1, logMessage);

                    var oEventLog = new t_EventLogs();
                    oEventLog.LookupGuid = LookupConstants.LoginLogs;
                    oEventLog.UserName = obj.Username.ToNullShow("System");
                    oEventLog.EventTitle = "Root Login";
                    oEventLog.EventDescription = "Success";
                    oEventLog.IPAddress = SessionHelper.GetIp();
                    oEventLog.IsSuccess = 1;
                    oEventLog.IsEnabled = 1;
                    oEventLog.IsDeleted = 0;
                    oEventLog.CreatedAt = DateTime.UtcNow;
                    oEventLog.CreatedBy = LookupConstants.SystemGuid;
                    oEventLog.EventHash = oEventLog.ToEventHash("");
                    await new EventLogsService(_unitofwork, _mapper).Add(oEventLog);
                    return await Task.FromResult(res);

                }
                else
                {
                    // A wrong root password is logged under CriticalDataManipulation, records a
                    // failed "Root Login" event and returns Unauthorized.
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.CriticalDataManipulation, ZALMEZO.Common.Constants.EventLogConstants.CriticalDataManipulation);
                    var oEventLog = new t_EventLogs();
                    oEventLog.LookupGuid = LookupConstants.LoginLogs;
                    oEventLog.UserName = obj.Username.ToNullShow("System");
                    oEventLog.EventTitle = "Root Login";
                    oEventLog.EventDescription = "Fail";
                    oEventLog.IPAddress = SessionHelper.GetIp();
                    oEventLog.IsSuccess = 0;
                    oEventLog.IsEnabled = 1;
                    oEventLog.IsDeleted = 0;
                    oEventLog.CreatedAt = DateTime.UtcNow;
                    oEventLog.CreatedBy = LookupConstants.SystemGuid;
                    oEventLog.EventHash = oEventLog.ToEventHash("");
                    await new EventLogsService(_unitofwork, _mapper).Add(oEventLog);
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.InvalidCredentialsMessage, HttpStatusCode.Unauthorized));

                }

            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.UiLoginRootError, ex.ToString());
                return await Task.FromResult(new ResultItem(false, null, ex.ToString(), HttpStatusCode.InternalServerError, "-1"));
            }
        }

        /// <summary>
        /// Second login step: trades the six-digit code for a token. It uses the newest unused row
        /// for the account, allows three wrong codes, enforces the five-minute window and marks the
        /// row used once a token has been issued.
        /// </summary>
        public async Task<ResultItem> SmsPassZALMEZO(SmsPassItem smsPassItem)
        {
            try
            {
                // Only exactly six characters pass, matching the range of codes made in
                // LoginZALMEZO.
                if (smsPassItem.SmsPassCode.IsNullOrEmpty() || smsPassItem.SmsPassCode.Length != 6 || smsPassItem.SamAccountName.IsNullOrEmpty())
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.SmsLengthWarning, ZALMEZO.Common.Constants.EventLogConstants.WrongSMSLength);
                    return new ResultItem(false, null, MessageConstants.SmsLengthWarning, HttpStatusCode.BadRequest, "-1");
                }
                // Candidates are rows not deleted, unused and with AttemptCount up to 3; IsEnabled
                // is not filtered. The newest of them is taken and older codes are ignored.
                var spd = await _unitofwork.SmsPassRepository.GetAllAsync(a => a.IsDeleted == 0 && a.SamAccountName == smsPassItem.SamAccountName && a.AttemptCount <= 3 && !a.LoginStatusCode);
                var oRowSms = spd.ToList().OrderByDescending(a => a.CreatedAt).FirstOrDefault();
                if (oRowSms == null)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.SmsPassRowNotFound, ZALMEZO.Common.Constants.EventLogConstants.CheckYourSmsSettings);
                    return new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.OK, "-1");
                }

                // AttemptCount goes 0→1→2→3 over three wrong codes, so the fourth submission stops
                // here even if it is correct.
                if (oRowSms.AttemptCount == 3)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.WrongSmsCode, ZALMEZO.Common.Constants.EventLogConstants.WrongSMSCode);
                    return new ResultItem(false, null, MessageConstants.WrongSmsCode, HttpStatusCode.BadRequest, "-1");
                }

                // A code expires once five minutes have passed. For example, created 10:00:00, it
                // still works at 10:04:59 but fails from 10:05:00, since the comparison is >=.
                if (DateTime.Now.AddMinutes(-5) >= oRowSms.CreatedAt)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.SmsPassExpired, "SMS geçerlilik süresi 5 dk yı geçmiş durumda");
                    return new ResultItem(false, null, MessageConstants.WrongSmsCode, HttpStatusCode.BadRequest, "-1");
                }

                if (oRowSms.SmsPassCode == smsPassItem.SmsPassCode)
                {
                    // The key is built the same way as at encryption (product GUID + code), so
                    // decryption only works with the code that was stored with the row.
                    string userInfoDecrypt = oRowSms.TokenInfoJson.ToDecrypt($"{GuidConstants.ZALMEZOProductGuid}{smsPassItem.SmsPassCode}");
                    LoginUserGroupItem loginUser = JsonHelper.Instance.DeserizalizeObject<LoginUserGroupItem>(userInfoDecrypt);
                    var token = await tokenService.GetTokenAsync(loginUser);
                    if (token.Item2 == false)
                    {
                        ResultItem result = new ResultItem(false);
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginTokenNullError, "Token is null");
                        return await Task.FromResult(result);
                    }

                    // The row is marked used only after the token comes back, so a token failure
                    // leaves the code usable for the rest of its window.
                    oRowSms.LoginStatusCode = true;
                    await _unitofwork.SmsPassRepository.UpdateAsync(oRowSms);
                    await _unitofwork.CommitChangesAsync();

                    ResultItem res = new ResultItem(true, token.Item1);

                    var oEventLog = new t_EventLogs();
                    oEventLog.LookupGuid = LookupConstants.LoginLogs;
                    oEventLog.UserName = smsPassItem.SamAccountName;
                    oEventLog.EventTitle = "User Login SMS";
                    oEventLog.EventDescription = "Success";
                    oEventLog.IPAddress = SessionHelper.GetIp();
                    oEventLog.IsSuccess = 1;
                    oEventLog.IsEnabled = 1;
                    oEventLog.IsDeleted = 0;
                    oEventLog.CreatedAt = DateTime.UtcNow;
                    oEventLog.CreatedBy = LookupConstants.SystemGuid;
                    oEventLog.EventHash = oEventLog.ToEventHash("");
                    await new EventLogsService(_unitofwork, _mapper).Add(oEventLog);

                    return await Task.FromResult(res);
                }
                else
                {
                    // A wrong code raises the row's attempt counter and saves it, with ModifiedBy
                    // copied from CreatedBy.
                    oRowSms.AttemptCount = Convert.ToByte(oRowSms.AttemptCount + 1);
                    oRowSms.ModifiedAt = DateTime.Now;
                    oRowSms.ModifiedBy = oRowSms.CreatedBy;
                    await _unitofwork.SmsPassRepository.UpdateAsync(oRowSms);
                    await _unitofwork.CommitChangesAsync();

                    Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.SmsPassWrongCode, "");
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.WrongSmsCode, HttpStatusCode.BadRequest, "-1"));
                }
            }
            catch (Exception ex)
            {
                // The exception is dropped; only a fixed message is logged, and the caller gets
                // the SMS-settings message with BadRequest.
                _ = ex;
                Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.SmsPassLoginException, ZALMEZO.Common.Constants.EventLogConstants.ErrorWhileSMSPassLogin);
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.BadRequest)); ;
            }
        }

        /// <summary>
        /// Checks a captcha key from GenerateCaptcha without any server-side store. The key
        /// decrypts with ToDecrypt("") into expiry plus text, and the text is compared
        /// case-insensitively. The result starts as failed with NoContent and null Data, and only a
        /// full match sets Data true and status OK.
        /// </summary>
        public async Task<ResultItem> GenerateTokenCaptcha(string captchaKey, string captchaUserEntry)
        {
            ResultItem resultItemRes = new ResultItem(true);
            resultItemRes.IsOk = false;
            resultItemRes.Message = "Failed to Verify Captcha!";
            resultItemRes.StatusCode = HttpStatusCode.NoContent;

            if (captchaUserEntry.IsNotNullOrEmpty() && captchaKey.IsNotNullOrEmpty())
            {
                try
                {
                    // Decryption or JSON errors from a malformed key are caught below and logged,
                    // and the failed result is returned.
                    string captchaInfoRow = captchaKey.ToDecrypt("");
                    var captchaInfo = Singleton<JsonHelper>.Instance.DeserizalizeObject<CaptchaInfoItem>(captchaInfoRow);
                    if (captchaInfo is not null &&
                        captchaInfo.ExpireDate > DateTime.Now &&
                        captchaInfo.Value.ToUpperEng() == captchaUserEntry.ToUpperEng())
                    {
                        resultItemRes.Data = true;
                        resultItemRes.IsOk = true;
                        resultItemRes.Message = "Captcha is valid.";
                        resultItemRes.StatusCode = HttpStatusCode.OK;
                    }
                }
                catch (Exception ex)
                {
                    Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Warning, EventLogCustomType.CaptchaError, $"{ZALMEZO.Common.Constants.EventLogConstants.GenerateTokenCaptcha} {ex}");
                }

            }
            return await Task.FromResult(resultItemRes);
        }

        /// <summary>
        /// Makes a captcha image and returns it as Base64 with a key that carries its own expiry
        /// and answer. The key is the JSON of CaptchaInfoItem encrypted with ToEncrypt(""), which
        /// GenerateTokenCaptcha reverses.
        /// </summary>
        public async Task<ResultItem> GenerateCaptcha()
        {
            // Item1 of the tuple is the image bytes and Item3 the captcha text.
            var captchaResult = _captchaBusiness.GenerateCaptchaImage();
            var fileContents = captchaResult.Item1;
            var captcha = captchaResult.Item3;
            var imgBase64 = Convert.ToBase64String(fileContents, 0, fileContents.Length);

            ResultItem resultItemRes = new ResultItem(true);
            CaptchaItem captchaRes = new CaptchaItem();
            captchaRes.ImageBase64 = imgBase64;
            // With CaptchaExpireSecond set to 120, for example, the key expires two minutes after
            // it is made, measured in local time like the check in GenerateTokenCaptcha.
            CaptchaInfoItem captchaInfoItem = new CaptchaInfoItem
            {
                ExpireDate = DateTime.Now.AddSeconds(captchaConfig.Value.CaptchaExpireSecond),
                Value = captcha
            };

            // expireDate | captchaText
            captchaRes.Key = Singleton<JsonHelper>.Instance.SerializeObject(captchaInfoItem);
            captchaRes.Key = captchaRes.Key.ToEncrypt("");

            resultItemRes.Data = captchaRes;
            return await Task.FromResult(resultItemRes);
        }

        /// <summary>
        /// Reads the captcha and SMS switches from the SMS settings row and returns them as a
        /// LoginControlParameterDto in Data. A null query result is a failure, no row sets both
        /// switches to false, and errors return InternalServerError.
        /// </summary>
        public async Task<ResultItem> LoginSettingsCacheSet()
        {
            try
            {
                LoginControlParameterDto cacheItem = new LoginControlParameterDto();
                var smsRes = await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.SmsSettingGuid && x.IsDeleted == 0 && x.IsEnabled == 1);
                if (smsRes == null)
                {
                    Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.LoginSettingsCacheSet, "smsRes is null");
                    return new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.BadRequest, "-1");
                }
                if (smsRes.FirstOrDefault() == null)
                {
                    cacheItem.isCaptchaEnable = false;
                    cacheItem.isSmsEnable = false;
                }
                else
                {
                    var smsData = smsRes.FirstOrDefault()?.JSON;
                    ZALMEZOSmsProviderItem? smsJson = JsonHelper.Instance.DeserizalizeObject<ZALMEZOSmsProviderItem>(smsData);

                    LoginControlParameterDto loginControlParameter = new LoginControlParameterDto
                    {
                        isCaptchaEnable = smsJson.isCaptchaEnable,
                        isSmsEnable = smsJson.isSmsEnable
                    };
                    // Wraps the flags under the same key that LoginZALMEZO reads, with a day
                    // duration; the value actually returned is cacheItem, filled with the same two
                    // flags.
                    CachedItem<LoginControlParameterDto> cachedItem = new CachedItem<LoginControlParameterDto>("LoginControlParameter", loginControlParameter, CacheDurationEnum.Day);
                    cacheItem.isCaptchaEnable = smsJson.isCaptchaEnable;
                    cacheItem.isSmsEnable = smsJson.isSmsEnable;
                }
                return new ResultItem(true, cacheItem);

            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginSettingsChechSetError, ZALMEZO.Common.Constants.EventLogConstants.CheckYourSmsSettings + " " + ex.ToString());

                return new ResultItem(false, null, MessageConstants.CheckYourSmsSettings, HttpStatusCode.InternalServerError, "-1");
            }
        }

        /// <summary>
        /// Normalizes the login name before LoginZALMEZO. A name with a backslash and no '@' is
        /// split into NetBIOS domain and user, and any other name is kept as is, trimmed, with the
        /// first enabled domain. In both cases the request is updated in place and returned as
        /// Data.
        /// </summary>
        public async Task<ResultItem> LoginParameterCheck(LoginRequestItem pLoginRequestItem)
        {

            try
            {
                string oUserName = pLoginRequestItem.Username.Trim();
                var oSignDomain = string.Empty;
                var oSignUserName = string.Empty;
                string[] oSignArray = new string[0]; //DOMAIN\\USERNAME
                if (oUserName.Contains(@"\") == true && oUserName.Contains("@") == false
                    )
                {
                    // For example, "corp\jdoe" gives domain "CORP" and user "jdoe"; "\jdoe" fails
                    // on the empty domain, "corp\" on the empty user, and in "a\b\c" only "A" and
                    // "b" are used.
                    oSignArray = oUserName.Split(@"\", StringSplitOptions.None);
                    if (oSignArray.Length > 1)
                    {
                        oSignDomain = oSignArray[0].Trim().ToUpperEng();
                        oSignUserName = oSignArray[1].Trim();
                    }
                    if (oSignDomain.Length == 0)
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginSignDomainInvalid, "oSignDomain length is zero");
                        return new ResultItem(false, null, MessageConstants.DomainNotFound);
                    }
                    if (oSignUserName.Length == 0)
                    {
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginSignUsernameInvalid, "oSignUserName length is zero");
                        return new ResultItem(false, null, MessageConstants.UserNotFound);
                    }

                    // The NetBIOS name is compared in upper case, matching the upper-cased prefix
                    // from the split.
                    var oResult = await _unitofwork.DomainRepository.GetAllAsync(x => x.NetBIOS.ToUpperEng() == oSignDomain && x.IsDeleted == 0 && x.IsEnabled == 1);

                    if (oResult != null && oResult.Count() <= 0)
                    {   
                        Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Warning, EventLogCustomType.LoginOResultInvalid, "oResult is null");
                        return new ResultItem(false, null, MessageConstants.DomainNotFound);
                    }
                    pLoginRequestItem.Username = oSignUserName;
                    pLoginRequestItem.Domain = oResult.FirstOrDefault().ObjectGUID;
                    return new ResultItem(true, pLoginRequestItem, MessageConstants.DomainConnectionSuccess);

                }
                else
                {
                    // Without a domain prefix, including user@domain forms, the first enabled,
                    // non-deleted domain in repository order is used.
                    var oResult = await _unitofwork.DomainRepository.GetAllAsync(x => x.IsDeleted == 0 && x.IsEnabled == 1);

                    if (oResult != null && oResult.Count() <= 0)
                    {
                        
                        return new ResultItem(false, null, MessageConstants.DomainNotFound);
                    }
                    pLoginRequestItem.Username = oUserName;
                    pLoginRequestItem.Domain = oResult.FirstOrDefault().ObjectGUID;
                    return new ResultItem(true, pLoginRequestItem, MessageConstants.DomainConnectionSuccess);

                }
            }
            catch (Exception ex)
            {
                Singleton<LogHelper>.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.LoginParameterCheckError, ZALMEZO.Common.Constants.EventLogConstants.LoginParameterCheckError + " " + ex.ToString());

            }
            // Reached only when an exception was caught above, since every path in the try block
            // returns.
            return new ResultItem(false, null, MessageConstants.LoginUserParameterFailed);

        }



    }
}
