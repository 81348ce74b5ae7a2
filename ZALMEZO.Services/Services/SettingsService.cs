/*
 * Reads and writes application settings rows, each identified by a settings GUID and carrying a
 * JSON payload. It deserializes that payload, encrypts or hashes any secrets in it, and saves it
 * back through the inherited unit of work. Most methods first check the session user's roles and
 * return an Unauthorized result on failure. GetBySettings is the shared lookup of non-deleted,
 * enabled rows, and AddOrUpdateAsync is the central upsert that SmsSettingUpdate and
 * AddLicenseSettings both go through. Screen personalization uploads are validated, written to
 * disk and stored as base64. License checks combine stored license data, the current machine id
 * and cache entries kept for twelve hours.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;
using ZALMEZO.Services.Services.Base;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Exchange.Generic;
using ZALMEZO.Data.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Exchange.Items;
using ZALMEZO.Common.Items;
using System.DirectoryServices;
using ZALMEZO.Domain.Dto.SMS;
using SMS.Provider.Models;
using SMS.Provider.Models.Interface;
using SMS.Provider.Item;
using SMS.Provider.Extentions;
using ZALMEZO.Exchange.License;
using System.Collections.Generic;
using System.Drawing.Imaging;
using ResultItem = ZALMEZO.Common.Items.ResultItem;
namespace ZALMEZO.Services.Services
{
    /// <summary>
    /// Holds no state of its own; every method works through the unit of work and mapper handed to
    /// the base class, plus static helpers for the session, cache, JSON and encryption.
    /// </summary>
    public class SettingsService : ServiceBase, ISettingsService<t_SettingsDto>
    {
        #region CTORS

        /// <summary>
        /// Settings Service
        /// </summary>
        public SettingsService(IUnitOfWork unitOfWork, IEDMMapper mapper) : base(unitOfWork, mapper)
        {
        }

        #endregion

        /// <summary>
        /// Add settings
        /// </summary>
        public async Task<ResultItem> AddAsync(t_SettingsDto obj)
        {
            // The try covers the role check, the JSON handling and the save. Any exception from
            // deserialization, encryption or the repository becomes a failed result with an empty
            // message and BadRequest.
            try
            {
                // Only users holding the root or administrators role pass. The same two-role test
                // recurs in most write methods of this class.
                if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
                }

                // The incoming JSON is always read as notification settings, whatever obj claims
                // to be. The password is encrypted with the shared EncryptionKey, and SettingsGUID
                // is forced to the notification GUID, so this method can only create a
                // notification-settings row.
                var notifySettings = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(obj.JSON);
                var enKey = notifySettings.UserPassword.ToEncrypt(GuidConstants.EncryptionKey);
                notifySettings.UserPassword = enKey;
                // Re-serialized with indentation after the password swap, so the stored JSON holds
                // ciphertext instead of the submitted plain password.
                obj.JSON = JsonHelper.Instance.SerializeObject(notifySettings, true);
                obj.SettingsGUID = GuidConstants.NotificationSettingGuid;
                obj.CreatedBy = SessionHelper.User.User.ObjectGuid;
                obj.CreatedAt = DateTime.Now;
                obj.IsDeleted = 0;
                obj.IsEnabled = 1;

                // CommitChangesAsync must follow AddAsync for the row to be persisted. Success is
                // judged only by AddAsync returning a non-null entity, not by the commit's row
                // count.
                var res = await _unitofwork.SettingsRepository.AddAsync(obj.ToMap<t_Settings>());
                await _unitofwork.CommitChangesAsync();
                return await Task.FromResult(new ResultItem(res != null, res, res == null ? MessageConstants.AddFail : MessageConstants.AddSuccess, HttpStatusCode.BadRequest, "-1"));
            }
            catch
            {
                return await Task.FromResult(new ResultItem(false, null, "", HttpStatusCode.BadRequest, "-1"));
            }
        }

        /// <summary>
        /// Update settings
        /// </summary>
        /// <param name="obj">t_SettingsDto dto</param>
        public async Task<ResultItem> UpdateAsync(t_SettingsDto obj)
        {
            // This method has no try block, so repository or JSON exceptions reach the caller.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            // Loads the current row by Id so the stored password, which is expected to be
            // encrypted already, can be compared with the incoming one.
            var storedSettings = (await _unitofwork.SettingsRepository.GetAllAsync(a => a.Id == obj.Id)).FirstOrDefault();
            var oldSettings = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(storedSettings.JSON);
            var newSettings = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(obj.JSON);

            // The client may send back either the decrypted password or the hash that
            // GetBySettingCrypted returns by default, which is the ToHash of the stored
            // ciphertext. In both cases the existing ciphertext is kept. Example: the form
            // round-trips the hashed value unchanged, the second comparison matches, and the
            // stored value is not re-encrypted. A newly typed password matches neither test and is
            // encrypted below.
            if (oldSettings.UserPassword.ToDecrypt() == newSettings.UserPassword || oldSettings.UserPassword.ToHash() == newSettings.UserPassword)
            {
                newSettings.UserPassword = oldSettings.UserPassword;
            }
            else
            {
                var enumpassword = newSettings.UserPassword.ToEncrypt(GuidConstants.EncryptionKey);
                newSettings.UserPassword = enumpassword;
            }

            // Serialized without indentation, unlike AddAsync; the formatting has no effect on how
            // the value is read back.
            obj.JSON = JsonHelper.Instance.SerializeObject(newSettings, false);

            // The whole DTO is mapped, so every column except the adjusted JSON comes from obj and
            // not from storedSettings.
            var res = await _unitofwork.SettingsRepository.UpdateAsync(obj.ToMap<t_Settings>());
            await _unitofwork.CommitChangesAsync();
            return await Task.FromResult(new ResultItem(res != null, res, res == null ? MessageConstants.UpdateFail : MessageConstants.UpdateSuccess, HttpStatusCode.BadRequest, "-1"));
        }

        /// <summary>
        /// Get settings by setting crypted
        /// </summary>
        /// <param name="guid">settings guid</param>
        /// <param name="crypted">parameter key</param>
        /// <param name="hashed">parameter key</param>
        public async Task<ResultItem> GetBySettingCrypted(Guid guid, bool crypted = true, bool hashed = true)
        {
            // Reads also admit the report operators role, which the write methods here do not.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators || a.RoleGuid == ScopeConstants.RoleReportOperators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            // Unlike GetBySettings, there is no IsDeleted or IsEnabled filter, so a disabled or
            // deleted row can be returned.
            var data = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == guid)).ToList().FirstOrDefault();

            // A missing row is reported as success with null Data, so callers must test Data
            // rather than IsOk.
            if (data == null)
            {
                return new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");
            }

            // Only the notification-settings row has its password transformed; rows for any other
            // GUID are returned as stored.
            if (data.SettingsGUID == GuidConstants.NotificationSettingGuid)
            {

                var notifySettings = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(data.JSON);
                // JSON that deserializes to null is returned untouched with a prompt to check the
                // notification settings; IsOk is still true.
                if (notifySettings == null)
                {
                    return await Task.FromResult(new ResultItem(true, data, MessageConstants.PleaseCheckYourNotificationSettings, System.Net.HttpStatusCode.OK, ""));
                }
                // The two flags select one of three views. With crypted false the password is
                // decrypted and hashed is ignored. With crypted true and hashed false the stored
                // ciphertext is returned as is. With the defaults the ciphertext is hashed.
                // SendTestEmail uses both the default call and the (false, false) call.
                if (!crypted)
                {
                    // No commit is issued in this method; the rewritten JSON is placed on the
                    // entity returned in the result.
                    notifySettings.UserPassword = notifySettings.UserPassword.ToDecrypt(GuidConstants.EncryptionKey);
                    data.JSON = JsonHelper.Instance.SerializeObject(notifySettings, true);
                }
                else if (!hashed)
                {
                    data.JSON = JsonHelper.Instance.SerializeObject(notifySettings, true);
                }
                else
                {
                    // The default hashed view is the value UpdateAsync recognizes when the client
                    // sends it back unchanged.
                    notifySettings.UserPassword = notifySettings.UserPassword.ToHash();
                    data.JSON = JsonHelper.Instance.SerializeObject(notifySettings, true);
                }
            }

            return await Task.FromResult(new ResultItem(true, data, "", System.Net.HttpStatusCode.OK, ""));
        }

        /// <summary>
        /// Get active directory attributes of a domain
        /// </summary>
        /// <param name="pGuid">domain guid</param>
        public async Task<ResultItem> GetActiveDirectoryAttributes(Guid pGuid)
        {
            // Directory attribute reads are limited to root and administrators because a stored
            // domain password is decrypted below.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            // The domain repository returns its own ResultItem. A failed lookup or null data ends
            // with DomainNotFound and BadRequest.
            var res = await _unitofwork.DomainRepository.GetByGuid(pGuid);

            if (!res.IsOk || res.Data == null)
            {
                return new ResultItem(false, null, MessageConstants.DomainNotFound, System.Net.HttpStatusCode.BadRequest, "-1");
            }

            // The cast uses as, so a payload of another type reaches the final return, which
            // carries IsOk true despite the DomainNotFound message.
            var item = res.Data as t_DomainsDto;

            if (item != null)
            {
                // The domain password is decrypted on the fetched DTO so the directory helper can
                // bind with it. The plain value exists only on this object and is not saved.
                item.Password = item.Password.ToDecrypt(GuidConstants.EncryptionKey);
                var items = await ActiveDirectoryHelper.Instance.GetAllAttributes(item);

                return new ResultItem(true, items, "", System.Net.HttpStatusCode.OK, "");
            }

            return new ResultItem(true, null, MessageConstants.DomainNotFound, System.Net.HttpStatusCode.BadRequest, "");
        }

        /// <summary>
        /// Upserts the SMS provider settings. It loads the current row, replaces its JSON with the
        /// serialized provider item, saves through AddOrUpdateAsync and then drops the cached login
        /// control parameters. Exceptions are logged and reported as UpdateFail with BadGateway.
        /// </summary>
        public async Task<ResultItem> SmsSettingUpdate(ZALMEZOSmsProviderItem zalmeZoSmsProviderItem)
        {
            try
            {
                if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
                {
                    return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
                }

                // GetBySettings filters out deleted and disabled rows, so a disabled SMS row
                // counts as absent here and the else branch builds a new entity.
                ResultItem response = await GetBySettings(GuidConstants.SmsSettingGuid);

                if (!response.IsOk)
                {
                    return response;
                }

                t_Settings oSettings = new t_Settings();
                ZALMEZOSmsProviderItem sItem = new ZALMEZOSmsProviderItem();

                if (response.Data != null)
                {
                    // The JSON is replaced wholesale and is not merged with the previous provider
                    // values. ModifiedAt is local time, while the new-row branch stamps CreatedAt
                    // in UTC.
                    oSettings = (t_Settings)response.Data;
                    oSettings.JSON = JsonHelper.Instance.SerializeObject(zalmeZoSmsProviderItem, isIndented: false);
                    oSettings.ModifiedBy = SessionHelper.User.User.ObjectGuid;
                    oSettings.ModifiedAt = DateTime.Now;
                }
                else
                {
                    // New-row defaults: enabled, not deleted, created by the system GUID rather
                    // than the session user.
                    oSettings.SettingsGUID = GuidConstants.SmsSettingGuid;
                    oSettings.SettingsName = "SmsSettings";
                    oSettings.GroupType = SettingGroupTypeEnum.ZALMEZO;
                    oSettings.IsDeleted = 0;
                    oSettings.IsEnabled = 1;
                    oSettings.CreatedAt = DateTime.UtcNow;
                    oSettings.CreatedBy = LookupConstants.SystemGuid;
                    oSettings.JSON = JsonHelper.Instance.SerializeObject(zalmeZoSmsProviderItem, isIndented: false);
                }

                // AddOrUpdateAsync takes a DTO and repeats the lookup itself. It then sets the
                // name, group, audit stamps and flags on its own entity, so of the values set
                // above mainly SettingsGUID and JSON carry through. It accepts only GUIDs listed
                // in its switch; any other GUID fails with "Invalid settings guid".
                var oSettingsDto = _mapper.Map<t_SettingsDto>(oSettings);

                var saved = await this.AddOrUpdateAsync(oSettingsDto);
                if (!saved.IsOk)
                {
                    return saved;
                }

                // Runs only after a successful save, so the "LoginControlParameter" cache entry is
                // rebuilt from the new settings on its next read.
                CacheHelper.Remove("LoginControlParameter");

                // Returns the DTO mapped before the save, not the entity AddOrUpdateAsync wrote.
                return new ResultItem(true, oSettingsDto, MessageConstants.Success, System.Net.HttpStatusCode.OK, "");
            }
            catch (Exception ex)
            {
                LogHelper.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.AddUpdateSettings, ex.ToString());
                return new ResultItem(false, null, MessageConstants.UpdateFail, System.Net.HttpStatusCode.BadGateway, "-1");
            }
        }

        /// <summary>
        /// Returns only the JSON string, not the row. When no usable row exists, a serialized
        /// default provider item is returned and nothing is persisted.
        /// </summary>
        public async Task<ResultItem> SmsSettingGet()
        {
            try
            {

            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            var queryResult = await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.SmsSettingGuid && x.IsDeleted == 0 && x.IsEnabled == 1);
            var resSettings = queryResult.FirstOrDefault();

            // A row whose JSON is empty is treated the same as a missing row and replaced by the
            // default item.
            if (queryResult == null || resSettings == null || resSettings.JSON.IsNullOrEmpty())
            {
                resSettings = new t_Settings();
                resSettings.SettingsGUID = GuidConstants.SmsSettingGuid;
                resSettings.SettingsName = "SmsSettings";
                resSettings.GroupType = SettingGroupTypeEnum.ZALMEZO;
                resSettings.IsDeleted = 0;
                resSettings.IsEnabled = 1;
                resSettings.CreatedAt = DateTime.UtcNow;
                resSettings.CreatedBy = LookupConstants.SystemGuid;
                ZALMEZOSmsProviderItem zalmeZoSmsProviderItem = new ZALMEZOSmsProviderItem();
                resSettings.JSON = JsonHelper.Instance.SerializeObject(zalmeZoSmsProviderItem, isIndented: false);
            }

            return new ResultItem(true, resSettings.JSON, "", System.Net.HttpStatusCode.OK, "");

            }
            catch
            {
                // Any exception yields BadGateway with an empty message.
                return new ResultItem(false, null, "", System.Net.HttpStatusCode.BadGateway, "-1");
            }


        }

        /// <summary>
        /// Changes the built-in user's password and is restricted to the root role alone. The
        /// stored password is a hash, so the old password is checked by hashing it, and the new one
        /// is stored hashed.
        /// </summary>
        public async Task<ResultItem> ChangeAdminPassword(ChangeAdminPasswordItem changePasswd)
        {

            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            // The row is read without IsDeleted or IsEnabled filters, and its JSON is read as the
            // built-in user settings.
            var result = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.BuiltInUserSettings)).FirstOrDefault();
            var builtInUserSettingsItem = JsonHelper.Instance.DeserizalizeObject<BuiltInUserSettingsItem>(result.JSON);

            // Example: for a stored hash H, the call succeeds only if ToHash of the supplied old
            // password equals H. Otherwise it returns OldPasswordWrong with BadRequest and writes
            // nothing.
            if (builtInUserSettingsItem.Password == changePasswd.OldPassword.ToHash())
            {
                builtInUserSettingsItem.Password = changePasswd.NewPassword.ToHash();
                result.JSON = JsonHelper.Instance.SerializeObject(builtInUserSettingsItem, true);


                // The updated JSON is committed immediately; the result carries the value
                // UpdateAsync returned.
                var res = await _unitofwork.SettingsRepository.UpdateAsync(result.ToMap<t_Settings>());
                await _unitofwork.CommitChangesAsync();
                return new ResultItem(true, res, MessageConstants.UpdateSuccess, System.Net.HttpStatusCode.OK, "");
            }
            else
            {
                return new ResultItem(false, null, MessageConstants.OldPasswordWrong, System.Net.HttpStatusCode.BadRequest, "-1");
            }

        }

        /// <summary>
        /// Sends a test email from settings posted by the client. Where the client sent back the
        /// masked password, the real stored credentials are used instead.
        /// </summary>
        public async Task<ResultItem> SendTestEmail(NotificationTestDto settings)
        {

            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            // An empty subject or message falls back to the fixed test-mail constants.
            EmailItem ei = new EmailItem
            {
                Host = settings.NotificationSettings.ServerName,
                ToUser = settings.MailAddr,
                Port = settings.NotificationSettings.Port,
                EnableSSL = settings.NotificationSettings.TlsSwitch,
                Subject = settings.TestSubject.IsNullOrEmpty() ? MessageConstants.TestMail : settings.TestSubject,
                Message = settings.TestMessage.IsNullOrEmpty() ? MessageConstants.ThisIsaTestMessage : settings.TestMessage
            };

            // When authentication is off, the message is sent through an anonymous server with
            // empty credentials, and the sender is FromTo exactly as given.
            if (settings.NotificationSettings.AuthRadioButton == false)
            {
                ei.AuthUserEmail = string.Empty;
                ei.Password = string.Empty;
                ei.FromUser = settings.NotificationSettings.FromTo;
                ei.EmailAuthenticationType = EmailSettingsAuthenticationTypeEnum.Anonymous_Server;

            }
            else
            {
                // Reads the stored settings in the default hashed form so they can be compared
                // with what the client sent. GetBySettingCrypted runs its own role check, which
                // root and administrators already pass.
                ResultItem result = await GetBySettingCrypted(GuidConstants.NotificationSettingGuid);

                if (result.Data != null)
                {

                    t_Settings t_Settings = (t_Settings)result.Data;
                    NotificationSettingsItem crypt = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(t_Settings.JSON);
                    // Equality means the client echoed the hashed value it was shown, so the
                    // decrypted stored password is fetched and used. Any other value is taken as a
                    // password the user typed and is used as is.
                    if (settings.NotificationSettings.UserPassword.Equals(crypt.UserPassword))
                    {
                        // With crypted false the hashed flag is ignored, and the JSON carries the
                        // decrypted password.
                        ResultItem plainTextRes = await GetBySettingCrypted(GuidConstants.NotificationSettingGuid, false, false);
                        t_Settings plainTextSettings = (t_Settings)plainTextRes.Data;

                        NotificationSettingsItem plainText = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(plainTextSettings.JSON);

                        ei.AuthUserEmail = settings.NotificationSettings.UserEmail;
                        ei.Password = plainText.UserPassword;
                    }
                    else
                    {
                        ei.AuthUserEmail = settings.NotificationSettings.UserEmail;
                        ei.Password = settings.NotificationSettings.UserPassword;
                    }

                    ei.EmailAuthenticationType = EmailSettingsAuthenticationTypeEnum.Basic;

                    // The sender falls back to the login email only when FromTo is empty.
                    if (settings.NotificationSettings.FromTo.IsNullOrEmpty())
                    {
                        ei.FromUser = settings.NotificationSettings.UserEmail;
                    }

                }

                // With no stored notification row, the posted password is treated as ciphertext
                // and decrypted with EncryptionKey. The authentication type is not set in this
                // branch.
                if (result.Data == null)
                {
                    ei.AuthUserEmail = settings.NotificationSettings.UserEmail;
                    ei.Password = settings.NotificationSettings.UserPassword.ToDecrypt(GuidConstants.EncryptionKey);
                }
            }

            ResultItem ri;
            // SendEmail2 is called synchronously. Its result is returned with the message replaced
            // on success and prefixed with EmailSendError on failure.
            ri = EmailHelper.Instance.SendEmail2(ei);

            if (ri.IsOk)
            {
                ri.Message = MessageConstants.EmailSuccess;
                return ri;
            }
            else
            {
                ri.Message = MessageConstants.EmailSendError + ri.Message;
                return ri;
            }

        }

        /// <summary>
        /// Builds a provider from the enum and its JSON configuration, chooses the message text,
        /// normalizes every phone number and sends once. There is no role check in this method.
        /// </summary>
        public async Task<ResultItem> SendTestSMS(string testMessage, SMSProviderItem smsProviderItem)
        {
            ISmsProvider smsProvider = smsProviderItem.ProviderEnum.ToJsonStringToSmsProvider(smsProviderItem.SMSProviderJson);

            // The <@sgkOtp> placeholder is matched case-insensitively and causes the fixed
            // six-digit test code to be sent.
            if (smsProviderItem.MessageContent.ToLowerEng().Contains("<@sgkOtp>".ToLowerEng()))
            {
                smsProvider.Message = "123456";
            }
            else
            {
                // When the content is empty or lacks <@OTP>, which is matched case-sensitively
                // here, the fixed default text is sent. Otherwise testMessage is sent, falling
                // back to the same default when it is empty.
                if (smsProviderItem.MessageContent.IsNullOrEmpty() || !smsProviderItem.MessageContent.Contains("<@OTP>"))
                {
                    smsProvider.Message = "DeviceToMail SMS Test Mesajıdır";
                }
                else
                {
                    if (testMessage.IsNullOrEmpty())
                    {
                        testMessage = "DeviceToMail SMS Test Mesajıdır";
                    }

                    smsProvider.Message = testMessage;
                }
            }

            // One bad number aborts the whole send with MobilePhoneFormatEx. A number is bad when
            // ToCorrectPhoneNumber does not validate it or its raw length is under 10. For example
            // "5551234567" passes the length test and "555123" fails it. The normalized ToPhone
            // values are collected for sending.
            List<string> correctPhoneNumbers = new List<string>();
            foreach (var phoneNumber in smsProviderItem.MobileNumbers)
            {
                var res = phoneNumber.ToCorrectPhoneNumber();

                if (!res.Validated || phoneNumber.Length < 10)
                {
                    return await Task.FromResult(new ResultItem(false, null, MessageConstants.MobilePhoneFormatEx, System.Net.HttpStatusCode.BadRequest, "-1"));
                }

                correctPhoneNumbers.Add(res.ToPhone);
            }

            smsProvider.Phones = correctPhoneNumbers;

            // Waits synchronously on the provider's send task.
            var result = smsProvider.SendMessage().Result;

            ResultItem data = new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");

            // IsOk mirrors IsSend. On success Data is the fixed test text, and on failure it is
            // replaced by the provider's Result so the caller sees the provider response.
            data.IsOk = result.IsSend;
            data.Data = "DeviceToMail SMS Test Mesajıdır";
            data.Message = data.IsOk ? MessageConstants.Success : MessageConstants.SmsCouldNotBeSend;
            if (!data.IsOk)
            {
                data.Data = result.Result;
            }
            return await Task.FromResult(data);

        }

        /// <summary>
        /// Get settings by guid
        /// </summary>
        /// <param name="guid">settings guid</param>
        public async Task<ResultItem> GetBySettings(Guid guid)
        {
            // Starts as success with null Data, so "no matching row" is IsOk true with Data null.
            // Only non-deleted, enabled rows match, and the first is taken. An exception sets IsOk
            // false, status 500 and the full exception text as the message.
            ResultItem result = new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");

            try
            {
                t_Settings resSettings = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == guid && x.IsDeleted == 0 && x.IsEnabled == 1)).ToList().FirstOrDefault();

                result.Data = resSettings;

                return await Task.FromResult(result);

            }
            catch (Exception ex)
            {
                result.IsOk = false;
                result.Message = ex.ToString();
                result.StatusCode = HttpStatusCode.InternalServerError;
                return await Task.FromResult(result);
            }
        }

        /// <summary>
        /// The central upsert. It rejects GUIDs not listed in its switch, sets name and group type,
        /// and transforms the JSON for some setting types. It then updates the single enabled row
        /// for that GUID, or adds one when GetBySettings finds none.
        /// </summary>
        public async Task<ResultItem> AddOrUpdateAsync(t_SettingsDto obj)
        {
            try
            {
                ResultItem result = new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");

                if (obj == null)
                {
                    result.IsOk = false;
                    result.Message = "obj is null";
                    result.StatusCode = HttpStatusCode.BadRequest;
                    return result;
                }

                bool isExists = true;

                // The GUID is rendered in hyphenated form and upper-cased so it matches the
                // upper-case literals below exactly.
                switch (obj.SettingsGUID.ToString().ToUpper())
                {
                    // For license settings, a non-empty customer email and password are each
                    // encrypted with the product GUID string as key before storage. JSON that
                    // deserializes to null is stored unchanged.
                    case "5F415201-56DD-4D0F-B38B-8AF69B9FCE6C":
                        {
                            obj.SettingsName = "LicenseSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;

                            if (!obj.JSON.IsNullOrEmpty())
                            {
                                var item = JsonHelper.Instance.DeserizalizeObject<LicenseInfoItem>(obj.JSON);

                                if (item != null)
                                {
                                    if (!item.CustomerEmail.IsNullOrEmpty())
                                    {
                                        item.CustomerEmail = item.CustomerEmail.ToEncrypt(GuidConstants.ZALMEZOProductGuid.ToString());
                                    }

                                    if (!item.CustomerPassword.IsNullOrEmpty())
                                    {
                                        item.CustomerPassword = item.CustomerPassword.ToEncrypt(GuidConstants.ZALMEZOProductGuid.ToString());
                                    }

                                    obj.JSON = JsonHelper.Instance.SerializeObject(item, true);
                                }
                            }
                        }
                        break;
                    // This case and the next four only set the name and group type; their JSON is
                    // stored exactly as sent.
                    case "7A45E58B-3258-473C-A82E-E1448F414EFC":
                        {
                            obj.SettingsName = "MachineSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "74B49352-D5C6-4BD3-9F9F-8A577B4D2BC0":
                        {
                            obj.SettingsName = "SmsSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "4EE13DBB-5770-495A-8172-66F67521BE40":
                        {
                            obj.SettingsName = "BuiltInUserSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "314E8A97-5877-46A5-8CA8-52BD018DB02B":
                        {
                            obj.SettingsName = "ExchangeDeviceDeleteSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "CD46D52C-CF45-4BEF-9274-B89B62FED768":
                        {
                            obj.SettingsName = "ExchangeOldDeviceDeleteSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "52757B24-3D8A-44B2-B380-6FB9F82AAA2E":
                        {
                            obj.SettingsName = "ExchangeScheduleJobSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;
                        }
                        break;
                    case "07B577A7-6EEA-429B-AC3C-8E1C7589D0FA":
                        {
                            obj.SettingsName = "ExchangeConnectionSettings";
                            obj.GroupType = SettingGroupTypeEnum.ZALMEZO;

                            if (!obj.JSON.IsNullOrEmpty())
                            {
                                // The password is decrypted and then re-encrypted with
                                // EncryptionKey before serialization. The URL check runs after
                                // obj.JSON is replaced but before any database access, so an
                                // invalid URL returns BadRequest with nothing saved.
                                var decExchangeConnectionSettings = JsonHelper.Instance.DeserizalizeObject<ExchangeConnectionSettingsDto>(obj.JSON);

                                decExchangeConnectionSettings.Password = decExchangeConnectionSettings.Password.ToDecrypt(GuidConstants.EncryptionKey);
                                decExchangeConnectionSettings.Password = decExchangeConnectionSettings.Password.ToEncrypt(GuidConstants.EncryptionKey);

                                obj.JSON = JsonHelper.Instance.SerializeObject(decExchangeConnectionSettings, true);

                                if (!decExchangeConnectionSettings.ExchangeUrl.IsValidUrl())
                                {
                                    result.IsOk = false;
                                    result.Message = "Invalid Exchange Server Url";
                                    result.StatusCode = HttpStatusCode.BadRequest;
                                    return result;
                                }
                            }
                        }
                        break;
                    case "161929D4-2BAF-45D3-8794-131FBA4B27B1":
                        {
                            // GroupType is left as the caller sent it. A non-empty password is
                            // encrypted with EncryptionKey on every pass through this case.
                            obj.SettingsName = "NotificationSettings";

                            if (!obj.JSON.IsNullOrEmpty())
                            {
                                var item = JsonHelper.Instance.DeserizalizeObject<NotificationSettingsItem>(obj.JSON);

                                item.UserPassword = item.UserPassword.ToEncrypt(GuidConstants.EncryptionKey);
                                obj.JSON = JsonHelper.Instance.SerializeObject(item, true);
                            }
                        }
                        break;
                    case "DFE0BFBA-BE02-42BA-9CAE-7A065BE29590":
                        {
                            // The incoming JSON is a plain string array, but the stored JSON is an
                            // ExchangeBlackListSettingsDto wrapping it, which is the shape
                            // GetExchangeSettings reads back. GroupType is left as sent.
                            obj.SettingsName = "ExchangeBlackListSettings";

                            if (!obj.JSON.IsNullOrEmpty())
                            {
                                var item = new ExchangeBlackListSettingsDto();

                                item.Models = JsonHelper.Instance.DeserizalizeObject<List<string>>(obj.JSON);

                                if (item != null && item.Models != null)
                                {
                                    // Entries are trimmed first and then de-duplicated with
                                    // ordinary case-sensitive string equality. Example: [" A", "A
                                    // ", "b"] becomes ["A", "b"], while "a" and "A" both remain.
                                    for (int i = 0; i < item.Models.Count; i++)
                                    {
                                        item.Models[i] = item.Models[i].Trim();
                                    }

                                    item.Models = item.Models.Distinct().ToList();
                                    obj.JSON = JsonHelper.Instance.SerializeObject(item, true);
                                }
                            }
                        }
                        break;
                    // Unknown GUIDs skip all database work and return IsOk false with BadRequest.
                    default:
                        {
                            isExists = false;
                            result.IsOk = false;
                            result.Message = "Invalid settings guid";
                            result.StatusCode = HttpStatusCode.BadRequest;
                        }

                        break;
                }

                if (isExists)
                {
                    // The lookup sees only non-deleted, enabled rows, so if the only row for this
                    // GUID is disabled or deleted, a second row is added next to it.
                    t_Settings res = (await GetBySettings(obj.SettingsGUID)).Data as t_Settings;

                    if (res == null)
                    {
                        // Add New
                        res = new t_Settings();
                        res.SettingsGUID = obj.SettingsGUID;
                        res.SettingsName = obj.SettingsName;
                        res.GroupType = obj.GroupType;
                        res.JSON = obj.JSON;
                        res.CreatedAt = DateTime.UtcNow;
                        // Stamps the session user, substituting the system GUID when the session
                        // user id is empty.
                        res.CreatedBy = SessionHelper.User.User.ObjectGuid;
                        if (res.CreatedBy == Guid.Empty)
                        {
                            res.CreatedBy = LookupConstants.SystemGuid;
                        }
                        res.IsDeleted = 0;
                        res.IsEnabled = 1;

                        await _unitofwork.SettingsRepository.AddAsync(res);

                        // Success is judged by CommitChangesAsync returning at least one affected
                        // row. On zero rows only the message, status and ProcessCode change, and
                        // IsOk is left true.
                        if (await _unitofwork.CommitChangesAsync() > 0)
                        {
                            result.Message = MessageConstants.AddSuccess;
                        }
                        else
                        {
                            result.Message = MessageConstants.AddFail;
                            result.StatusCode = HttpStatusCode.BadRequest;
                            result.ProcessCode = "-1";
                        }
                    }
                    else
                    {
                        // Update
                        res.SettingsGUID = obj.SettingsGUID;
                        // The existing row is overwritten with the new name, group and JSON and
                        // re-flagged as enabled and not deleted.
                        res.SettingsName = obj.SettingsName;
                        res.GroupType = obj.GroupType;
                        res.JSON = obj.JSON;
                        res.ModifiedAt = DateTime.UtcNow;
                        res.ModifiedBy = SessionHelper.User.User.ObjectGuid;
                        if (res.ModifiedBy == Guid.Empty)
                        {
                            res.ModifiedBy = LookupConstants.SystemGuid;
                        }
                        res.IsDeleted = 0;
                        res.IsEnabled = 1;

                        // Uses the same commit-count rule as the add path.
                        await _unitofwork.SettingsRepository.UpdateAsync(res);

                        if (await _unitofwork.CommitChangesAsync() > 0)
                        {
                            result.Message = MessageConstants.UpdateSuccess;
                        }
                        else
                        {
                            result.Message = MessageConstants.UpdateFail;
                            result.StatusCode = HttpStatusCode.BadRequest;
                            result.ProcessCode = "-1";
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // The exception is logged with a method prefix; the caller gets BadRequest with an
                // empty message.
                LogHelper.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.AddUpdateSettings, "SettingsService AddOrUpdate - " + ex.ToString());
                return await Task.FromResult(new ResultItem(false, null, "", System.Net.HttpStatusCode.BadRequest, "-1"));
            }
        }

        /// <summary>
        /// Assembles ExchangeSettingsDto from five settings rows. Each part keeps its default when
        /// its lookup fails, finds no row or finds empty JSON, and the method always returns IsOk
        /// true.
        /// </summary>
        public async Task<ResultItem> GetExchangeSettings()
        {
            ExchangeSettingsDto dto = new ExchangeSettingsDto();

            // ExchangeConnectionSettingsItem
            var result = await this.GetBySettings(GuidConstants.ExchangeConnectionSettingsGuid);

            if (result.IsOk == true)
            {
                if (result.Data != null)
                {
                    // Each row's JSON is deserialized into the DTO type matching that setting; the
                    // pattern repeats for the four lookups below.
                    t_Settings res = result.Data as t_Settings;

                    if (!res.JSON.IsNullOrEmpty())
                    {
                        dto.ExchangeConnectionSettingsItem = JsonHelper.Instance.DeserizalizeObject<ExchangeConnectionSettingsDto>(res.JSON);
                    }
                }
            }

            // ExcahngeDeviceDeleteSettingsItem
            result = await this.GetBySettings(GuidConstants.ExchangeDeleteSettingsGuid);

            if (result.IsOk == true)
            {
                if (result.Data != null)
                {
                    t_Settings res = result.Data as t_Settings;

                    if (!res.JSON.IsNullOrEmpty())
                    {
                        dto.ExcahngeDeviceDeleteSettingsItem = JsonHelper.Instance.DeserizalizeObject<ExcahngeDeviceDeleteSettingsDto>(res.JSON);
                    }
                }
            }

            // ExcahngeOldDeviceDeleteSettingsItem
            result = await this.GetBySettings(GuidConstants.ExchangeDeleteOldDevicesSettingsGuid);

            if (result.IsOk == true)
            {
                if (result.Data != null)
                {
                    t_Settings res = result.Data as t_Settings;

                    if (!res.JSON.IsNullOrEmpty())
                    {
                        dto.ExcahngeOldDeviceDeleteSettingsItem = JsonHelper.Instance.DeserizalizeObject<ExcahngeOldDeviceDeleteSettingsDto>(res.JSON);
                    }
                }
            }

            // ExchangeScheduleJobSettingsItem
            result = await this.GetBySettings(GuidConstants.ExchangeScheduleJobSettingsGuid);

            if (result.IsOk == true)
            {
                if (result.Data != null)
                {
                    t_Settings res = result.Data as t_Settings;

                    if (!res.JSON.IsNullOrEmpty())
                    {
                        dto.ExchangeScheduleJobSettingsItem = JsonHelper.Instance.DeserizalizeObject<ExchangeScheduleJobSettingsDto>(res.JSON);
                    }
                }
            }

            // ExchangeBlackListSettingsItem
            result = await this.GetBySettings(GuidConstants.ExchangeBlackListGuid);

            if (result.IsOk == true)
            {
                if (result.Data != null)
                {
                    t_Settings res = result.Data as t_Settings;

                    if (!res.JSON.IsNullOrEmpty())
                    {
                        // The stored blacklist JSON is the wrapped object written by
                        // AddOrUpdateAsync, not a bare list.
                        dto.ExchangeBlackListSettingsItem = JsonHelper.Instance.DeserizalizeObject<ExchangeBlackListSettingsDto>(res.JSON);
                    }
                }
            }

            // A fresh success result replaces the last lookup's result, so a lookup failure is
            // never reported to the caller.
            result = new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");
            result.Data = dto;

            return result;
        }

        /// <summary>
        /// Get screen settings when they differ from the given last modify guid
        /// </summary>
        public async Task<ResultItem> GetSecreenSettingsByGuid(Guid? lastModifyGuid)
        {
            // Returns the full screen-personalization row only when the client has no version or a
            // version different from the stored LastModifyGuid. Example: client G1 and stored G1
            // yields empty-string Data, while stored G2 yields the row, so clients skip reloading
            // unchanged images.
            Guid screenSettings = GuidConstants.ScreenPersonalization;

            // Despite its name, totalCount holds the JSON of the first matching row, read without
            // IsDeleted or IsEnabled filters. A null means no row exists.
            var totalCount = (await _unitofwork.SettingsRepository.GetAllAsync(q => q.SettingsGUID == screenSettings)).Select(s => s.JSON).FirstOrDefault();

            if (totalCount == null)
            {
                return new ResultItem(true, null, string.Empty, System.Net.HttpStatusCode.OK, "");
            }

            var screenSetting = JsonHelper.Instance.DeserizalizeObject<ScreenPersonalizationItem>(totalCount);

            if (!lastModifyGuid.HasValue || lastModifyGuid != screenSetting.LastModifyGuid)
            {
                // GetBySettings applies the enabled and not-deleted filter, so a disabled row
                // yields null Data here even when the versions differ. It is waited on
                // synchronously.
                return await Task.FromResult(GetBySettings(screenSettings).Result);
            }
            return await Task.FromResult(new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "") { Message = string.Empty, Data = string.Empty, IsOk = true });
        }

        /// <summary>
        /// Upserts screen personalization. AddAsync-style creation happens when no row exists and
        /// an update otherwise. Images are validated and written to disk by AssetsWrite first, then
        /// stored as base64 in the JSON. Every save gets a new LastModifyGuid, records an event log
        /// entry and clears the whole cache on success.
        /// </summary>
        public async Task<ResultItem> AddScreenPersonalizationSettings(ScreenPersonalizationDto screenPersonalizationDto)
        {
            var setting = (await _unitofwork.SettingsRepository.GetAllAsync(x => x.SettingsGUID == GuidConstants.ScreenPersonalization)).FirstOrDefault();

            if (setting != null)
            {
                var screenSetting = JsonHelper.Instance.DeserizalizeObject<ScreenPersonalizationItem>(setting.JSON);

                // AssetsWrite handles the images in turn and writes each valid one to disk
                // immediately. A rejection returns here before any database change, but images
                // written before the rejected one stay on disk.
                var assetsResult = await AssetsWrite(screenPersonalizationDto);
                if (!assetsResult.IsOk)
                {
                    return assetsResult;
                }

                // The mapper fills the non-file fields; the three image fields are then set
                // explicitly, because the DTO carries uploads rather than strings.
                var screenSettingItem = _mapper.Map<ScreenPersonalizationItem>(screenPersonalizationDto);
                if (screenPersonalizationDto.LogoBase != null)
                {
                    // ConvertToBase64 returns an empty string if reading the upload throws, and
                    // that empty string is stored.
                    screenSettingItem.LogoBase = ConvertToBase64(screenPersonalizationDto.LogoBase);
                }
                else
                {
                    // An image not sent in this request keeps its previously stored base64 value;
                    // the same applies to background and favicon below.
                    screenSettingItem.LogoBase = screenSetting.LogoBase;
                }

                if (screenPersonalizationDto.Background != null)
                {
                    screenSettingItem.Background = ConvertToBase64(screenPersonalizationDto.Background);
                }
                else
                {
                    screenSettingItem.Background = screenSetting.Background;
                }

                if (screenPersonalizationDto.Favicon != null)
                {
                    screenSettingItem.Favicon = ConvertToBase64(screenPersonalizationDto.Favicon);
                }
                else
                {
                    screenSettingItem.Favicon = screenSetting.Favicon;
                }

                setting.ModifiedAt = DateTime.Now;
                // A new version GUID on every save is what makes GetSecreenSettingsByGuid send the
                // full row to clients holding the old one.
                screenSettingItem.LastModifyGuid = Guid.NewGuid();
                setting.JSON = JsonHelper.Instance.SerializeObject(screenSettingItem, true);
                // ModifiedAt uses local time. ModifiedBy falls back to the system GUID when the
                // session user id is empty.
                setting.ModifiedBy = SessionHelper.User.User.ObjectGuid == Guid.Empty ? LookupConstants.SystemGuid : SessionHelper.User.User.ObjectGuid;

                var oSettings = _mapper.Map<t_Settings>(setting);
                var res = await _unitofwork.SettingsRepository.UpdateAsync(oSettings);

                var rowAffected = await _unitofwork.CommitChangesAsync();

                // Records the outcome as an event whose success flag and description come from the
                // commit row count. EventHash is computed from the populated entry, so it is set
                // after the other fields.
                t_EventLogs ev = new t_EventLogs();
                ev.LookupGuid = LookupConstants.EventLogs;
                ev.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
                ev.EventTitle = LogConstants.ScreenPersonalization;
                ev.EventDescription = rowAffected > 0 ? LogConstants.Success : LogConstants.Fail;
                ev.IPAddress = SessionHelper.GetIp();
                ev.IsSuccess = rowAffected > 0 ? 1 : 0;
                ev.IsEnabled = 1;
                ev.IsDeleted = 0;
                ev.CreatedAt = DateTime.UtcNow;
                ev.CreatedBy = SessionHelper.User.User.ObjectGuid;
                ev.EventHash = ev.ToEventHash<t_EventLogs>();
                // Logged through a new EventLogsService built on the same unit of work and mapper.
                await new EventLogsService(_unitofwork, _mapper).Add(ev);

                // Success is decided by UpdateAsync returning non-null, not by the row count
                // logged above. CacheHelper.ClearAll also drops the license caches kept by this
                // class.
                if (res != null)
                {
                    CacheHelper.ClearAll();
                    return await Task.FromResult(new ResultItem(true, true, MessageConstants.UpdateSuccess, System.Net.HttpStatusCode.OK, ""));
                }

                return await Task.FromResult(new ResultItem(false, false, MessageConstants.UpdateFail, System.Net.HttpStatusCode.BadRequest, ""));
            }

            // No personalization row exists yet, so images not sent here stay as mapped; there are
            // no earlier values to keep.
            var newAssetsResult = await AssetsWrite(screenPersonalizationDto);
            if (!newAssetsResult.IsOk)
            {
                return newAssetsResult;
            }

            var screenPersonalizationItem = _mapper.Map<ScreenPersonalizationItem>(screenPersonalizationDto);

            if (screenPersonalizationDto.LogoBase != null)
            {
                screenPersonalizationItem.LogoBase = ConvertToBase64(screenPersonalizationDto.LogoBase);
            }

            if (screenPersonalizationDto.Background != null)
            {
                screenPersonalizationItem.Background = ConvertToBase64(screenPersonalizationDto.Background);
            }

            if (screenPersonalizationDto.Favicon != null)
            {
                screenPersonalizationItem.Favicon = ConvertToBase64(screenPersonalizationDto.Favicon);
            }

            // The new row is written directly through the repository rather than through
            // AddOrUpdateAsync.
            t_SettingsDto t_Settings = new t_SettingsDto()
            {
                SettingsGUID = GuidConstants.ScreenPersonalization,
                SettingsName = "PersonelizationSettings",
                GroupType = SettingGroupTypeEnum.ZALMEZO,
                JSON = JsonHelper.Instance.SerializeObject(screenPersonalizationItem, true),
                IsDeleted = 0,
                IsEnabled = 1,
                CreatedAt = DateTime.Now,
                CreatedBy = SessionHelper.User.User.ObjectGuid == Guid.Empty ? LookupConstants.SystemGuid : SessionHelper.User.User.ObjectGuid
            };

            var model = _mapper.Map<t_Settings>(t_Settings);

            var resultAdd = await _unitofwork.SettingsRepository.AddAsync(model);

            var rowAffectedAdd = await _unitofwork.CommitChangesAsync();

            t_EventLogs evAdd = new t_EventLogs();
            evAdd.LookupGuid = LookupConstants.EventLogs;
            evAdd.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
            evAdd.EventTitle = LogConstants.ScreenPersonalization;
            evAdd.EventDescription = rowAffectedAdd > 0 ? LogConstants.Success : LogConstants.Fail;
            evAdd.IPAddress = SessionHelper.GetIp();
            evAdd.IsSuccess = rowAffectedAdd > 0 ? 1 : 0;
            evAdd.IsEnabled = 1;
            evAdd.IsDeleted = 0;
            evAdd.CreatedAt = DateTime.UtcNow;
            evAdd.CreatedBy = SessionHelper.User.User.ObjectGuid;
            evAdd.EventHash = evAdd.ToEventHash<t_EventLogs>();
            await new EventLogsService(_unitofwork, _mapper).Add(evAdd);

            if (resultAdd != null)
            {
                CacheHelper.ClearAll();
                return await Task.FromResult(new ResultItem(true, true, MessageConstants.AddSuccess, System.Net.HttpStatusCode.OK, ""));
            }

            return await Task.FromResult(new ResultItem(false, false, MessageConstants.AddFail, System.Net.HttpStatusCode.BadRequest, ""));
        }

        /// <summary>
        /// Buffers the whole upload in memory and base64-encodes it; for example, 3 bytes become 4
        /// characters. Any exception yields an empty string, never null.
        /// </summary>
        private string ConvertToBase64(IFormFile obj)
        {
            string strBase64 = null;

            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    obj.CopyTo(memoryStream);
                    strBase64 = Convert.ToBase64String(memoryStream.ToArray());
                }

                return strBase64;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// For each of logo, background and favicon that is present, it checks in order: type
        /// sniffed from content bytes, size, and file name. It then writes the file under a fixed
        /// base name. Logo and background go to wwwroot/assets/images and the favicon to wwwroot.
        /// The first failure returns IsOk false with BadRequest.
        /// </summary>
        public async Task<ResultItem> AssetsWrite(ScreenPersonalizationDto screenPersonalizationDto)
        {
            try
            {

                if (screenPersonalizationDto.LogoBase != null)
                {
                    // Dividing by 1048576.0, which is 1024 * 1024, gives megabytes, the same as
                    // the two divisions used for the other images. Example: 15,728,640 bytes is
                    // 15.0 and is rejected; 10,485,760 bytes is exactly 10.0 and passes, since
                    // only values above 10 fail.
                    var fileSize = screenPersonalizationDto.LogoBase.Length / 1048576.0;

                    using (var memStream = new MemoryStream())
                    {

                        screenPersonalizationDto.LogoBase.CopyTo(memStream);
                        byte[] bytes = memStream.ToArray();

                        // The type comes from the file's content bytes, not its name, so renaming
                        // a non-image to .png does not pass IsImageFile.
                        var ex = FileHelper.Instance.GetFileExtention(bytes);

                        if (FileHelper.Instance.IsImageFile(ex) == false)
                        {
                            return await Task.FromResult(new ResultItem(false, false, "MIME Type hatası.", HttpStatusCode.BadRequest, ""));
                        }
                    }

                    if (fileSize > 10)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Boyut çok büyük. Lütfen her resim için 10 MB den fazla yüklemeyiniz.", HttpStatusCode.BadRequest, ""));
                    }

                    if (FileHelper.Instance.CleanFileName(screenPersonalizationDto.LogoBase.FileName) == false)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Uygunsuz formatta dosya adı. Lütfen dosya adını değiştiriniz.", HttpStatusCode.BadRequest, ""));
                    }

                    // A zero-length upload passes the checks above but is not written.
                    if ((screenPersonalizationDto.LogoBase != null) && (screenPersonalizationDto.LogoBase.Length > 0))
                    {
                        var filestr = "logoBase";
                        // Saved as "logoBase" plus the uploaded file's own extension. UploadFile
                        // returns void and handles its own exceptions, so no write result is
                        // checked here.
                        UploadFile(filestr, screenPersonalizationDto.LogoBase, "wwwroot\\assets\\images");
                    }
                }

                if (screenPersonalizationDto.Background != null)
                {
                    var fileSize = screenPersonalizationDto.Background.Length / 1024.0 / 1024.0;

                    using (var memStream = new MemoryStream())
                    {

                        screenPersonalizationDto.Background.CopyTo(memStream);
                        byte[] bytes = memStream.ToArray();

                        var ex = FileHelper.Instance.GetFileExtention(bytes);

                        if (FileHelper.Instance.IsImageFile(ex) == false)
                        {
                            return await Task.FromResult(new ResultItem(false, false, "MIME Type hatası.", HttpStatusCode.BadRequest, ""));
                        }
                    }

                    if (fileSize > 10)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Boyut çok büyük. Lütfen her resim için 10 MB den fazla yüklemeyiniz.", HttpStatusCode.BadRequest, ""));
                    }

                    if (FileHelper.Instance.CleanFileName(screenPersonalizationDto.Background.FileName) == false)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Uygunsuz formatta dosya adı. Lütfen dosya adını değiştiriniz.", HttpStatusCode.BadRequest, ""));
                    }

                    if ((screenPersonalizationDto.Background != null) && (screenPersonalizationDto.Background.Length > 0))
                    {
                        var filestr = "background";
                        UploadFile(filestr, screenPersonalizationDto.Background, "wwwroot\\assets\\images");
                    }
                }

                if (screenPersonalizationDto.Favicon != null)
                {
                    var fileSize = screenPersonalizationDto.Favicon.Length / 1024.0 / 1024.0;

                    using (var memStream = new MemoryStream())
                    {

                        screenPersonalizationDto.Favicon.CopyTo(memStream);
                        byte[] bytes = memStream.ToArray();

                        var ex = FileHelper.Instance.GetFileExtention(bytes);

                        if (FileHelper.Instance.IsImageFile(ex) == false)
                        {
                            return await Task.FromResult(new ResultItem(false, false, "MIME Type hatası.", HttpStatusCode.BadRequest, ""));
                        }
                    }

                    if (fileSize > 10)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Boyut çok büyük. Lütfen her resim için 10 MB den fazla yüklemeyiniz.", HttpStatusCode.BadRequest, ""));
                    }

                    if (FileHelper.Instance.CleanFileName(screenPersonalizationDto.Favicon.FileName) == false)
                    {
                        return await Task.FromResult(new ResultItem(false, false, "Uygunsuz formatta dosya adı. Lütfen dosya adını değiştiriniz.", HttpStatusCode.BadRequest, ""));
                    }

                    if ((screenPersonalizationDto.Favicon != null) && (screenPersonalizationDto.Favicon.Length > 0))
                    {
                        var filestr = "favicon";
                        // The favicon is written at the web root, not under assets/images.
                        UploadFile(filestr, screenPersonalizationDto.Favicon, "wwwroot");
                    }
                }

                return await Task.FromResult(new ResultItem(true, true, "", HttpStatusCode.OK, ""));
            }
            catch (Exception ex)
            {

                // On an exception IsOk is false, but the status is OK and the message is the full
                // exception text.
                return await Task.FromResult(new ResultItem(false, false, ex.ToString(), HttpStatusCode.OK, ""));

            }



        }

        /// <summary>
        /// Codes: 0 clears the favicon, 1 the logo and 2 the background; any other code returns
        /// success without changes. Only the base64 value in the JSON is cleared, and files on disk
        /// are untouched.
        /// </summary>
        public async Task<ResultItem> ResetLogo(int logoType)
        {
            var result = new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");
            t_Settings t_Settings = (await _unitofwork.SettingsRepository.GetAllAsync(q => q.SettingsGUID == GuidConstants.ScreenPersonalization)).FirstOrDefault();
            if (t_Settings != null)
            {
                ScreenPersonalizationItem screenPersonalizationItem = JsonHelper.Instance.DeserizalizeObject<ScreenPersonalizationItem>(t_Settings.JSON);
                switch (logoType)
                {
                    case 0:
                        screenPersonalizationItem.Favicon = null;
                        break;
                    case 1:
                        screenPersonalizationItem.LogoBase = null;
                        break;
                    case 2:
                        screenPersonalizationItem.Background = null;
                        break;
                    default:
                        return result;
                }
                // A new version GUID makes clients reload the personalization data through
                // GetSecreenSettingsByGuid.
                screenPersonalizationItem.LastModifyGuid = Guid.NewGuid();
                t_Settings.JSON = JsonHelper.Instance.SerializeObject(screenPersonalizationItem, true);
                var res = await _unitofwork.SettingsRepository.UpdateAsync(t_Settings);
                int rowAffected = await _unitofwork.CommitChangesAsync();
                // IsOk reflects the commit row count. Unlike AddScreenPersonalizationSettings, no
                // cache is cleared here, and a missing row leaves the initial success result.
                result.IsOk = rowAffected > 0 ? true : false;
            }

            return result;
        }

        /// <summary>
        /// Builds the path from the working directory, saveDir with backslashes turned into the
        /// platform separator, and the base name plus the upload's extension. Path.GetFileName
        /// keeps only the final name segment. Example: "logoBase" with upload "a.PNG" becomes
        /// &lt;cwd&gt;/wwwroot/assets/images/logoBase.PNG.
        /// </summary>
        public async void UploadFile(string fileName, IFormFile file, string saveDir)
        {
            var fileExt = System.IO.Path.GetExtension(file.FileName);
            string saveAs = System.IO.Path.GetFileName(fileName + fileExt);

            string path = System.IO.Path.Combine(Directory.GetCurrentDirectory(), saveDir.Replace('\\', System.IO.Path.DirectorySeparatorChar), saveAs);

            try
            {
                // The target directory is created if missing. Any existing file of the same name
                // is deleted and then recreated. Every exception is swallowed, so a failed write
                // is silent.
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                System.IO.File.Delete(path);

                using (var fileStream = new FileStream(path, FileMode.Create))
                {
                    file.CopyTo(fileStream);
                }

            }
            catch
            {

            }

        }

        /// <summary>
        /// A null machine id gives IsOk false with MachineIdNotFound, although the status stays OK.
        /// </summary>
        public async Task<ResultItem> GetMachineId()
        {
            var data = DeviceHelper.Instance.GetMachineId(GuidConstants.ZALMEZOProductGuid);
            if (data != null)
            {
                return await Task.FromResult(new ResultItem(true, data, "", System.Net.HttpStatusCode.OK, ""));
            }
            else
            {
                return await Task.FromResult(new ResultItem(false, null, MessageConstants.MachineIdNotFound, System.Net.HttpStatusCode.OK, ""));
            }
        }

        public async Task<ResultItem> ClearAllCache()
        {
            // Empties the whole cache, including the "CheckLicense" and "CachedOnlineLicense"
            // entries this class relies on.
            CacheHelper.ClearAll();
            return await Task.FromResult(new ResultItem(true, true, MessageConstants.Success, System.Net.HttpStatusCode.OK, ""));

        }

        /// <summary>
        /// Get settings and Check License
        /// </summary>
        public async Task<ResultItem> CheckLicense()
        {
            // A cached model under "CheckLicense" is treated as a valid license and returned as
            // Data. Results computed below return null Data on success.
            string cachePath = "CheckLicense";

            LicenseInfoModel cachedData = CacheHelper.Get<LicenseInfoModel>(cachePath);

            if (cachedData != null)
            {
                return new ResultItem(true, cachedData, "", System.Net.HttpStatusCode.OK, "");
            }
            else
            {
                // Reports OutOfLicense when the license lookup fails or produces no model.
                var licenseInfo = await GetLicenseInformation();
                if (licenseInfo.IsOk && licenseInfo.Data != null)
                {
                    var model = licenseInfo.Data as LicenseInfoModel;

                    switch (model.SelectedLicenseType)
                    {
                        // Offline rules, applied in order: the infinitive flag 1 means valid; a
                        // trial license is rejected; a past expiry date means expired; anything
                        // else is valid. Only the two valid outcomes construct a CachedItem under
                        // the "CheckLicense" key.
                        case SelectedLicenseTypeEnum.Offline:
                        {
                            if (model.LicenseData1?.IsLicenseInfinitive == 1)
                            {
                                CachedItem<LicenseInfoModel> plog = new CachedItem<LicenseInfoModel>(cachePath, model, CacheDurationEnum.TwelveHours);
                                return new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");

                            }

                            if (model.LicenseData1?.LicenseType == LicenseTypeEnum.Trial)
                            {
                                return new ResultItem(false, null, "You have a free license", System.Net.HttpStatusCode.OK, "");
                            }

                            if (model.LicenseData1?.LicenseExpireDate < DateTime.Now)
                            {
                                return new ResultItem(false, null, MessageConstants.LicenseExpired, System.Net.HttpStatusCode.OK, "");
                            }

                            CachedItem<LicenseInfoModel> log = new CachedItem<LicenseInfoModel>(cachePath, model, CacheDurationEnum.TwelveHours);
                            return new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");
                        }

                        // Online rules, applied in order: infinitive, trial, the IsExpired flag,
                        // disabled, deactivated, then the expiry date. Only the infinitive path
                        // constructs a CachedItem; the final valid return does not, so it is
                        // re-evaluated on each call.
                        case SelectedLicenseTypeEnum.Online:
                        {
                            if (model.LicenseData2?.License.IsLicenseInfinitive == 1)
                            {
                                CachedItem<LicenseInfoModel> plog = new CachedItem<LicenseInfoModel>(cachePath, model, CacheDurationEnum.TwelveHours);
                                return new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");

                            }

                            if (model.LicenseData2?.License.LicenseType == LicenseTypeEnum.Trial)
                            {
                                return new ResultItem(false, null, "You have a free license", System.Net.HttpStatusCode.OK, "");
                            }
                            
                            if (model.LicenseData2?.License.IsExpired == 1)
                            {
                                return new ResultItem(false, null, MessageConstants.LicenseExpired, System.Net.HttpStatusCode.OK, "");
                            }
                            
                            if (model.LicenseData2?.License.IsEnabled == 0)
                            {
                                return new ResultItem(false, null, "Your license has been disabled", System.Net.HttpStatusCode.OK, "");
                            }
                            
                            if (model.LicenseData2?.License.IsActivated == 0)
                            {
                                return new ResultItem(false, null, "Your license has been deactivated", System.Net.HttpStatusCode.OK, "");
                            }
                            
                            
                            if (model.LicenseData2?.License.LicenseExpireDate < DateTime.Now)
                            {
                                return new ResultItem(false, null, MessageConstants.LicenseExpired, System.Net.HttpStatusCode.OK, "");
                            }
                            
                            
                            return new ResultItem(true, null, "", System.Net.HttpStatusCode.OK, "");
                        }

                        // Any other selected license type is rejected.
                        default:
                            return new ResultItem(false, null, "Invalid selected license type", System.Net.HttpStatusCode.OK, "");
                    }
                }

                return new ResultItem(false, null, MessageConstants.OutOfLicense, System.Net.HttpStatusCode.OK, "");
            }
        }

        #region System - License


        /// <summary>
        /// Get license information
        /// </summary>
        public async Task<ResultItem> GetLicenseInformation()
        {

            // A lookup error is returned as is. The model always carries the current machine id,
            // and when no license row exists that is the only field set.
            var res = await GetBySettings(GuidConstants.LicenseSettingGuid);

            if (!res.IsOk)
            {
                return res;
            }

            LicenseInfoModel licenseInfoModel = new LicenseInfoModel();
            licenseInfoModel.MachineID = DeviceHelper.Instance.GetMachineId(GuidConstants.ZALMEZOProductGuid);

            if (res.Data == null)
            {
                return new ResultItem(true, licenseInfoModel, string.Empty, System.Net.HttpStatusCode.OK, "");
            }


            t_Settings t_Settings = (t_Settings)res.Data;

            var settingsItem = JsonHelper.Instance.DeserizalizeObject<LicenseInfoItem>(t_Settings.JSON);
            licenseInfoModel.SelectedLicenseType = settingsItem.SelectedLicenseType;
            // Both license blobs are stored encrypted and are decrypted with the upper-cased
            // product GUID before deserialization. LicenseData1 is skipped when absent.
            // CustomerEmail is copied in its stored, encrypted form.
            licenseInfoModel.LicenseData1 = JsonHelper.Instance.DeserizalizeObject<LicenseData1Item>(settingsItem.LicenseData1?.ToDecrypt(GuidConstants.ZALMEZOProductGuid.ToString().ToUpper()));
            licenseInfoModel.LicenseData2 = JsonHelper.Instance.DeserizalizeObject<t_LicensePackage>(settingsItem.LicenseData2.ToDecrypt(GuidConstants.ZALMEZOProductGuid.ToString().ToUpper()));
            licenseInfoModel.CustomerEmail = settingsItem.CustomerEmail;
            licenseInfoModel.PrimaryLicense = settingsItem.PrimaryLicense;
            return new ResultItem(true, licenseInfoModel, "", System.Net.HttpStatusCode.OK, "");

        }

        /// <summary>
        /// Reads the upload line by line and re-appends each line with the environment newline, so
        /// the text ends with a newline. On an error the failure is logged and the text read so far
        /// is returned.
        /// </summary>
        public StringBuilder ReadLicFile(IFormFile file)
        {
            var result = new StringBuilder();

            try
            {
                using (var reader = new StreamReader(file.OpenReadStream()))
                {
                    while (reader.Peek() >= 0)
                    {
                        result.AppendLine(reader.ReadLine());
                    }

                }

                return result;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.AddLicenseSettings, "ReadLiceFile:" + ex.ToString());
                return result;

            }
        }

        /// <summary>
        /// Builds a LicenseInfoItem and, when a row exists, merges it with the stored one:
        /// non-empty arguments overwrite stored values, empty ones keep them, and the selected
        /// license type is always overwritten. The item is saved through AddOrUpdateAsync under the
        /// license GUID.
        /// </summary>
        public async Task<ResultItem> AddLicenseSettings(LicenseSaveDto saveDto, string licenseData1, string licenseData2, string primaryLicense)
        {
            try
            {
                LicenseInfoItem dto = new LicenseInfoItem();
                dto.SelectedLicenseType = saveDto.SelectedLicenseType;

                if (!saveDto.CustomerEmail.IsNullOrEmpty())
                {
                    dto.CustomerEmail = saveDto.CustomerEmail;
                }

                if (!saveDto.CustomerPassword.IsNullOrEmpty())
                {
                    dto.CustomerPassword = saveDto.CustomerPassword;
                }

                ResultItem res = await this.GetBySettings(GuidConstants.LicenseSettingGuid);

                // GetBySettings fails only on an exception; that case returns the "Invalid
                // settings guid" message.
                if (res.IsOk == true)
                {
                    // The whole cache is cleared before saving, so license checks are re-evaluated
                    // even if the save fails.
                    CacheHelper.ClearAll();
                    if (res.Data == null)
                    {
                        // With no stored row, the license data arguments are taken as given, even
                        // when null or empty.
                        dto.LicenseData1 = licenseData1;
                        dto.LicenseData2 = licenseData2;
                        dto.PrimaryLicense = primaryLicense;
                    }
                    else
                    {
                        // Load Exists
                        t_Settings s = res.Data as t_Settings;
                        if (!s.JSON.IsNullOrEmpty())
                        {
                            // May be exists data.
                            try
                            {
                                // If deserialization throws, dto keeps the values copied from
                                // saveDto above, and the license data arguments are not applied.
                                dto = JsonHelper.Instance.DeserizalizeObject<LicenseInfoItem>(s.JSON);
                                dto.SelectedLicenseType = saveDto.SelectedLicenseType;

                                if (!saveDto.CustomerEmail.IsNullOrEmpty())
                                {
                                    dto.CustomerEmail = saveDto.CustomerEmail;
                                }

                                if (!saveDto.CustomerPassword.IsNullOrEmpty())
                                {
                                    dto.CustomerPassword = saveDto.CustomerPassword;
                                }

                                if (!licenseData1.IsNullOrEmpty())
                                {
                                    dto.LicenseData1 = licenseData1;
                                }

                                if (!licenseData2.IsNullOrEmpty())
                                {
                                    dto.LicenseData2 = licenseData2;
                                }

                                if (!primaryLicense.IsNullOrEmpty())
                                {
                                    dto.PrimaryLicense = primaryLicense;
                                }

                            }
                            catch
                            {
                            }
                        }
                    }
                }
                else
                {
                    return new ResultItem(false, null, "Invalid settings guid", System.Net.HttpStatusCode.OK, "");
                }

                // GroupType is not set here; AddOrUpdateAsync sets the name and group for GUIDs
                // listed in its switch.
                var t_SettingsDto = new t_SettingsDto();
                t_SettingsDto.SettingsGUID = GuidConstants.LicenseSettingGuid;
                t_SettingsDto.SettingsName = "LicenseSettings";
                t_SettingsDto.JSON = JsonHelper.Instance.SerializeObject(dto, true);

                return await AddOrUpdateAsync(t_SettingsDto);

            }
            catch (Exception ex)
            {
                LogHelper.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.AddLicenseSettings, ex.ToString());
                return new ResultItem(false, null, ex.ToString(), System.Net.HttpStatusCode.InternalServerError, "-1");
            }
        }

        /// <summary>
        /// Upload offline license file
        /// </summary>
        /// <param name="licenseFile">license file</param>
        public async Task<ResultItem> OfflineLicenseUpload(IFormFile licenseFile)
        {

            // Accepts a .lic upload only when all of these hold: a clean file name, content that
            // matches no known file signature, a "lic" extension, at most 10,000 bytes, non-empty
            // text, successful decryption and deserialization, and a machine id equal to this
            // machine's.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                return new ResultItem(false, null, MessageConstants.YouAreNotAuthorized, System.Net.HttpStatusCode.Unauthorized, "-1");
            }

            try
            {
                if (FileHelper.Instance.CleanFileName(licenseFile.FileName) == false)
                {
                    return await Task.FromResult(new ResultItem(false, false, MessageConstants.FileIncorrect, HttpStatusCode.BadRequest, ""));
                }

                using (var memStream2 = new MemoryStream())
                {

                    licenseFile.CopyTo(memStream2);
                    byte[] bytes = memStream2.ToArray();

                    var ex = FileHelper.Instance.GetFileExtention(bytes);

                    // A license file is expected to be unrecognized text, so any extension
                    // detected from its bytes rejects it.
                    if (!ex.IsNullOrEmpty())
                    {
                        return await Task.FromResult(new ResultItem(false, false, MessageConstants.FileIncorrect, HttpStatusCode.BadRequest, ""));
                    }
                }


                if (licenseFile.FileName.GetExtension().CropStart(".").ToLowerEng() != "lic")
                {
                    return new ResultItem(false, false, MessageConstants.FileIncorrect, System.Net.HttpStatusCode.OK, "");
                }

                // Example: 10,000 bytes is accepted and 10,001 is rejected.
                if (licenseFile.Length > 10_000)
                {
                    return new ResultItem(false, false, MessageConstants.FileIncorrect, System.Net.HttpStatusCode.OK, "");
                }

                var data = ReadLicFile(licenseFile).ToString();

                if (data.TrimInLine().IsNullOrEmpty())
                {
                    return new ResultItem(false, false, MessageConstants.OfflineLicenseUploadFail, System.Net.HttpStatusCode.OK, "");
                }

                string str = string.Empty;

                try
                {
                    // Decryption uses the upper-cased product GUID. Any exception, or an empty
                    // result checked next, is reported as an invalid or corrupted file.
                    str = data.ToDecrypt(GuidConstants.ZALMEZOProductGuid.ToString().ToUpper());
                }
                catch
                {
                    return new ResultItem(false, false, MessageConstants.InvalidOrCorruptedLicenseFile, System.Net.HttpStatusCode.OK, "");
                }

                if (str.IsNullOrEmpty())
                {
                    return new ResultItem(false, false, MessageConstants.InvalidOrCorruptedLicenseFile, System.Net.HttpStatusCode.OK, "");
                }


                var li = new LicenseData1Item();
                try
                {
                    li = JsonHelper.Instance.DeserizalizeObject<LicenseData1Item>(str);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.WriteLog(System.Diagnostics.EventLogEntryType.Error, EventLogCustomType.AddLicenseSettings, "DeSerialize error:" + ex.ToString() + " => " + str);
                    return new ResultItem(false, false, MessageConstants.InvalidOrCorruptedLicenseFile, System.Net.HttpStatusCode.BadRequest, "-1");
                }


                var machineID = DeviceHelper.Instance.GetMachineId(GuidConstants.ZALMEZOProductGuid);

                string primaryLicense = string.Empty;
                // The license is bound to one machine. On a match the machine id becomes the
                // primary license; otherwise MachineIdDoesNotMatch is returned.
                if (li.MachineID == machineID)
                {
                    primaryLicense = machineID;

                    LicenseSaveDto saveDto = new LicenseSaveDto();
                    saveDto.SelectedLicenseType = SelectedLicenseTypeEnum.Offline;

                    // The still-encrypted file text is stored as LicenseData1, which
                    // GetLicenseInformation decrypts later with the same key.
                    return await AddLicenseSettings(saveDto, data, null, primaryLicense);
                }

                return new ResultItem(false, false, MessageConstants.MachineIdDoesNotMatch, System.Net.HttpStatusCode.OK, "");

            }
            catch (Exception ex)
            {
                // Outer exceptions return only the exception message, with status OK.
                return new ResultItem(false, false, ex.Message, System.Net.HttpStatusCode.OK, "");
            }
        }

        /// <summary>
        /// A cached package under "CachedOnlineLicense" is returned without contacting the license
        /// server. Otherwise it logs in, uses the returned token to request license information for
        /// this product, version and machine, and saves and caches the package only when the server
        /// answers with ProcessCode "ValidData-0".
        /// </summary>
        public async Task<ResultItem> OnlineLicenseLogin(OnlineLicenseLoginCustomerRequestItemDto item)
        {
            string cachePath = "CachedOnlineLicense";
            t_LicensePackage cachedPackage = CacheHelper.Get<t_LicensePackage>(cachePath);

            if (cachedPackage != null)
            {
                return new ResultItem(true, cachedPackage, "", System.Net.HttpStatusCode.OK, "");
            }

            var loginResult = await LicenseHelper.Instance.IsLoginSuccess(item);

            if (loginResult.IsOk && loginResult.Data != null)
            {

                OnlineLicenseCheckLicenseRequestItem req = new OnlineLicenseCheckLicenseRequestItem();
                req.ProductGuid = GuidConstants.ZALMEZOProductGuid;
                req.ProductVersion = GuidConstants.ZALMEZOProductVersionGuid;
                req.CustomerEmail = item.CustomerEmail;
                req.CustomerPassword = item.CustomerPassword;
                string machineId = DeviceHelper.Instance.GetMachineId(GuidConstants.ZALMEZOProductGuid);
                req.MachineID = machineId;
                // The login result's Data is used as the token string for the license request.
                req.Token = Convert.ToString(loginResult.Data);

                var res2 = await LicenseHelper.Instance.GetLicenseInformation(req);

                if (res2.IsOk && res2.Data != null && res2.ProcessCode == "ValidData-0")
                {
                    LicenseSaveDto saveDto = new LicenseSaveDto();
                    saveDto.CustomerEmail = item.CustomerEmail;
                    saveDto.CustomerPassword = item.CustomerPassword;
                    saveDto.SelectedLicenseType = SelectedLicenseTypeEnum.Online;
                    // The package JSON is encrypted with the upper-cased product GUID before
                    // storage as LicenseData2. The customer credentials pass through
                    // AddLicenseSettings into AddOrUpdateAsync, which encrypts them.
                    var data2 = Convert.ToString(res2.Data).ToEncrypt(GuidConstants.ZALMEZOProductGuid.ToString().ToUpper());
                    var primaryLicense = machineId;

                    var addSettingsResult = await AddLicenseSettings(saveDto, null, data2, primaryLicense);
                    if (addSettingsResult.IsOk)
                    {
                        // Runs only after the settings were saved; the package is decrypted back
                        // and cached for twelve hours.
                        t_LicensePackage jsonDeSerialized = JsonHelper.Instance.DeserizalizeObject<t_LicensePackage>(data2.ToDecrypt(GuidConstants.ZALMEZOProductGuid.ToString()));
                        CachedItem<t_LicensePackage> plog = new CachedItem<t_LicensePackage>(cachePath, jsonDeSerialized, CacheDurationEnum.TwelveHours);
                    }
                }

                // Once login succeeds, the caller sees the license-information result, even when
                // it was not "ValidData-0" and nothing was saved. A failed login returns the login
                // result itself.
                loginResult = res2;

            }

            return new ResultItem(loginResult.IsOk, loginResult.Data, loginResult.Message, loginResult.StatusCode, loginResult.ProcessCode);
        }

        #endregion
    }
}
