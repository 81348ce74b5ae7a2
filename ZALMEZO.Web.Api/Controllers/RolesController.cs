/*
 * Lists role names for authenticated callers by asking the roles service, answering 400 with the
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
	public class RolesController : BaseController
	{
		private readonly IHttpContextAccessor httpContextAccessor;
		private readonly IRolesService<ZALMEZO.Domain.Dto.t_RolesDto> rolesService;

		public RolesController(IHttpContextAccessor httpContextAccessor, IRolesService<ZALMEZO.Domain.Dto.t_RolesDto> rolesService)
			: base(httpContextAccessor)
		{
			this.httpContextAccessor = httpContextAccessor;
			this.rolesService = rolesService;
		}

		[Authorize]
		[HttpGet("GetAll")]
		public async Task<ActionResult> GetAll()
		{
			// The GetAll route maps to UIGetAllRolesName; the service decides what the returned
			// role items contain.
			ResultItem resultItem = await rolesService.UIGetAllRolesName();
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}
	}
}
