using ZENRILIO.Constants;
using ZENRILIO.Extensions;
using ZENRILIO.Generics;
using ZENRILIO.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using ZENRILIO.Items;
using ZENRILIO.Enums;

namespace ZENRILIO.Base
{
    /// <summary>
    /// Process-wide state for the wizard, reached through Singleton&lt;Shared&gt;; ZENRILIOSettings is
    /// static and has to be assigned before RefreshAdUsersOrGroups runs.
    /// </summary>
    public class Shared : Singleton<Shared>
    {
        public static ZENRILIOSettingsItem ZENRILIOSettings;
        public List<LdapItem> AdUsersOrGroups { get; set; }
        public bool IsInstalling { get; set; }
        public bool HasFinished { get; set; }
        public bool HasError { get; set; }

        public Shared()
        {
            // Stays null until the first refresh, so callers can tell "never loaded" apart from
            // "loaded, no results".
            AdUsersOrGroups = null;
        }

        /// <summary>
        /// Replaces the list with users followed by groups, both narrowed by the same filter.
        /// </summary>
        public void RefreshAdUsersOrGroups(string filter)
        {
            var users = Singleton<LdapHelper>.Instance.GetAllUsers(ZENRILIOSettings.ActiveDirectorySettings, filter);
            var groups = Singleton<LdapHelper>.Instance.GetAllGroups(ZENRILIOSettings.ActiveDirectorySettings, filter);

            // A fresh list is built rather than the old one cleared, so a reader holding the
            // previous list keeps a stable snapshot.
            AdUsersOrGroups = new List<LdapItem>();
            AdUsersOrGroups.AddRange(users);
            AdUsersOrGroups.AddRange(groups);
        }

        /// <summary>
        /// Never throws: a missing or unreadable file yields a default BaseSettingsItem.
        /// </summary>
        public ZENRILIO.Items.BaseSettingsItem GetBaseSettings()
        {
            var path = FileConstants.BaseSettingsFileName.ToAttachPath(PathConstants.AppPath);
            if (Extensions.FileExtensions.IsExists(path))
            {
                try
                {
                    var text = Singleton<FileHelper>.Instance.ReadAllText(path);
                    var settings = Singleton<JsonHelper>.Instance.DeserizalizeObject<Items.BaseSettingsItem>(text);
                    // AppName falls back to SiteName when it is empty.
                    if (settings.AppName.IsNullOrEmpty())
                        settings.AppName = settings.SiteName;
                    return settings;
                }
                catch { }
            }
            return new Items.BaseSettingsItem();
        }

