/*
 * Offers two checks: a connection test against Exchange through ExchangeHelper, allowed only for
 * the root or administrators role, and a query on whether a named Windows service is running. The
 * class has no base class and no unit of work.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Data.Constants;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Exchange;
using ZALMEZO.Services.Helpers;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services.Base;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Services
{
    public class ExchangeService :  IExchangeService
    {
        public async Task<PowerShellResultItem<string>> CheckConnectionAsync(ExchangeLoginItem exchangeLoginItem)
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            // Unauthorized callers get IsOk false and the not-authorized message rather than an
            // HTTP status.
            if (SessionHelper.User.Roles.Any(a => a.RoleGuid == ScopeConstants.RoleRoot || a.RoleGuid == ScopeConstants.RoleAdministrators) == false)
            {
                result.IsOk = false;
                result.Message = MessageConstants.YouAreNotAuthorized;
                return result;
            }


            // The helper is disposed right after the single CheckConnection call; the method has
            // no await, so it finishes synchronously.
            using (ExchangeHelper exchangeHelper = new ExchangeHelper())
            {
                result = exchangeHelper.CheckConnection(exchangeLoginItem, true);
            }

            return result;
        }

        public async Task<PowerShellResultItem<string>> CheckWindowsServiceAsync(string serviceName)
        {
            // No role check is made here; the result and message from SystemHelper are passed
            // straight through, with null data.
            var service = SystemHelper.Instance.IsRunningService(serviceName);

            return new PowerShellResultItem<string>(service.Result, null, service.Message);
        }
    }
}
