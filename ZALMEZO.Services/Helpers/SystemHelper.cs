/*
 * Looks up an installed Windows service by exact, case-sensitive name and reports whether it
 * exists and is running, with a message matching the result.
 */
using ZALMEZO.Common.Constants;
using ZALMEZO.Exchange.Generic;
using System.Linq;
using System.ServiceProcess;

namespace ZALMEZO.Services.Helpers
{
    public class SystemHelper : Singleton<SystemHelper>
    {
        public (bool Result, string Message) IsRunningService(string serviceName)
        {
            var service = ServiceController.GetServices().FirstOrDefault(x => x.ServiceName == serviceName);
            if (service is null) return (Result: false, Message: serviceName + " service not found");
            // Only the Running status counts, so a paused or pending service is reported as not
            // running.
            bool bResult = service.Status == ServiceControllerStatus.Running;
            return (Result: bResult, Message: (bResult ? serviceName + " is running" : serviceName + " is not running"));
        }
    }
}
