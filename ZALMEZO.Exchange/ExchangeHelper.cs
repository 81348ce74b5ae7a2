/*
 * Drives Exchange administration through one local PowerShell instance. It opens a remote session
 * to an Exchange endpoint, imports only the cmdlets an operation needs, and runs them to list,
 * inspect and remove mobile devices and to read or change ActiveSync organization settings. Device
 * and settings methods fail with code -1 until a session is stored, which CheckConnection with
 * setSession true does. The PowerShell instance, the session field and the cache of imported names
 * are shared by all methods, so each call clears pending commands first, and removing a session
 * empties the cache. Most failures come back as a result object carrying the exception text rather
 * than as a thrown exception.
 */
using Microsoft.PowerShell;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Text;

namespace ZALMEZO.Exchange
{
    public class ExchangeHelper : IDisposable
    {
        /// <summary>
        /// One PowerShell pipeline reused by every method. Each caller clears Commands before
        /// adding its own, because AddCommand appends and leftover commands would otherwise be
        /// chained into the next Invoke.
        /// </summary>
        readonly PowerShell powerShellInstance;
        /// <summary>
        /// Names of cmdlets already imported from the current session, checked case-insensitively
        /// by ImportSessionCommands. It is reset to empty whenever a session is removed, so the
        /// next operation imports its commands again.
        /// </summary>
        List<string> ImportedCommands;
        /// <summary>
        /// Remote Exchange session that every device and settings method needs. It is null until
        /// SetSession stores one, and only RemoveAllSessions sets it back to null.
        /// </summary>
        public PSSession session = null;
        /// <summary>
        /// Builds the local runspace from the default session state with an Unrestricted execution
        /// policy, so scripts such as the module Import-PSSession generates can load. No remote
        /// connection exists yet.
        /// </summary>
        public ExchangeHelper()
        {
            var env = InitialSessionState.CreateDefault();
            env.ExecutionPolicy = ExecutionPolicy.Unrestricted;
            powerShellInstance = PowerShell.Create(env);
            ImportedCommands = new List<string>();
        }
        /// <summary>
        /// Opens a session with the stored login to test the credentials. With setSession true the
        /// new session replaces the stored one; otherwise it is closed at once. A null login fails
        /// with code -1. On failure the session result's message and code are copied; on success
        /// the result has no data, an empty message and code 0.
        /// </summary>
        public PowerShellResultItem<string> CheckConnection(ExchangeLoginItem loginExchangeItem, bool setSession)
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            if (loginExchangeItem == null)
            {
                result.IsOk = false;
                result.ProcessCode = -1;
                result.Message = "LoginExchangeItem is null";
                return result;
            }

