using System;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Items;

namespace ZALMEZO.Common.ZALMEZOExtensions
{
    /// <summary>
    /// Reading and writing users and their ActiveSync devices in the directory.
    /// </summary>
    public static class DirectoryExtensions
    {
        /// <summary>
        /// The first value of the attribute, or defaultValue when it has none.
        /// </summary>
        public static object GetPropertyValueOrDefault(this DirectoryEntry entry, string propertyName, object defaultValue)
        {
            if (entry == null || string.IsNullOrEmpty(propertyName))
                return defaultValue;

            var values = entry.Properties[propertyName];
            return values != null && values.Count > 0 && values[0] != null ? values[0] : defaultValue;
        }

        public static DeviceItem ToMapDeviceObject(this DirectoryEntry device)
        {
            if (device == null)
                return null;

            return new DeviceItem
            {
                ObjectGUID = new Guid((byte[])device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])),
                Id = Convert.ToString(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceIdentity, string.Empty)),
                Model = Convert.ToString(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceModel, string.Empty)),
                Os = Convert.ToString(device.GetPropertyValueOrDefault("msExchDeviceOS", string.Empty)),
                FriendlyName = Convert.ToString(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceFriendlyName, string.Empty)),
                DeviceType = Convert.ToString(device.GetPropertyValueOrDefault("msExchDeviceType", string.Empty)),
                CreatedTime = ToDate(device.GetPropertyValueOrDefault("whenCreated", null)),
                ModifiedTime = ToDate(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ChangedDate, null)),
                FirstSyncTime = ToDate(device.GetPropertyValueOrDefault("msExchFirstSyncTime", null)),
                IsActive = Convert.ToInt32(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceState, 0)) == (int)DeviceAccessState.Allowed,
                DeviceAccessState = (DeviceAccessState)Convert.ToInt32(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceState, 0)),
                DeviceAccessStateReason = (DeviceAccessStateReason)Convert.ToInt32(device.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DeviceStateReason, 0))
            };
        }

        public static UserItem ToMapUserObject(this DirectoryEntry user)
        {
            if (user == null)
                return null;

            return new UserItem
            {
                ObjectGUID = new Guid((byte[])user.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ObjectGuid, new byte[16])),
                UserName = Convert.ToString(user.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.AccountName, string.Empty)),
                DisplayName = Convert.ToString(user.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.DisplayName, string.Empty)),
                Email = Convert.ToString(user.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.Email, string.Empty)),
                WhenChanged = ToDate(user.GetPropertyValueOrDefault(ZALMEZOConstants.Ldap.ChangedDate, null))
            };
        }

        /// <summary>
        /// The entry itself when it is a user, else the nearest user above it (a device's owner);
        /// null when there is none.
        /// </summary>
        public static DirectoryEntry FindUserRecursive(this DirectoryEntry entry)
        {
            for (var current = entry; current != null; current = current.Parent)
            {
                var classes = current.Properties[ZALMEZOConstants.Ldap.ObjectClass];
                if (classes != null && classes.Cast<object>().Any(c => string.Equals(Convert.ToString(c), "user", StringComparison.OrdinalIgnoreCase)))
                    return current;
            }
            return null;
        }

        /// <summary>
        /// Writes one attribute of the found entry; null clears it.
        /// </summary>
        public static void SetValue(this SearchResult result, string propertyName, object value)
        {
            using var entry = result.GetDirectoryEntry();
            if (value == null)
                entry.Properties[propertyName].Clear();
            else
                entry.Properties[propertyName].Value = value;
            entry.CommitChanges();
        }

        /// <summary>
        /// Puts the device id on the user's allowed list and takes it off the blocked list.
        /// </summary>
        public static ResultItem AllowDevice(this SearchResult user, string allowListProperty, string blockListProperty, string deviceId)
        {
            return user.MoveDeviceId(blockListProperty, allowListProperty, deviceId);
        }

        /// <summary>
        /// Puts the device id on the user's blocked list and takes it off the allowed list.
        /// </summary>
        public static ResultItem BlockDevice(this SearchResult user, string allowListProperty, string blockListProperty, string deviceId)
        {
            return user.MoveDeviceId(allowListProperty, blockListProperty, deviceId);
        }

        private static ResultItem MoveDeviceId(this SearchResult user, string fromProperty, string toProperty, string deviceId)
        {
            try
            {
                using var entry = user.GetDirectoryEntry();
                var from = entry.Properties[fromProperty];
                if (from.Contains(deviceId))
                    from.Remove(deviceId);
                var to = entry.Properties[toProperty];
                if (!to.Contains(deviceId))
                    to.Add(deviceId);
                entry.CommitChanges();
                return new ResultItem(true, null, string.Empty, HttpStatusCode.OK, string.Empty);
            }
            catch (Exception ex)
            {
                return new ResultItem(false, null, ex.Message, HttpStatusCode.InternalServerError, "-1");
            }
        }

        private static DateTime? ToDate(object value)
        {
            return value switch
            {
                DateTime date => date,
                string text when DateTime.TryParseExact(text, "yyyyMMddHHmmss.0Z", null, System.Globalization.DateTimeStyles.AssumeUniversal, out var parsed) => parsed,
                _ => null
            };
        }
    }
}
