/*
 * Manages role maps: reading the maps of one role, searching users and groups by domain, deleting
 * maps by id, adding a user together with its role map, and listing OUs with a filter. Every
 * action forwards its argument unchanged to the role map service. A false IsOk gives 400 with the
 * ResultItem as body; otherwise the answer is 200.
 */
using ZALMEZO.Common.Items;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Web.Api.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZALMEZO.Web.Api.Controllers
{
	[Route("api/zalmezo/[controller]")]
	[ApiController]
	public class RolesMapController : BaseController
	{
		private IHttpContextAccessor httpContextAccessor;
		private IRolesMapService<t_RolesMapDto> rolesMapService;

		public RolesMapController(IHttpContextAccessor httpContextAccessor, IRolesMapService<t_RolesMapDto> rolesMapService)
			: base(httpContextAccessor)
		{
			this.httpContextAccessor = httpContextAccessor;
			this.rolesMapService = rolesMapService;
		}

		[Authorize]
		[HttpGet("GetRoleMapsByRoleGuid")]
		public async Task<ActionResult> GetRoleMapsByRoleGuid(string roleGuid)
		{
			// roleGuid arrives as a query string value and is passed on as a string, unparsed.
			ResultItem resultItem = await rolesMapService.GetRoleMapsByRoleGuid(roleGuid);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpPost("GetUsersByDomain")]
		public async Task<ActionResult> GetUsersByDomain(AdGetUsersAndGroupsByDomainItem searchItem)
		{
			// The route is named for users, but it calls GetUsersAndGroupsByDomain on the service.
			ResultItem resultItem = await rolesMapService.GetUsersAndGroupsByDomain(searchItem);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpPost("DeleteAll")]
		public async Task<ActionResult> DeleteAll(long[] arr)
		{
			ResultItem resultItem = await rolesMapService.DeleteAll(arr);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[Authorize]
		[HttpPost("AddUserAndRoleMap")]
		public async Task<ActionResult> AddUserAndRoleMap(RoleMapAndUserItem item)
		{
			ResultItem resultItem = await rolesMapService.AddUserAndRoleMap(item);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}

		[HttpPost("GetOUList")]
		public async Task<ActionResult> GetOUList(string filter)
		{
			// filter is a simple string, so despite the POST verb it is bound from the query
			// string, not the body.
			ResultItem resultItem = await rolesMapService.GetOUList(filter);
			return !resultItem.IsOk ? (ActionResult)BadRequest(resultItem) : (ActionResult)Ok(resultItem);
		}
	}
}