            // The stored password is decrypted with the key of the setting ZALMEZO_ENCRYPTION_KEY,
            // the one it is encrypted with.
            PowerShellResultItem<string> sessionResult = SetSession(loginExchangeItem.UserName, loginExchangeItem.Password.ToDecrypt(ZALMEZO.Common.Constants.GuidConstants.EncryptionKey), loginExchangeItem.ExchangeUrl, loginExchangeItem.AuthenticationType, setSession);
            if (sessionResult.IsOk)
            {
                result = new PowerShellResultItem<string>(true, null, string.Empty, 0);
            }
            else
            {
                result = new PowerShellResultItem<string>(sessionResult.IsOk, null, sessionResult.Message, sessionResult.ProcessCode);
            }
            return result;
        }
        /// <summary>
        /// Creates a remote session against the Microsoft.Exchange configuration at the given URI.
        /// A malformed URI makes the Uri constructor throw, and a refused login or an unreachable
        /// server throws because of ErrorAction Stop. The catch returns the exception text with its
        /// HResult as the code.
        /// </summary>
        private PowerShellResultItem<string> SetSession(string userName, string password, string exchangeServer, int authType, bool setSession)
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            try
            {
                // Runs New-PSSessionOption with no parameters to get an options object for
                // New-PSSession. If the cmdlet returns nothing, the cast yields null.
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("New-PSSessionOption");
                var sessionOption = powerShellInstance.Invoke().FirstOrDefault()?.BaseObject as PSSessionOption;

                // A null password makes the foreach in ConvertToSecureString throw, which lands in
                // the catch below.
                PSCredential Creds = new PSCredential(userName, ConvertToSecureString(password));

                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("New-PSSession")
                       .AddParameter("ConfigurationName", "Microsoft.Exchange")
                       .AddParameter("ConnectionUri", new Uri(exchangeServer))
                       .AddParameter("Credential", Creds)
                       .AddParameter("SessionOption", sessionOption)
                       .AddParameter("AllowRedirection", true)
                       .AddParameter("ErrorAction", "Stop");
                // Values 1 and 2 are passed unchanged as the Authentication argument, which
                // PowerShell converts to its authentication enum. Every other value, including 0,
                // sends 0.
                switch (authType)
                {
                    //Kerberos
                    case 1:
                        powerShellInstance.AddParameter("Authentication", authType);
                        break;
                    //Negotiate
                    case 2:
                        powerShellInstance.AddParameter("Authentication", authType);
                        break;
                    default:
                        powerShellInstance.AddParameter("Authentication", 0);
                        break;
                }

                // New-PSSession returns the session wrapped in a PSObject. A missing or
                // non-session result is reported as invalid credentials with code -1.
                var line = powerShellInstance.Invoke().FirstOrDefault()?.BaseObject as PSSession;
                if (line != null)
                {
                    if (setSession)
                    {
                        // The stored session is closed before it is replaced. RemoveSession also
                        // empties ImportedCommands, so the next operation imports its cmdlets from
                        // the new session.
                        if (session != null) { RemoveSession(session); }
                        session = line;
                    }
                    else
                    {
                        // With setSession false the session only proves the login works and is
                        // closed at once. This still clears ImportedCommands, so the next
                        // operation on the stored session imports its commands again.
                        RemoveSession(line);
                    }
                }
                else
                {
                    result = new PowerShellResultItem<string>(false, null, "Invalid username or password", -1);
                }
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<string>(false, null, ex.ToString(), ex.HResult);
            }
            return result;
        }
        /// <summary>
        /// Closes the given session in the local runspace. The parameter hides the field, and the
        /// field is left as it is. A failure sets IsOk false with the exception text but keeps
        /// ProcessCode 0. The import cache is emptied either way.
        /// </summary>
        public PowerShellResultItem<string> RemoveSession(PSSession session)
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            try
            {
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Remove-PSSession").AddParameter("Session", session).AddParameter("ErrorAction", "Stop").Invoke();
            }
            catch (Exception ex)
            {
                result.IsOk = false;
                result.Message = ex.ToString();
            }

            ImportedCommands = new List<string>();
            return result;
        }
        /// <summary>
        /// Pipes every session that Get-PSSession finds in this runspace into Remove-PSSession. It
        /// then clears the stored session and the import cache even if the removal failed, so a new
        /// CheckConnection is needed before further Exchange calls.
        /// </summary>
        public PowerShellResultItem<string> RemoveAllSessions()
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            try
            {
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Get-PSSession").AddCommand("Remove-PSSession").AddParameter("ErrorAction", "Stop").Invoke();
            }
            catch (Exception ex)
            {
                result.IsOk = false;
                result.Message = ex.ToString();
            }

            session = null;
            ImportedCommands = new List<string>();
            return result;
        }

        /// <summary>
        /// Removes one device found by the ObjectGUID of the request's device item. It first takes
        /// the device ID off the owning mailbox's allowed or blocked ActiveSync list, then deletes
        /// the device. Without a stored session it fails with code -1 before any command runs.
        /// </summary>
        public PowerShellResultItem<string> RemoveSingleDevice(RemoveDeviceRequestItem pDeviceItem)
        {
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            if (session == null)
            {
                result = new PowerShellResultItem<string>(false, null, "session is null", -1);
                return result;
            }

            try
            {
                string[] commandList = new string[] { "Get-MobileDevice", "Remove-MobileDevice", "Set-CASMailbox" };
                // Only names not yet in ImportedCommands are imported, so repeated calls on one
                // session do not re-run Import-PSSession.
                ImportSessionCommands(commandList);

                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Get-MobileDevice")
                    .AddParameter("Identity", pDeviceItem.DeviceItem.ObjectGUID)
                    .AddParameter("ErrorAction", "Stop");
                Collection<PSObject> PSOutput = powerShellInstance.Invoke();

                // Only the first returned device is used. An empty output leads to the not-found
                // result with code -1.
                PSObject MobileDevice = null;
                foreach (PSObject outputitem in PSOutput)
                {
                    MobileDevice = outputitem;
                    break;
                }
                if (MobileDevice != null)
                {
                    string DeviceId = Convert.ToString(MobileDevice.Properties["DeviceId"].Value);
                    string identity = Convert.ToString(MobileDevice.Properties["Identity"].Value);
                    string[] identitySplit = identity.Split('/');
                    // The mailbox identity is the device identity minus its last two
                    // slash-separated parts: 'dom/Users/User1/ExchangeActiveSyncDevices/Dev1'
                    // gives 'dom/Users/User1'. With fewer than three parts, Take gets a zero or
                    // negative count and the result is empty.
                    string user = string.Join("/", identitySplit.Take(identitySplit.Length - 2));
                    // Only the exact state text 'Allowed' selects the allowed list; every other
                    // state text targets the blocked list.
                    bool IsAllowedInASList = Convert.ToString(MobileDevice.Properties["DeviceAccessState"].Value) == "Allowed";

                    powerShellInstance.Commands.Clear();
                    powerShellInstance.AddCommand("Set-CASMailbox").AddParameter("Identity", user).AddParameter("Confirm", false).AddParameter("ErrorAction", "Stop");
                    // A hashtable with a 'remove' key tells Set-CASMailbox to drop just this ID
                    // from the multi-valued list rather than overwrite the whole list.
                    Hashtable param = new Hashtable();
                    param.Add("remove", DeviceId);

                    if (IsAllowedInASList)
                    {
                        powerShellInstance.AddParameter("ActiveSyncAllowedDeviceIDs", param);
                    }
                    else
                    {
                        powerShellInstance.AddParameter("ActiveSyncBlockedDeviceIDs", param);
                    }

                    // ErrorAction Stop makes a failed list update throw, and the device is then
                    // not removed.
                    powerShellInstance.Invoke();
                    powerShellInstance.Commands.Clear();
                    powerShellInstance.AddCommand("Remove-MobileDevice").
                        AddParameter("Identity", identity)
                        .AddParameter("Confirm", false)
                        .AddParameter("ErrorAction", "Stop");

                    powerShellInstance.Invoke();
                    // Success carries a null message, not an empty one.
                    result = new PowerShellResultItem<string>(true, null, null, 0);
                }
                else
                {
                    result = new PowerShellResultItem<string>(false, null, "Device not found!", -1);
                }
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<string>(false, null, ex.ToString(), ex.HResult);
            }
            return result;
        }
        /// <summary>
        /// Walks every mobile device and removes those whose last successful sync and first sync
        /// both lie before the cutoff. Each removal attempt is logged to a CSV file under Logs in
        /// the application's base directory. The returned message counts only successful removals;
        /// failed removals appear only in the CSV, and IsOk stays true for them.
        /// </summary>
        public PowerShellResultItem<string> RemoveOldDevices(OldDeviceRemoveIntervalItem pRemoveInterval)
        {
            StringBuilder csvContent = new StringBuilder();
            // The Logs folder is created before the session check, so it exists even when the call
            // fails for lack of a session.
            string filesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            if (!Directory.Exists(filesDir))
            {
                Directory.CreateDirectory(filesDir);
            }

            // The header fixes eight columns. Rows below fill them in this order, with IsDeleted
            // True or False and Error left empty on success.
            csvContent.AppendLine("UserIdentity,DeviceId,DeviceUserAgent,LastSuccessSync,FirstSyncTime,DeviceAccessState,IsDeleted,Error");
            PowerShellResultItem<string> result = new PowerShellResultItem<string>();
            if (session == null)
            {
                result = new PowerShellResultItem<string>(false, null, "session is null", -1);
                return result;
            }

            int deletedCount = 0;
            int errorCount = 0;

            try
            {
                string[] commandList = new string[] { "Get-MobileDevice", "Remove-MobileDevice", "Set-CASMailbox", "Get-MobileDeviceStatistics" };
                ImportSessionCommands(commandList);

                powerShellInstance.Commands.Clear();
                // ResultSize unlimited lifts the cmdlet's default result limit so every device is
                // examined.
                powerShellInstance.AddCommand("Get-MobileDevice").AddParameter("ResultSize", "unlimited");
                Collection<PSObject> PSOutput = powerShellInstance.Invoke();

                // The cutoff is now minus Month months. With Month 6, a device qualifies only if
                // both of its timestamps are more than six months old. A null interval item throws
                // here and ends in the catch.
                DateTime dtLimit = DateTime.Now.AddMonths(-1 * pRemoveInterval.Month);

                foreach (PSObject MobileDevice in PSOutput)
                {
                    string DeviceId = Convert.ToString(MobileDevice.Properties["DeviceId"].Value);
                    string identity = Convert.ToString(MobileDevice.Properties["Identity"].Value);
                    string DeviceUserAgent = Convert.ToString(MobileDevice.Properties["DeviceUserAgent"].Value);

                    string[] identitySplit = identity.Split('/');
                    // Same mailbox derivation as in RemoveSingleDevice: the last two
                    // slash-separated parts of the identity are dropped.
                    string user = string.Join("/", identitySplit.Take(identitySplit.Length - 2));

                    string DeviceAccessState = Convert.ToString(MobileDevice.Properties["DeviceAccessState"].Value);

                    bool IsAllowedInASList = DeviceAccessState == "Allowed";

                    powerShellInstance.Commands.Clear();
                    powerShellInstance.AddCommand("Get-MobileDeviceStatistics");
                    powerShellInstance.AddParameter("Identity", identity);
                    // One statistics call per device, without ErrorAction Stop. An exception from
                    // it, or from the date parsing below, leaves the whole loop through the outer
                    // catch before any log file is written.
                    Collection<PSObject> DeviceStatisticsOutput = powerShellInstance.Invoke();

                    // These times start at now and both flags start false. A flag turns true only
                    // when the matching statistic has a value, and the removal test needs both
                    // flags, so these placeholder times never reach the CSV.
                    DateTime LastSuccessSync = DateTime.Now;
                    bool IsLastSuccessSyncNull = false;
                    DateTime FirstSyncDate = DateTime.Now;
                    bool IsFirstSyncDateNull = false;

                    if (DeviceStatisticsOutput.Count() > 0)
                    {
                        PSObject DeviceStatisticsOutputItem = DeviceStatisticsOutput.FirstOrDefault();
                        object oLastSuccessSync = DeviceStatisticsOutputItem.Properties["LastSuccessSync"].Value;
                        if (oLastSuccessSync != null)
                        {
                            IsLastSuccessSyncNull = true;
                            // The value goes through its string form and is parsed back with the
                            // current culture.
                            LastSuccessSync = DateTime.Parse(Convert.ToString(oLastSuccessSync));
                        }

                        object FirstSyncTime = DeviceStatisticsOutputItem.Properties["FirstSyncTime"].Value;
                        if (FirstSyncTime != null)
                        {
                            IsFirstSyncDateNull = true;
                            FirstSyncDate = DateTime.Parse(Convert.ToString(FirstSyncTime));
                        }
                    }

                    //Cihazı sil
                    if (IsLastSuccessSyncNull && LastSuccessSync < dtLimit)
                    {
                        // Both timestamps must be present and older than the cutoff; a device
                        // missing either one is never removed.
                        if (IsFirstSyncDateNull && FirstSyncDate < dtLimit)
                        {
                            powerShellInstance.Commands.Clear();
                            // Unlike RemoveSingleDevice, this list update has no ErrorAction Stop.
                            // Its non-terminating errors do not block the removal, while a
                            // terminating one aborts the whole run.
                            powerShellInstance.AddCommand("Set-CASMailbox").AddParameter("Identity", user).AddParameter("Confirm", false);
                            Hashtable param = new Hashtable();
                            param.Add("remove", DeviceId);

                            if (IsAllowedInASList)
                            {
                                powerShellInstance.AddParameter("ActiveSyncAllowedDeviceIDs", param);
                            }
                            else
                            {
                                powerShellInstance.AddParameter("ActiveSyncBlockedDeviceIDs", param);
                            }

                            powerShellInstance.Invoke();

                            try
                            {
                                powerShellInstance.Commands.Clear();
                                // ErrorAction Stop, so a failed removal throws and is counted as an error.
                                powerShellInstance.AddCommand("Remove-MobileDevice").AddParameter("Identity", identity).AddParameter("Confirm", false).AddParameter("ErrorAction", "Stop");
                                powerShellInstance.Invoke();
                                // deletedCount counts only removals that returned without
                                // throwing.
                                deletedCount++;

                                csvContent.AppendLine(
                                string.Format(
                                    "{0},{1},{2},{3},{4},{5},True,",
                                    user,
                                    DeviceId,
                                    DeviceUserAgent,
                                    LastSuccessSync,
                                    FirstSyncDate,
                                    DeviceAccessState));
                            }
                            catch (Exception ex)
                            {
                                errorCount++;

                                csvContent.AppendLine(
                                string.Format(
                                    "{0},{1},{2},{3},{4},{5},False, \"{6}\" ",
                                    user,
                                    DeviceId,
                                    DeviceUserAgent,
                                    LastSuccessSync,
                                    FirstSyncDate,
                                    DeviceAccessState,
                                    ex.ToString().Replace("\r", " ").Replace("\n", " ")));

                            }

                            // The allow-list step below is skipped for every device picked for
                            // removal, whether the removal succeeded or not.
                            continue;
                        }
                    }

                    // A kept device whose state is 'Allowed' and that has both timestamps gets its
                    // ID added to the mailbox's allowed list through an 'add' hashtable. This runs
                    // without ErrorAction Stop.
                    if (IsAllowedInASList)
                    {
                        if (IsLastSuccessSyncNull && IsFirstSyncDateNull)
                        {
                            Hashtable param = new Hashtable();
                            param.Add("add", DeviceId);
                            powerShellInstance.Commands.Clear();
                            powerShellInstance.AddCommand("Set-CASMailbox").AddParameter("Identity", user).AddParameter("ActiveSyncAllowedDeviceIDs", param);
                            powerShellInstance.Invoke();
                        }
                    }
                }

                // The CSV is written only when at least one removal was attempted. It is named
                // Deletions_ plus the local year, two-digit month, day, hour, minute and second.
                // Two runs in the same second target the same file, and the later one overwrites
                // it.
                if (deletedCount + errorCount > 0)
                {
                    DateTime d = DateTime.Now;
                    string logFileName = $"Deletions_{d.Year}{d.Month.ToString("00")}{d.Day.ToString("00")}{d.Hour.ToString("00")}{d.Minute.ToString("00")}{d.Second.ToString("00")}.csv";
                    File.WriteAllText(Path.Combine(filesDir, logFileName), csvContent.ToString(), Encoding.UTF8);
                }

                // Only successful removals appear in this count, and errors leave IsOk true.
                result.Message = string.Format("{0} items removed", deletedCount);
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<string>(false, null, ex.ToString(), ex.HResult);
            }
            return result;
        }
        /// <summary>
        /// Lists devices, optionally narrowed by an OPATH filter built from the non-empty search
        /// fields and capped by ResultSize. Each device becomes an ExchangeMobileDeviceItem. A null
        /// search item returns the cmdlet's unfiltered output.
        /// </summary>
        public PowerShellResultItem<List<ExchangeMobileDeviceItem>> GetMobileDevices(ExchangeMobileDevicesSearchItem searchFilter)
        {
            PowerShellResultItem<List<ExchangeMobileDeviceItem>> result = new PowerShellResultItem<List<ExchangeMobileDeviceItem>>();
            if (session == null)
            {
                result = new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, null, "session is null", -1);
                return result;
            }

            try
            {
                string[] commandList = new string[] { "Get-MobileDevice" };
                ImportSessionCommands(commandList);
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Get-MobileDevice");
                if (searchFilter != null)
                {
                    // Each clause ends in ' -and ', and single quotes in values are doubled so
                    // they stay inside the quoted literal. DeviceModel uses -like with a trailing
                    // asterisk, which makes it a prefix match.
                    StringBuilder filterStr = new StringBuilder();
                    if (!string.IsNullOrEmpty(searchFilter.DeviceId))
                    {
                        filterStr.Append(" DeviceId -eq '" + searchFilter.DeviceId.Replace("'", "''") + "' -and ");
                    }

                    if (!string.IsNullOrEmpty(searchFilter.DeviceModel))
                    {
                        filterStr.Append(" DeviceModel -like '" + searchFilter.DeviceModel.Replace("'", "''") + "*' -and ");
                    }

                    if (!string.IsNullOrEmpty(searchFilter.DeviceAccessState))
                    {
                        filterStr.Append(" DeviceAccessState -eq '" + searchFilter.DeviceAccessState.Replace("'", "''") + "' -and ");
                    }

                    if (!string.IsNullOrEmpty(searchFilter.DeviceType))
                    {
                        filterStr.Append(" DeviceType -eq '" + searchFilter.DeviceType.Replace("'", "''") + "' -and ");
                    }

                    string searchStr = filterStr.ToString().Trim();
                    if (!string.IsNullOrEmpty(searchStr) && searchStr.Length > 4)
                    {
                        // Trimming leaves a trailing '-and' of four characters, which Substring
                        // drops: DeviceId abc alone gives "DeviceId -eq 'abc' ". With no field
                        // filled, the string is empty and no Filter is passed.
                        string realFilter = searchStr.Trim().Substring(0, searchStr.Length - 4);
                        powerShellInstance.AddParameter("Filter", realFilter);
                    }

                    // A ResultSize of zero or less is not passed, leaving the cmdlet's own default
                    // in place.
                    if (searchFilter.ResultSize > 0)
                    {
                        powerShellInstance.AddParameter("ResultSize", searchFilter.ResultSize);
                    }
                }

                Collection<PSObject> PSOutput = powerShellInstance.Invoke();
                List<ExchangeMobileDeviceItem> data = new List<ExchangeMobileDeviceItem>();
                foreach (PSObject MobileDevice in PSOutput)
                {
                    ExchangeMobileDeviceItem device = new ExchangeMobileDeviceItem();
                    device.DeviceId = Convert.ToString(MobileDevice.Properties["DeviceId"].Value);
                    device.DeviceModel = Convert.ToString(MobileDevice.Properties["DeviceModel"].Value);
                    device.DeviceAccessState = Convert.ToString(MobileDevice.Properties["DeviceAccessState"].Value);
                    // Parses with the current culture; a device that never synced has none.
                    device.FirstSyncTime = MobileDevice.Properties["FirstSyncTime"].Value == null ? null : DateTime.Parse(Convert.ToString(MobileDevice.Properties["FirstSyncTime"].Value));
                    device.DeviceType = Convert.ToString(MobileDevice.Properties["DeviceType"].Value);
                    device.UserDisplayName = Convert.ToString(MobileDevice.Properties["UserDisplayName"].Value);
                    device.DeviceAccessStateReason = Convert.ToString(MobileDevice.Properties["DeviceAccessStateReason"].Value);
                    device.DeviceAccessControlRule = Convert.ToString(MobileDevice.Properties["DeviceAccessControlRule"].Value);
                    device.Identity = Convert.ToString(MobileDevice.Properties["Identity"].Value);
                    data.Add(device);
                }

                result.Data = data;
                // An empty result is flagged with ProcessCode -1, while IsOk stays true and Data
                // holds the empty list.
                if (data.Count == 0) { result.ProcessCode = -1; }
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<List<ExchangeMobileDeviceItem>>(false, null, ex.ToString(), ex.HResult);
            }
            return result;
        }
        /// <summary>
        /// Reads statistics for one device identity and maps the first returned object. Each
        /// property is copied only when it exists on the object and is not null; absent ones are
        /// left unset on the item.
        /// </summary>
        public PowerShellResultItem<ExchangeMobileDeviceStatisticItem> GetMobileDeviceStatisticsByIdentity(ExchangeMobileDeviceIdentityItem pIdentityItem)
        {
            PowerShellResultItem<ExchangeMobileDeviceStatisticItem> result = new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>();
            if (session == null)
            {
                result = new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, null, "session is null", -1);
                return result;
            }

            try
            {
                string[] commandList = new string[] { "Get-MobileDeviceStatistics" };
                ImportSessionCommands(commandList);
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Get-MobileDeviceStatistics");
                powerShellInstance.AddParameter("Identity", pIdentityItem.Identity);

                Collection<PSObject> PSOutput = powerShellInstance.Invoke();
                // Only the first statistics object is used; the loop breaks after mapping it.
                foreach (PSObject statItem in PSOutput)
                {
                    ExchangeMobileDeviceStatisticItem device = new ExchangeMobileDeviceStatisticItem();
                    // Properties[name] gives null for a name the object lacks, hence this check
                    // before reading Value.
                    if (statItem.Properties["FirstSyncTime"] != null)
                    {
                        if (statItem.Properties["FirstSyncTime"].Value != null)
                        {
                            device.FirstSyncTime = DateTime.Parse(Convert.ToString(statItem.Properties["FirstSyncTime"].Value));
                        }
                    }
                    if (statItem.Properties["LastPolicyUpdateTime"] != null)
                    {
                        if (statItem.Properties["LastPolicyUpdateTime"].Value != null)
                        {
                            device.LastPolicyUpdateTime = DateTime.Parse(Convert.ToString(statItem.Properties["LastPolicyUpdateTime"].Value));
                        }
                    }
                    if (statItem.Properties["LastSyncAttemptTime"] != null)
                    {
                        if (statItem.Properties["LastSyncAttemptTime"].Value != null)
                        {
                            device.LastSyncAttemptTime = DateTime.Parse(Convert.ToString(statItem.Properties["LastSyncAttemptTime"].Value));
                        }
                    }

                    if (statItem.Properties["LastSuccessSync"] != null)
                    {
                        if (statItem.Properties["LastSuccessSync"].Value != null)
                        {
                            device.LastSuccessSync = DateTime.Parse(Convert.ToString(statItem.Properties["LastSuccessSync"].Value));
                        }
                    }

                    if (statItem.Properties["DeviceType"] != null)
                    {
                        if (statItem.Properties["DeviceType"].Value != null)
                        {
                            device.DeviceType = Convert.ToString(statItem.Properties["DeviceType"].Value);
                        }
                    }

                    if (statItem.Properties["DeviceID"] != null)
                    {
                        if (statItem.Properties["DeviceID"].Value != null)
                        {
                            device.DeviceID = Convert.ToString(statItem.Properties["DeviceID"].Value);
                        }
                    }

                    if (statItem.Properties["DeviceUserAgent"] != null)
                    {
                        if (statItem.Properties["DeviceUserAgent"].Value != null)
                        {
                            device.DeviceUserAgent = Convert.ToString(statItem.Properties["DeviceUserAgent"].Value);
                        }
                    }

                    if (statItem.Properties["DeviceModel"] != null)
                    {
                        if (statItem.Properties["DeviceModel"].Value != null)
                        {
                            device.DeviceModel = Convert.ToString(statItem.Properties["DeviceModel"].Value);
                        }
                    }

                    if (statItem.Properties["Status"] != null)
                    {
                        if (statItem.Properties["Status"].Value != null)
                        {
                            device.Status = Convert.ToString(statItem.Properties["Status"].Value);
                        }
                    }

                    if (statItem.Properties["DeviceAccessState"] != null)
                    {
                        if (statItem.Properties["DeviceAccessState"].Value != null)
                        {
                            device.DeviceAccessState = Convert.ToString(statItem.Properties["DeviceAccessState"].Value);
                        }
                    }
                    if (statItem.Properties["DeviceAccessStateReason"] != null)
                    {
                        if (statItem.Properties["DeviceAccessStateReason"].Value != null)
                        {
                            device.DeviceAccessStateReason = Convert.ToString(statItem.Properties["DeviceAccessStateReason"].Value);
                        }
                    }
                    if (statItem.Properties["DevicePolicyApplied"] != null)
                    {
                        if (statItem.Properties["DevicePolicyApplied"].Value != null)
                        {
                            device.DevicePolicyApplied = Convert.ToString(statItem.Properties["DevicePolicyApplied"].Value);
                        }
                    }
                    if (statItem.Properties["DevicePolicyApplicationStatus"] != null)
                    {
                        if (statItem.Properties["DevicePolicyApplicationStatus"].Value != null)
                        {
                            device.DevicePolicyApplicationStatus = Convert.ToString(statItem.Properties["DevicePolicyApplicationStatus"].Value);
                        }
                    }
                    if (statItem.Properties["ClientType"] != null)
                    {
                        if (statItem.Properties["ClientType"].Value != null)
                        {
                            device.ClientType = Convert.ToString(statItem.Properties["ClientType"].Value);
                        }
                    }

                    result.Data = device;
                    break;
                }
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<ExchangeMobileDeviceStatisticItem>(false, null, ex.ToString(), ex.HResult);
            }

            // This check also runs after the catch, whose result has null Data, so any exception
            // message is replaced by 'Device not found' with code -1. An empty output ends here
            // too.
            if (result.Data == null)
            {
                result.IsOk = false;
                result.Message = "Device not found";
                result.ProcessCode = -1;
            }

            return result;
        }
        /// <summary>
        /// Reads the organization's ActiveSync settings and maps the first returned object into
        /// DefaultAccessLevel, UserMailInsert and AdminMailRecipients text. If the command returns
        /// nothing, Data stays null while IsOk remains true.
        /// </summary>
        public PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem> GetActiveSyncOrganizationSettings()
        {
            PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem> result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>();
            if (session == null)
            {
                result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, "session is null", -1);
                return result;
            }
            try
            {
                string[] commandList = new string[] { "Get-ActiveSyncOrganizationSettings" };
                ImportSessionCommands(commandList);
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Get-ActiveSyncOrganizationSettings");
                var pSOutput = powerShellInstance.Invoke();
                if (pSOutput != null)
                {
                    foreach (PSObject settings in pSOutput)
                    {
                        ExchangeActiveSyncOrganizationSettingsItem item = new ExchangeActiveSyncOrganizationSettingsItem();
                        item.DefaultAccessLevel = Convert.ToString(settings.Properties["DefaultAccessLevel"].Value);
                        item.UserMailInsert = Convert.ToString(settings.Properties["UserMailInsert"].Value);
                        // Convert.ToString turns null into an empty string, so this guard leaves
                        // the item's property untouched when no recipients are set.
                        if (settings.Properties["AdminMailRecipients"].Value != null)
                            item.AdminMailRecipients = Convert.ToString(settings.Properties["AdminMailRecipients"].Value);

                        result.Data = item;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, ex.ToString(), ex.HResult);
            }
            return result;

        }
        /// <summary>
        /// Writes the three settings from the given item in one Set-ActiveSyncOrganizationSettings
        /// call with ErrorAction Stop. On success it returns the same item as Data instead of
        /// reading the settings back.
        /// </summary>
        public PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem> SetActiveSyncOrganizationSettings(ExchangeActiveSyncOrganizationSettingsItem dto)
        {
            PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem> result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>();
            if (session == null)
            {
                result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, "session is null", -1);
                return result;
            }

            try
            {
                string[] commandList = new string[] { "Set-ActiveSyncOrganizationSettings" };
                ImportSessionCommands(commandList);
                powerShellInstance.Commands.Clear();
                powerShellInstance.AddCommand("Set-ActiveSyncOrganizationSettings");
                powerShellInstance.AddParameter("UserMailInsert", dto.UserMailInsert);
                // Recipients may be separated by semicolons, commas or spaces, and empty entries
                // are dropped: 'a;b, c' becomes [a, b, c]. A null AdminMailRecipients throws here
                // and ends in the catch.
                var adminMails = dto.AdminMailRecipients.Trim().Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                powerShellInstance.AddParameter("AdminMailRecipients", adminMails);
                powerShellInstance.AddParameter("DefaultAccessLevel", dto.DefaultAccessLevel);
                powerShellInstance.AddParameter("ErrorAction", "Stop");

                powerShellInstance.Invoke();
                result.Data = dto;
            }
            catch (Exception ex)
            {
                result = new PowerShellResultItem<ExchangeActiveSyncOrganizationSettingsItem>(false, null, ex.ToString(), ex.HResult);
            }
            return result;

        }

        /// <summary>
        /// Copies the password one character at a time into the SecureString that PSCredential
        /// takes; an empty password gives an empty SecureString.
        /// </summary>
        private static SecureString ConvertToSecureString(string password)
        {
            var securePassword = new SecureString();
            foreach (char c in password) { securePassword.AppendChar(c); }
            return securePassword;
        }
        /// <summary>
        /// Imports each requested cmdlet from the stored session into the local runspace unless
        /// ImportedCommands already holds its name. AllowClobber lets the imported command replace
        /// a local one of the same name. A name is cached only after its import returns. The first
        /// failure returns code -1 and skips the remaining names, and every caller in this class
        /// ignores the returned result.
        /// </summary>
        private PowerShellResultItem<string> ImportSessionCommands(string[] commands)
        {
            foreach (var command in commands)
            {
                // The lookup ignores case: 'get-mobiledevice' matches a cached 'Get-MobileDevice'.
                string row = ImportedCommands.FirstOrDefault(x => x.ToLower() == command.ToLower());

                if (row == null)
                {
                    try
                    {
                        powerShellInstance.Commands.Clear();
                        powerShellInstance.AddCommand("Import-PSSession")
                            .AddParameter("Session", session)
                            .AddParameter("AllowClobber", true)
                            .AddParameter("CommandName", new string[] { command });
                        powerShellInstance.Invoke();
                        ImportedCommands.Add(command);
                    }
                    catch (Exception ex)
                    {
                        return new PowerShellResultItem<string>(false, string.Empty, ex.ToString(), -1);
                    }

                }
            }
            return new PowerShellResultItem<string>(true, string.Empty, string.Empty, 0);
        }
        /// <summary>
        /// Removes the stored session, then disposes the PowerShell instance; errors of the removal
        /// are swallowed so disposal never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (session != null)
                {
                    // The session field itself is not cleared here.
                    RemoveSession(session);
                }
            }
            catch { }
            powerShellInstance.Dispose();

        }
    }
}
