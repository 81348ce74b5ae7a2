/*
 * Exposes license endpoints under api/zalmezo/License, each a thin pass-through to the settings
 * service, which returns a ResultItem. Upload, information and online login requests go to the
 * service and its item is sent back. For upload and information, a false IsOk gives 400 with the
 * item as body, otherwise 200. Online login always answers 200.
 */
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Exchange.License;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZALMEZO.Web.Api.Controllers
{
	[Route("api/zalmezo/[controller]")]
	[ApiController]
	public class LicenseController : BaseController
	{
		private readonly IHttpContextAccessor httpContextAccessor;
		private readonly ISettingsService<t_SettingsDto> settingsService;

		public LicenseController(IHttpContextAccessor httpContextAccessor, ISettingsService<t_SettingsDto> settingsService)
			: base(httpContextAccessor)
		{
			this.httpContextAccessor = httpContextAccessor;
			this.settingsService = settingsService;
		}

		[Authorize]
		[HttpPost("OfflineLicenseUpload")]
		public async Task<ActionResult> OfflineLicenseUpload()
		{
			// The form is read by hand instead of bound to a parameter. Only the first file is
			// used, and if the request carries none, null is passed to the service.
			var form = await Request.ReadFormAsync();
			var file = form.Files.FirstOrDefault();
			ResultItem resultItem = await settingsService.OfflineLicenseUpload(file);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpGet("GetLicenseInformation")]
		public async Task<ActionResult> GetLicenseInformation()
		{
			ResultItem resultItem = await settingsService.GetLicenseInformation();
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[HttpPost("OnlineLicenseLogin")]
		public async Task<ActionResult> OnlineLicenseLogin(OnlineLicenseLoginCustomerRequestItemDto item)
		{
			ResultItem dataResult = await settingsService.OnlineLicenseLogin(item);

			return Ok(dataResult);
		}
	}
}
