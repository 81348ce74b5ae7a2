using ZENRILIO.Generics;
using Microsoft.Win32;
using System;

namespace ZENRILIO.Business
{
    /// <summary>
    /// Per-product settings kept under HKLM in the 64-bit view, one subkey for each product Guid.
    /// </summary>
    public class RegistryBusiness: Singleton<RegistryBusiness>
    {
        string _basePath = @"SOFTWARE\Telrilix Bilisim\Settings";

        /// <summary>
        /// Returns (true, defVal) when the value is absent; on failure it returns (false, exception
        /// text), so check IsOk before using Value.
        /// </summary>
        public (bool IsOk, string Value) GetValue(Guid productGuid, string key,string defVal=null)
        {
            try
            {
                var subPath = _basePath + "\\" + productGuid.ToString().ToUpper();
                using var regVersion = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                using var registerKey = regVersion.OpenSubKey(subPath, true);
                // CreateSubKey opens the key or creates it, so reading a setting can create an
                // empty product key; this needs write access to HKLM.
                using var sa4ScClassKey = regVersion.CreateSubKey(subPath);
                var objVal = sa4ScClassKey.GetValue(key);
                // Any stored type is converted to its string form.
                return objVal == null ? (true, defVal) : (true, Convert.ToString(objVal));
            }
            catch (Exception exp)
            {
                return (false, exp.ToString());
            }
        }

        /// <summary>
        /// Always stores a string value; on success the input comes back unchanged.
        /// </summary>
        public (bool IsOk, string Value) SetValue(Guid productGuid, string key,string val)
        {
            try
            {
                var subPath = _basePath + "\\" + productGuid.ToString().ToUpper();
                using var regVersion = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                using var registerKey = regVersion.OpenSubKey(subPath, true);
                using var sa4ScClassKey = regVersion.CreateSubKey(subPath);
                sa4ScClassKey.SetValue(key, val);
                return (true, val);
            }
            catch (Exception exp)
            {
                return (false, exp.ToString());
            }
        }
    }
}
