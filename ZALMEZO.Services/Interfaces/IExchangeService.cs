/*
 * Declares two asynchronous checks, one taking an Exchange login item and one a service name, each
 * returning a string-typed PowerShell result.
 */
using ZALMEZO.Exchange;
using ZALMEZO.Services.Interfaces.Base;
using System.Threading.Tasks;

namespace ZALMEZO.Services.Interfaces
{
    public interface IExchangeService : IServiceBase
    {
        Task<PowerShellResultItem<string>> CheckConnectionAsync(ExchangeLoginItem exchangeLoginItem);
        Task<PowerShellResultItem<string>> CheckWindowsServiceAsync(string serviceName);
    }
}
