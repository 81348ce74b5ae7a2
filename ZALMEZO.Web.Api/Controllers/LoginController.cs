/*
 * Handles sign-in endpoints, each passing its request straight to the login service. Credential
 * login, SMS code submission and captcha generation are open to anonymous callers, while cache
 * removal requires an authenticated user. Login, SMS and cache removal answer 400 with the
 * ResultItem when its IsOk is false and 200 otherwise.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZALMEZO.Web.Api.Controllers
{
	[Route("api/zalmezo/[controller]")]
	[ApiController]
	public class LoginController : BaseController
	{
		private readonly IHttpContextAccessor httpContextAccessor;
		private readonly ILoginService<ResultItem> loginService;

		public LoginController(IHttpContextAccessor httpContextAccessor, ILoginService<ResultItem> loginService)
			: base(httpContextAccessor)
		{
			this.httpContextAccessor = httpContextAccessor;
			this.loginService = loginService;
		}

		[AllowAnonymous]
		[HttpPost("LoginZALMEZO")]
		public async Task<ActionResult> LoginZALMEZO(LoginRequestItem loginRequestItem)
		{
			ResultItem resultItem = await loginService.LoginZALMEZO(loginRequestItem);
			// The same ResultItem is the body in both branches, so clients read its message under
			// either status.
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[AllowAnonymous]
		[HttpPost("SmsPassZALMEZO")]
		public async Task<ActionResult> SmsPassZALMEZO(SmsPassItem smsPassItem)
		{
			ResultItem resultItem = await loginService.SmsPassZALMEZO(smsPassItem);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[AllowAnonymous]
		[HttpGet("GenerateCaptcha")]
		public async Task<IActionResult> GenerateCaptcha()
		{
			ResultItem result = await loginService.GenerateCaptcha();

			// The captcha result is serialized as JSON with the default 200 status whether or not
			// the service reports success.
			return Json(result);
		}
		
		[Authorize]
		[HttpPost("RemoveCacheZALMEZO")]
		public async Task<ActionResult> RemoveCacheZALMEZO()
		{
			ResultItem resultItem = await loginService.RemoveCacheZALMEZO();
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}
	}
}
