/*
 * Provides report endpoints backed by the report service: uploading a report file, listing report
 * lookups, reading a report's parameters and rendering a report into a view. A second post runs
 * the same rendering call but answers with the ResultItem instead of a view. Most actions map IsOk
 * false to 400 and true to 200, with the item as body.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.FastReport.RequestItem;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace ZALMEZO.Web.Api.Controllers
{
	[Route("api/zalmezo/[controller]")]
	[ApiController]
	public class ReportController : BaseController
	{
		private readonly IHttpContextAccessor httpContextAccessor;
		private readonly IReportService<ResultItem> reportService;

		public ReportController(IHttpContextAccessor httpContextAccessor, IReportService<ResultItem> reportService, IConfiguration config)
			: base(httpContextAccessor)
		{
			this.reportService = reportService;
		}

		[Authorize]
		[HttpPost("AddReport")]
		public async Task<ActionResult> AddReport(IFormFile reportWithFormFileDto)
		{
			ResultItem resultItem = await reportService.AddReportAsync(reportWithFormFileDto);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpGet("GetAllReportLookup")]
		public async Task<ActionResult> GetAllReportLookup()
		{
			ResultItem resultItem = await reportService.GetAllReportLookup();
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpGet("GetReportParametersByGuid")]
		public async Task<ActionResult> GetReportParametersByGuid(string reportGuid)
		{
			ResultItem resultItem = await reportService.GetReportParametersByGuid(reportGuid);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[HttpPost("ShowReportByGuid")]
		public async Task<ActionResult> ShowReportByGuid([FromForm] FRRequestItem fRRequestItem)
		{
			ResultItem resultItem = await reportService.ShowReportByGuid(fRRequestItem);

			if (resultItem.IsOk)
			{
				// The rendered report object reaches the view through ViewBag, and View() resolves
				// the view by the action's name.
				ViewBag.WebReport = resultItem.Data;
				return View();
			}

			// On failure only the message string is returned as the 400 body, not the whole
			// ResultItem.
			return BadRequest(resultItem.Message);
		}

		[HttpPost("SendReportEmail")]
		public async Task<ActionResult> SendReportEmail(FRRequestItem fRRequestItem)
		{
			// Calls the same ShowReportByGuid service method as the view action, but returns the
			// ResultItem itself as the response body.
			ResultItem resultItem = await reportService.ShowReportByGuid(fRRequestItem);
			return resultItem.IsOk ? Ok(resultItem) : BadRequest(resultItem);
		}
	}
}
