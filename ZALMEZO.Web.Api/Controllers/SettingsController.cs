/*
 * Exposes HTTP endpoints for reading and changing application settings, SMS and e-mail tests,
 * Exchange connection, old-device and organization settings, release notes, the machine id and
 * cache clearing. Most actions pass their bound input to the settings service and return its
 * ResultItem as the body, with 200 when IsOk is true and 400 otherwise. The Exchange actions work
 * differently: each builds an ExchangeController from this controller's own injected services,
 * calls it directly, and turns any thrown exception into a 400 whose message is the full exception
 * text. The controller keeps no state between requests other than the injected services.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Enums;
using ZALMEZO.Data.Constants;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Dto.SMS;
using ZALMEZO.Exchange;
using ZALMEZO.Exchange.Items;
using ZALMEZO.Services;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SMS.Provider;
using SMS.Provider.Enums;
using SMS.Provider.Extentions;
using SMS.Provider.Item;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using System.Text.Json;

namespace ZALMEZO.Web.Api.Controllers
{
    /// <summary>
    /// This route replaces the base class's api/[controller], so actions resolve to
    /// api/zalmezo/Settings/&lt;name&gt;, for example api/zalmezo/Settings/TestGet. Because of
    /// [ApiController], complex parameters bind from the JSON body, and a request that fails model
    /// validation gets an automatic 400 before the action runs.
    /// </summary>
    [Route("api/zalmezo/[controller]")]
    [ApiController]
    public class SettingsController(IHttpContextAccessor httpContextAccessor, ISettingsService<t_SettingsDto> settingsService,IExchangeService exchangeService, ILogsService<ResultItem> logService, IReleaseNotesService<ResultItem> releaseNotesService) : BaseController(httpContextAccessor)
    {

        /// <summary>
        /// These copy the primary-constructor parameters into named fields. The same accessor
        /// instance also goes to the base class, so it and _httpContextAccessor refer to one
        /// object, which is later handed to each ExchangeController built below.
        /// </summary>
        private readonly IHttpContextAccessor httpContextAccessor = httpContextAccessor;
        private readonly ISettingsService<t_SettingsDto> settingsService = settingsService;
        private readonly IExchangeService exchangeService = exchangeService;
        private readonly ILogsService<ResultItem> logService = logService;
        private readonly IReleaseNotesService<ResultItem> releaseNotesService = releaseNotesService;

        /// <summary>
        /// Reads param from the query string and echoes it back. A request without param sends the
        /// text "is not set" instead, so ?param=abc yields "GET OK! Params: abc".
        /// </summary>
        [AllowAnonymous]
        [HttpGet("TestGet")]
        public async Task<ActionResult> TestGet(string param)
        {
            var result = new ResultItem(true, null, "GET OK! Params: " + (param ?? "is not set"), HttpStatusCode.OK);
            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Takes no input and returns a fixed message, which shows that POST requests reach the
        /// controller.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("TestPost")]
        public async Task<ActionResult> TestPost()
        {
            var result = new ResultItem(true, null, "POST OK!", HttpStatusCode.OK);
            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// The JSON body binds to an object, and the response echoes the string it produces when
        /// concatenated into the message.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("TestPostWithBody")]
        public async Task<ActionResult> TestPostWithBody([FromBody]object param)
        {
            var result = new ResultItem(true, null, "POST OK! Params: " + param, HttpStatusCode.OK);
            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayar ekleme
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("Add")]
        public async Task<ActionResult> Add(t_SettingsDto dto)
        {
            ResultItem result;

            // dto comes from the request body because of [ApiController]. The service's ResultItem
            // is returned unchanged; only its IsOk decides whether the status is 200 or 400.
            result = await settingsService.AddAsync(dto);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayar Güncelleme
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("Update")]
        public async Task<ActionResult> Update(t_SettingsDto dto)
        {
            ResultItem result;

            // This uses the same body binding and result mapping as Add, but calls the service's
            // update path.
            result = await settingsService.UpdateAsync(dto);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Logo Resetleme
        /// </summary>
        /// <param name="logoType"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("ResetLogo")]
        public async Task<ActionResult> ResetLogo(int logoType)
        {
            ResultItem result;

            // logoType is a plain int from the query string and is passed on without any range
            // check here, so the service alone decides which values are valid.
            result = await settingsService.ResetLogo(logoType);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayarları setting guid göre getirir
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [Authorize]
        [HttpGet("GetBySettingGuid")]
        public async Task<ActionResult> GetBySettingGuid(Guid guid)
        {
            ResultItem result;

            // The guid comes from the query string, and the service is called with two fixed true
            // flags alongside it.
            result = await settingsService.GetBySettingCrypted(guid, true, true);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        [Authorize]
        [HttpPost("GetActiveDirectoryAttributes")]
        public async Task<ActionResult> GetActiveDirectoryAttributes(Guid pDomain)
        {
            ResultItem result;

            // pDomain is a simple type, so it binds from the query string or route even though the
            // verb is POST.
            result = await settingsService.GetActiveDirectoryAttributes(pDomain);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// SmsSettingUpdate
        /// </summary>
        /// <param name="zalmeZoSmsProviderItem"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("SmsSettingUpdate")]
        public async Task<ActionResult> SmsSettingUpdate(ZALMEZOSmsProviderItem zalmeZoSmsProviderItem)
        {
            // The SMS provider item binds from the body and goes to the service unchanged; the
            // usual IsOk mapping picks 200 or 400.
            ResultItem result = await settingsService.SmsSettingUpdate(zalmeZoSmsProviderItem);
            if (!result.IsOk) return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// SmsSettingGet
        /// </summary>
        /// <returns></returns>
        [Authorize]
        [HttpPost("SmsSettingGet")]
        public async Task<ActionResult> SmsSettingGet()
        {
            // This is a POST with no parameters; the service result is mapped to 200 or 400 in the
            // same way as the other actions.
            ResultItem result = await settingsService.SmsSettingGet();
            if (!result.IsOk) return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// SmsTypeList
        /// </summary>
        /// <returns></returns>
        [Authorize]
        [HttpGet("SmsType")]
        public async Task<IActionResult> SmsType(SmsProviderEnum providerEnum)
        {
            // The provider enum binds from the query string. The input list built for it is
            // serialized to a string here, so the response body holds that serialized text rather
            // than an object for the framework to format. Task.FromResult only wraps this
            // synchronous work to fit the async signature.
            return await Task.FromResult(Ok(JsonHelper.Instance.SerializeObject(InputPropertyExtentions.ToInputList(providerEnum), false)));
        }

        /// <summary>
        /// Admin sifresi değiştirme
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("ChangeAdminPassword")]
        public async Task<ActionResult> ChangeAdminPassword(ChangeAdminPasswordItem obj)
        {
            ResultItem result;

            // The password-change item binds from the body and goes straight to the service, which
            // does all validation.
            result = await settingsService.ChangeAdminPassword(obj);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        [Authorize]
        [HttpPost("SendTestEmail")]
        public async Task<ActionResult> SendTestEmail(NotificationTestDto settings)
        {
            // The notification test settings go to the service, which sends the test e-mail; its
            // result decides 200 or 400.
            ResultItem result = await settingsService.SendTestEmail(settings);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayar test sms
        /// </summary>
        /// <param name="smsTestItem"></param>
        /// <returns></returns>
        [HttpPost("SendTestSMS")]
        public async Task<ActionResult> SendTestSMS(SmsTestItem smsTestItem)
        {
            // The provider settings object is serialized to JSON so it can travel inside
            // SMSProviderItem as text. Nothing here checks BaseSettings or smsProvider for null,
            // so a missing one throws before the service is called.
            var body = JsonHelper.Instance.SerializeObject(smsTestItem.BaseSettings.smsProvider, false);
            // The request is turned into a single-recipient send: the one test phone number
            // becomes the mobile-number list, and the provider's RequestBody becomes the message
            // content.
            var model = new SMSProviderItem()
            {
                MobileNumbers = new List<string>() { smsTestItem.PhoneNumber },
                SMSProviderJson = body,
                MessageContent = smsTestItem.BaseSettings.smsProvider.RequestBody,
                ProviderEnum = smsTestItem.BaseSettings.smsProviderEnum
            };

            // The test message text is passed separately from the model built above.
            ResultItem result = await settingsService.SendTestSMS(smsTestItem.TestMessage, model);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayarları guid göre getirir
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        [HttpGet("GetBySettings")]
        public async Task<ActionResult> GetBySettings(Guid guid)
        {
            ResultItem result;

            // This looks up settings by the query-string guid and applies the usual 200/400
            // mapping.
            result = await settingsService.GetBySettings(guid);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayarları Ekler Güncelleme
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("AddOrUpdate")]
        public async Task<ActionResult> AddOrUpdate(t_SettingsDto dto)
        {
            ResultItem result;

            // The service chooses between inserting and updating this settings row; the controller
            // only maps the result.
            result = await settingsService.AddOrUpdateAsync(dto);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Exchange ayarlarını getirir
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetExchangeSettings")]
        public async Task<ActionResult> GetExchangeSettings()
        {
            ResultItem result;

            // This takes no input and returns the Exchange settings exactly as the service reports
            // them.
            result = await settingsService.GetExchangeSettings();

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ekran ayarlarını getirir
        /// </summary>
        /// <param name="lastModifyGUID"></param>
        /// <returns></returns>
        [HttpGet("GetSecreenSettingsByGuid")]
        public async Task<ActionResult> GetSecreenSettingsByGuid(Guid? lastModifyGUID)
        {
            ResultItem result;

            // When lastModifyGUID is missing from the query, it binds to null and is still passed
            // to the service unchanged.
            result = await settingsService.GetSecreenSettingsByGuid(lastModifyGUID);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Ayarları Ekler Güncelleme EKRAN AYARLARI için
        /// </summary>
        /// <param name="screenPersonalization"></param>
        /// <returns></returns>
        [HttpPost("AddScreenPersonalizationSettings")]
        public async Task<ActionResult> AddScreenPersonalizationSettings([FromForm] ScreenPersonalizationDto screenPersonalization)
        {
            ResultItem result;

            // [FromForm] makes this action bind from posted form fields instead of the JSON body
            // that the other actions use.
            result = await settingsService.AddScreenPersonalizationSettings(screenPersonalization);

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        /// <summary>
        /// Exchange ayar bağlantı testi
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("ExchangeSettingsTestConnection")]
        public async Task<ActionResult> ExchangeSettingsTestConnection(t_SettingsDto dto)
        {
            // The call goes ahead only when the posted row is the Exchange connection settings
            // row; any other SettingsGUID gets the 400 in the else branch, and Exchange is never
            // contacted.
            if (dto.SettingsGUID == GuidConstants.ExchangeConnectionSettingsGuid)
            {
                try
                {
                    // ExchangeController is created directly here, not through routing. It reuses
                    // this controller's accessor and services, and its method is awaited like an
                    // ordinary call.
                    var exchangeController = new ExchangeController(httpContextAccessor, exchangeService, settingsService, logService);
                    // The row's JSON field carries the login data. If deserialization fails, the
                    // exception lands in the catch below and becomes a 400.
                    ExchangeLoginItem exchangeLoginItem = JsonHelper.Instance.DeserizalizeObject<ExchangeLoginItem>(dto.JSON);
                    var resultData = await exchangeController.CheckConnection(exchangeLoginItem);
                    // The check's result is returned as 200 whatever its content; only a thrown
                    // exception gives 400.
                    return Ok(resultData);
                }
                catch (Exception ex)
                {
                    // The result starts with defaults, and then every field is overwritten, so the
                    // body carries IsOk false, the exception's full ToString text and a 400 status
                    // code.
                    ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                    result.IsOk = false;
                    result.Message = ex.ToString();
                    result.StatusCode = HttpStatusCode.BadRequest;
                    return BadRequest(result);
                }
            }
            else
            {
                // A mismatched guid is answered with a fixed message and 400, built the same way
                // as in the catch block.
                ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                result.IsOk = false;
                result.Message = "Invalid settings guid";
                result.StatusCode = HttpStatusCode.BadRequest;
                return BadRequest(result);
            }
        }

        /// <summary>
        /// Eski cihaz silme
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("ExchangeSettingsOldDeviceDeleteApply")]
        public async Task<ActionResult> ExchangeSettingsOldDeviceDeleteApply(t_SettingsDto dto)
        {
            // The same guard applies here, but against the delete-old-devices settings row; any
            // other guid gets 400.
            if (dto.SettingsGUID == GuidConstants.ExchangeDeleteOldDevicesSettingsGuid)
            {
                try
                {
                    var exchangeController = new ExchangeController(httpContextAccessor, exchangeService, settingsService, logService);
                    // For this row the JSON field holds the removal interval, which is
                    // deserialized and handed to RemoveOldDevices.
                    OldDeviceRemoveIntervalItem intervalItem = JsonHelper.Instance.DeserizalizeObject<OldDeviceRemoveIntervalItem>(dto.JSON);
                    var resultData = await exchangeController.RemoveOldDevices(intervalItem);
                    // As with the connection test, whatever RemoveOldDevices returns is sent as
                    // 200.
                    return Ok(resultData);
                }
                catch (Exception ex)
                {
                    ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                    result.IsOk = false;
                    result.Message = ex.ToString();
                    result.StatusCode = HttpStatusCode.BadRequest;
                    return BadRequest(result);
                }
            }
            else
            {
                ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                result.IsOk = false;
                result.Message = "Invalid settings guid";
                result.StatusCode = HttpStatusCode.BadRequest;
                return BadRequest(result);
            }


        }

        /// <summary>
        /// Get Active Organization Settings
        /// </summary>
        /// <returns></returns>
        [Authorize]
        [HttpGet("ExchangeSettingsGetActiveOrganization")]
        public async Task<ActionResult> ExchangeSettingsGetActiveOrganization()
        {
            try
            {
                // There is no input and no guid check here; the current organization settings are
                // read through a hand-built ExchangeController.
                var exchangeController = new ExchangeController(httpContextAccessor, exchangeService, settingsService, logService);

                var resultData = await exchangeController.GetActiveSyncOrganizationSettings();
                return Ok(resultData);
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while building the controller, becomes a 400
                // whose message is the exception text.
                ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                result.IsOk = false;
                result.Message = ex.ToString();
                result.StatusCode = HttpStatusCode.BadRequest;
                return BadRequest(result);
            }
        }

        /// <summary>
        /// Set Active Organization Settings
        /// </summary>
        /// <param name="pSettingsItem"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("ExchangeSettingsGetActiveOrganizationApply")]
        public async Task<ActionResult> ExchangeSettingsGetActiveOrganizationApply(ExchangeActiveSyncOrganizationSettingsDto pSettingsItem)
        {
            try
            {
                var exchangeController = new ExchangeController(httpContextAccessor, exchangeService, settingsService, logService);
                var settingsItem = new ExchangeActiveSyncOrganizationSettingsItem();

                // The DTO fields are copied into the Exchange item. The recipients string is
                // stored as received, untrimmed, and the loop below only validates it.
                settingsItem.DefaultAccessLevel = pSettingsItem.DeviceAccessLevel;
                settingsItem.UserMailInsert = pSettingsItem.Message;
                settingsItem.AdminMailRecipients = pSettingsItem.AdminMailRecipients;

                string[] pAdminMailRecipients = pSettingsItem.AdminMailRecipients.Trim().Split(new char[] { ';', ',', ' ' });
                foreach (var recipientText in pAdminMailRecipients)
                {
                    var recipient = recipientText.Trim();
                    // Entries that are empty after trimming are skipped; any other entry must pass
                    // IsValidEmail.
                    if (!recipient.IsNullOrEmpty() && !recipient.IsValidEmail())
                    {
                        var result = new ResultItem(false, null, "Invalid Email Data");
                        result.StatusCode = HttpStatusCode.BadRequest;
                        // One bad address stops the request before Exchange is called. The reply
                        // is HTTP 200, with IsOk false and StatusCode BadRequest inside the body.
                        return Ok(result);
                    }
                }

                // The settings are written only after every recipient entry has passed validation.
                var pResultData = await exchangeController.SetActiveSyncOrganizationSettings(settingsItem);
                if (pResultData.IsOk)
                {
                    // On success the service message is replaced with the shared success text; a
                    // failed result keeps its own message.
                    pResultData.Message = MessageConstants.Success;
                }
                return Ok(pResultData);
            }
            catch (Exception ex)
            {
                ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                result.IsOk = false;
                result.Message = ex.ToString();
                result.StatusCode = HttpStatusCode.BadRequest;
                return BadRequest(result);
            }
        }

        /// <summary>
        /// guncelleme notlari
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [Authorize]
        [HttpPost("GetReleaseNotes")]
        public async Task<ActionResult> GetReleaseNotes(ReleaseNotesRequestDto dto)
        {
            try
            {
                // The requested version, culture and all-versions flag go to the release-notes
                // service. Its result is returned as 200 even when IsOk is false.
                ResultItem pResultData = await releaseNotesService.GetReleaseNotes(dto.Version, dto.CultureName, dto.UseAllVersion);
                return Ok(pResultData);
            }
            catch (Exception ex)
            {
                // Only an exception here turns into a 400, which carries the exception text.
                ResultItem result = new ResultItem(true, null, "", HttpStatusCode.OK, "");
                result.IsOk = false;
                result.Message = ex.ToString();
                result.StatusCode = HttpStatusCode.BadRequest;
                return BadRequest(result);
            }

        }

        /// <summary>
        /// Makine kimliğini getirir
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetMachineId")]
        public async Task<ActionResult> GetMachineId()
        {
            ResultItem result;

            // This returns the service's machine id result, mapped to 200 or 400 by IsOk.
            result = await settingsService.GetMachineId();

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }

        [HttpGet("ClearAllCache")]
        public async Task<ActionResult> ClearAllCache()
        {
            ResultItem result;

            // This is a GET that asks the service to clear every cache it manages; the result is
            // mapped by IsOk like the others.
            result = await settingsService.ClearAllCache();

            if (!result.IsOk)
                return BadRequest(result);
            return Ok(result);
        }
    }
}
