/*
 * Serves log endpoints. A root-level error handler serializes the current unhandled exception and
 * writes it to the event log. Lookups and searches over stored logs go through the lookup service.
 * A logout action records a login-log entry through the log service. The lookup and search actions
 * return the ResultItem object directly; on an exception they write it to the log and return a
 * failed item holding the exception text.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.ZALMEZOExtensions;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Helpers;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using System.Diagnostics;
using System.Net;

namespace ZALMEZO.Web.Api.Controllers
{
	[Route("api/zalmezo/[controller]")]
	[ApiController]
	public class LogController : BaseController
	{
		private readonly IHttpContextAccessor httpContextAccessor;
		private readonly ILogsService<ResultItem> logService;
		private readonly ILookupService<ResultItem> lookupService;

		public LogController(IHttpContextAccessor httpContextAccessor, ILogsService<ResultItem> logService, ILookupService<ResultItem> lookupService)
			: base(httpContextAccessor)
		{
			this.httpContextAccessor = httpContextAccessor;
			this.logService = logService;
			this.lookupService = lookupService;
		}

		[AllowAnonymous]
		[ApiExplorerSettings(IgnoreApi = true)]
		[Route("/HandleExceptionError")]
		public IActionResult HandleExceptionError([FromServices] IHostEnvironment hostEnvironment)
		{
			// When no exception feature is present, the null-conditional yields null, and that
			// null is what gets serialized.
			var errorJson = Singleton<JsonHelper>.Instance.SerializeObject(HttpContext.Features.Get<IExceptionHandlerFeature>()?.Error, false);

			Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.ZALMEZOSystemError, errorJson);

			return new EmptyResult();
		}

		[Authorize]
		[HttpGet("GetLogLookups")]
		public async Task<ResultItem> GetLogLookups()
		{
			try
			{
				var resultItem = await lookupService.GetLogLookups();

				return resultItem;
			}
			catch (Exception ex)
			{
				Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.ZALMEZOSystemError, "GetLogLookups" + ex.ToString());
				return new ResultItem(false, null, ex.ToString(), HttpStatusCode.InternalServerError, "-1");
			}
		}

		[Authorize]
		[HttpPost("SearchLogManagement")]
		public async Task<ResultItem> SearchLogManagement(SearchLogManagementDto dto)
		{
			// Only the whole-hour part of the server's standard UTC offset is added, and daylight
			// saving is ignored. For example, with +05:30 both dates move forward 5 hours, not
			// 5.5.
			dto.StartDate = dto.StartDate.AddHours(TimeZoneInfo.Local.BaseUtcOffset.Hours);
			dto.EndDate = dto.EndDate.AddHours(TimeZoneInfo.Local.BaseUtcOffset.Hours);

			try
			{
				var resultItem = await lookupService.SearchLogManagement(dto);

				return resultItem;
			}
			catch (Exception ex)
			{
				Singleton<LogHelper>.Instance.WriteLog(EventLogEntryType.Error, EventLogCustomType.ZALMEZOSystemError, "SearchLogManagement" + ex.ToString());
				return new ResultItem(false, null, ex.ToString(), HttpStatusCode.InternalServerError, "-1");
			}
		}

		[Authorize]
		[HttpGet("LogOut")]
		public async Task<ResultItem> LogOut()
		{
			var entity = new ZALMEZO.Domain.Entities.t_EventLogs();
			entity.LookupGuid = LookupConstants.LoginLogs;

			// If the session has no user, the null-conditional chain stops before ToNullShow runs,
			// so UserName ends up null and that call is never made.
			entity.UserName = SessionHelper.User?.User?.SamAccountName.ToNullShow("System");
			entity.EventTitle = "Logout";
			entity.EventDescription = "Success";
			entity.IPAddress = SessionHelper.GetIp();
			entity.IsSuccess = 1;
			entity.IsEnabled = 1;
			entity.IsDeleted = 0;
			entity.CreatedAt = DateTime.UtcNow;
			entity.CreatedBy = SessionHelper.User?.User?.ObjectGuid ?? Guid.Empty;

			// Falls back to the system GUID when there is no session user or its ObjectGuid is
			// empty.
			if (entity.CreatedBy == Guid.Empty)
			{
				entity.CreatedBy = LookupConstants.SystemGuid;
			}

			var resultItem = await logService.AddEventLogDb(entity);

			return resultItem;
		}
	}
}