        /// <summary>
        /// Reads every entry under the Uninstall key for one registry view; id counts from 1 within
        /// each call, so ids repeat across the 32-bit and 64-bit lists.
        /// </summary>
        List<RegUninstallItem> GetRegistryUninstallKeys(RegistryView registryOsType)
        {
            var retVal = new List<RegUninstallItem>();
            var props = typeof(RegUninstallItem).GetProperties();

            var basePath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            using var localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryOsType);
            using var uninstallKey = localMachineKey.OpenSubKey(basePath);
            var uninstallKeys = uninstallKey.GetSubKeyNames();
            var id = 0;
            foreach (var uninstallKeyName in uninstallKeys)
            {
                // Opens a new base key for each entry; a missing entry makes subkey null and
                // throws, which the caller catches.
                using var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, registryOsType);
                using var subkey = baseKey.OpenSubKey($"{basePath}\\{uninstallKeyName}");
                var regitem = new RegUninstallItem();
                id++;
                foreach (var prop in props)
                {
                    // These three properties are filled from the enumeration itself, not from
                    // registry values.
                    var propname = prop.Name.ToLowerEng();
                    switch (propname)
                    {
                        case "id":
                            prop.SetValue(regitem, id);
                            continue;
                        case "osx":
                            prop.SetValue(regitem, registryOsType.ToString());
                            continue;
                        case "keyname":
                            prop.SetValue(regitem, uninstallKeyName);
                            continue;
                    }
                    var propval = subkey.GetValue(prop.Name);
                    if (!propval.IsNull())
                    {
                        // Registry values are assigned unconverted, so a type mismatch with the
                        // property throws.
                        prop.SetValue(regitem, propval);
                    }
                }
                retVal.Add(regitem);
            }
            return retVal;
        }

        /// <summary>
        /// Terms separated by spaces, all required: "word" matches a whole word exactly, "word%" a
        /// prefix, "%word" a suffix, "%word%" a substring, and "~word" excludes; all of them ignore
        /// case.
        /// </summary>
        bool IsMatch(string displayName, string searchText)
        {
            #region Arama Tipi ve Mantığı

            if (displayName.IsNullOrEmpty()) return false;
            if (searchText.IsNullOrEmpty()) return true;
            var searchTerms = searchText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var regulars = searchTerms.Where(x => !x.Contains("%") && !x.Contains("~"));
            var startWiths = searchTerms.Where(x => !x.StartsWith("%") && x.EndsWith("%")).Select(x => x.TrimEnd(new char[] { '%' }));
            var endWiths = searchTerms.Where(x => x.StartsWith("%") && !x.EndsWith("%")).Select(x => x.TrimStart(new char[] { '%' }));
            var contains = searchTerms.Where(x => x.StartsWith("%") && x.EndsWith("%")).Select(x => x.TrimStart(new char[] { '%' }).TrimEnd(new char[] { '%' }));
            var notcontains = searchTerms.Where(x => x.StartsWith("~")).Select(x => x.TrimStart(new char[] { '~' }));
            var displayNameArr = displayName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var retReg = true;
            if (regulars.Count() > 0)
            {
                // Compares the term count with the number of matching words, so "Foo Bar" matches
                // "Foo Bar Baz", but a repeated word can tip the count.
                retReg = regulars.Count() == displayNameArr.Count(a => regulars.Any(b => a.ToLowerEng() == b.ToLowerEng()));
            }
            var retStart = true;
            if (startWiths.Count() > 0)
            {
                retStart = startWiths.Count() == displayNameArr.Count(a => startWiths.Any(b => a.ToLowerEng().StartsWith(b.ToLowerEng())));
            }
            var retEnd = true;
            if (endWiths.Count() > 0)
            {
                retEnd = endWiths.Count() == displayNameArr.Count(a => endWiths.Any(b => a.ToLowerEng().EndsWith(b.ToLowerEng())));
            }
            var retContains = true;
            if (contains.Count() > 0)
            {
                retContains = contains.Count() == displayNameArr.Count(a => contains.Any(b => a.ToLowerEng().IndexOf(b.ToLowerEng()) > -1));
            }
            var retNotContains = true;
            if (notcontains.Count() > 0)
            {
                // Checks whether a display-name word starts with the excluded term, as "word%" does.
                retNotContains = notcontains.Count(a => displayNameArr.Any(b => b.ToLowerEng().StartsWith(a.ToLowerEng()))) == 0;
            }
            return retReg && retStart && retEnd && retContains && retNotContains;

            #endregion
        }

        /// <summary>
        /// Searches both registry views and returns the entry with the lowest computed version; any
        /// exception is logged and reported as not found.
        /// </summary>
        public (bool found, RegUninstallItem item) IsFoundOnRegUninstall(string searchText)
        {
            try
            {
                var items = new List<RegUninstallItem>();

                items.AddRange(this.GetRegistryUninstallKeys(RegistryView.Registry32));
                items.AddRange(this.GetRegistryUninstallKeys(RegistryView.Registry64));

                var filtereds = new List<RegUninstallItem>();

                // Collapses doubled "%" and spaces so the terms split cleanly; a blank search
                // matches every entry.
                searchText = searchText.TrimDoubleChar("%").TrimDoubleSpace(" ").Trim();
                if (searchText.IsNullOrEmpty())
                {
                    filtereds.AddRange(items);
                }
                else
                {
                    foreach (var item in items)
                    {
                        if (this.IsMatch(item.DisplayName, searchText))
                        {
                            filtereds.Add(item);
                        }
                    }
                }


                if (filtereds.Count > 0)
                {
                    for (int i = 0; i < filtereds.Count; i++)
                    {
                        // Padding guarantees at least four parts even when DisplayVersion is empty
                        // or short.
                        var versionParts = (filtereds[i].DisplayVersion + ".0.0.0.0").Replace("..", ".").TrimInLine().Trim().Split('.');
                        // Each part weighs more than the largest value a version part can hold
                        // (65535), so no part spills into the one above it.
                        var ms = 100000L;
                        var crc = versionParts[0].ToLongDef() * ms * ms * ms + versionParts[1].ToLongDef() * ms * ms + versionParts[2].ToLongDef() * ms + versionParts[3].ToLongDef();
                        filtereds[i].VersionCRC = crc;
                    }
                    // Ascending order, so FirstOrDefault picks the oldest version.
                    filtereds = filtereds.OrderBy(x => x.VersionCRC).ToList();

                    return (true, filtereds.FirstOrDefault());
                }
                else
                {
                    return (false, null);
                }
            }
            catch (Exception ex1)
            {
                Singleton<LogHelper>.Instance.ToCMLog(null, false, CMTraceLogTypeEnum.Log, ex1.Message, "IsFoundOnRegUninstall", LogSeverityEnum.Error);
                return (false, null);
            }
        }
    }
}
