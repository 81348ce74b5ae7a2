/*
 * Abstract base for the API controllers: it applies API-controller conventions and a default
 * route, and stores the injected HTTP context accessor.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ZALMEZO.Web.Api.Controllers.Base
{
    [Route("api/[controller]")]
    [ApiController]
    public abstract class BaseController(IHttpContextAccessor httpContextAccessor) : Controller
    {
        public readonly IHttpContextAccessor _httpContextAccessor = httpContextAccessor;
    }
}
