using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZALMEZO.Exchange.Generic;

namespace ZALMEZO.Exchange.License
{
    public class DeviceHelper : Singleton<DeviceHelper>
    {
        /// <summary>
        /// This machine's id for a product: a hash of the operating system's machine id (the host
        /// name where there is none) and the product, shown as XXXX-XXXX-XXXX-XXXX. It stays the
        /// same as long as the machine does.
        /// </summary>
        public string GetMachineId(Guid productGuid)
        {
            var machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{machine}|{productGuid:D}".ToUpperInvariant())));
            return string.Join("-", hash.Substring(0, 16).Chunk(4).Select(c => new string(c)));
        }
    }
}
