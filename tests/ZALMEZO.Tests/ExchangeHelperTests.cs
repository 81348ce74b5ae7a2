/*
 * Runs ExchangeHelper against a JSON store that each test instance writes to a fresh temp file and
 * deletes in Dispose. xUnit builds a new instance per test, so every test starts from the same
 * three devices and one mailbox. Connected logs in with the stored password and keeps the session.
 * Store re-reads the file so a test can check what the helper saved. The Old and Recent timestamps
 * decide which devices count as old in the removal test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ZALMEZO.Common.Constants;
using ZALMEZO.Exchange;
using ZENRILIO.Extensions;

namespace ZALMEZO.Tests;

/// <summary>
/// ExchangeHelper against the Exchange server stand-in, on a store each test writes.
/// </summary>
public class ExchangeHelperTests : IDisposable
{
    /// <summary>
    /// The GUID in the file name gives each test instance its own store file.
    /// </summary>
    readonly string store = Path.Combine(Path.GetTempPath(), $"exchange-{Guid.NewGuid()}.json");
    const string Ayse = "corp.example/Users/ayse";
    /// <summary>
    /// The "s" format is sortable ISO 8601 with no offset or fractions, so DateTime.Parse gives
    /// back the same local time that the sync-time asserts compare against. Old is six months back
    /// and Recent two days back. They are static, so they are computed once per run.
    /// </summary>
    static readonly string Old = DateTime.Now.AddMonths(-6).ToString("s"), Recent = DateTime.Now.AddDays(-2).ToString("s");

    public ExchangeHelperTests()
    {
        // The $$ raw string keeps single braces as literal JSON and fills in only the {{...}}
        // holes. Device one has both syncs Old, device two has an Old first sync but a Recent last
        // sync, and device three is Recent on both. The mailbox lists devices one and three as
        // allowed and device two as blocked, and the removal tests check these lists.
        File.WriteAllText(store, $$"""
        { "Credentials": [ { "UserName": "admin@corp.example", "Password": "Exch-Pass1" } ],
          "Devices": [
            { "Guid": "11111111-1111-1111-1111-111111111111", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/iPhone", "DeviceId": "IPHONE1", "DeviceModel": "iPhone 15", "DeviceType": "iPhone", "DeviceUserAgent": "Apple", "DeviceAccessState": "Allowed", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Old}}", "LastSuccessSync": "{{Old}}" },
            { "Guid": "22222222-2222-2222-2222-222222222222", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/Pixel", "DeviceId": "PIXEL1", "DeviceModel": "Pixel 8", "DeviceType": "Android", "DeviceUserAgent": "Google", "DeviceAccessState": "Blocked", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Old}}", "LastSuccessSync": "{{Recent}}" },
            { "Guid": "33333333-3333-3333-3333-333333333333", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/iPad", "DeviceId": "IPAD1", "DeviceModel": "iPad Air", "DeviceType": "iPad", "DeviceUserAgent": "Apple", "DeviceAccessState": "Allowed", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Recent}}", "LastSuccessSync": "{{Recent}}" } ],
          "Mailboxes": [ { "Identity": "{{Ayse}}", "ActiveSyncAllowedDeviceIDs": [ "IPHONE1", "IPAD1" ], "ActiveSyncBlockedDeviceIDs": [ "PIXEL1" ] } ],
          "OrganizationSettings": { "DefaultAccessLevel": "Allow", "UserMailInsert": "", "AdminMailRecipients": [] } }
        """);
        // Points the helper at this instance's file through a process-wide environment variable,
        // set only once the file exists.
        Environment.SetEnvironmentVariable("ZALMEZO_EXCHANGE_STORE", store);
    }

    public void Dispose() => File.Delete(store);

    /// <summary>
    /// The password goes in encrypted under the lower-cased product GUID string as key.
    /// </summary>
    static ExchangeLoginItem Login(string password) => new ExchangeLoginItem
    {
        UserName = "admin@corp.example",
        Password = password.ToEncrypt(GuidConstants.ZALMEZOProductGuid.ToString().ToLower()),
        ExchangeUrl = "https://mail.corp.example/PowerShell/"
    };

    /// <summary>
    /// Passing true keeps the session on the helper. The first test passes false, and there session
    /// stays null.
    /// </summary>
    static ExchangeHelper Connected()
    {
        var helper = new ExchangeHelper();
        Assert.True(helper.CheckConnection(Login("Exch-Pass1"), true).IsOk);
        return helper;
    }

    JsonNode Store() => JsonNode.Parse(File.ReadAllText(store));

    [Fact]
    public void CheckConnection_AcceptsTheStoredCredential_AndRefusesAWrongPassword()
    {
        var helper = new ExchangeHelper();
        Assert.True(helper.CheckConnection(Login("Exch-Pass1"), false).IsOk);
        // With false the credential is checked but no session is kept.
        Assert.Null(helper.session);

        var refused = helper.CheckConnection(Login("wrong"), true);
        Assert.False(refused.IsOk);
        Assert.Contains("Access is denied", refused.Message);
        // No session is held here, so the helper answers with this message instead of reading
        // devices.
        Assert.Equal("session is null", helper.GetMobileDevices(null).Message);
    }

    [Fact]
    public void GetMobileDevices_ListsAll_OrThoseTheFilterAndResultSizeLeave()
    {
        var helper = Connected();

        // A null search item lists every device in the store.
        Assert.Equal(3, helper.GetMobileDevices(null).Data.Count);
        // "iP" matches the models of devices one and three. The Allowed state keeps both and
        // leaves out the blocked device two. Results follow store order.
        var filtered = helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { DeviceModel = "iP", DeviceAccessState = "Allowed" }).Data;
        Assert.Equal(new[] { "IPHONE1", "IPAD1" }, filtered.Select(x => x.DeviceId));
        Assert.Equal(DateTime.Parse(Old), filtered[0].FirstSyncTime);
        // ResultSize 1 caps the list at one device.
        Assert.Single(helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { ResultSize = 1 }).Data);
        var none = helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { DeviceId = "NOPE" });
        Assert.True(none.IsOk);
        // An empty match still counts as success, with ProcessCode -1.
        Assert.Equal(-1, none.ProcessCode);
    }

    [Fact]
    public void GetMobileDeviceStatisticsByIdentity_GivesTheDevice_OrDeviceNotFound()
    {
        var helper = Connected();

        var stats = helper.GetMobileDeviceStatisticsByIdentity(new ExchangeMobileDeviceIdentityItem { Identity = $"{Ayse}/ExchangeActiveSyncDevices/Pixel" });
        Assert.Equal(("PIXEL1", "Blocked"), (stats.Data.DeviceID, stats.Data.DeviceAccessState));
        Assert.Equal(DateTime.Parse(Recent), stats.Data.LastSuccessSync);
        // An identity that no device has gives this message instead of data.
        Assert.Equal("Device not found", helper.GetMobileDeviceStatisticsByIdentity(new ExchangeMobileDeviceIdentityItem { Identity = "nope" }).Message);
    }

    [Fact]
    public void RemoveSingleDevice_DeletesTheDevice_AndTakesItOffTheOwnersAllowedOrBlockedList()
    {
        var helper = Connected();

        Assert.True(helper.RemoveSingleDevice(new RemoveDeviceRequestItem { DeviceItem = new ExchangeDeviceItem { ObjectGUID = "11111111-1111-1111-1111-111111111111" } }).IsOk);
        Assert.True(helper.RemoveSingleDevice(new RemoveDeviceRequestItem { DeviceItem = new ExchangeDeviceItem { ObjectGUID = "22222222-2222-2222-2222-222222222222" } }).IsOk);
        // Removing the same GUID again fails because that device is already gone.
        Assert.False(helper.RemoveSingleDevice(new RemoveDeviceRequestItem { DeviceItem = new ExchangeDeviceItem { ObjectGUID = "22222222-2222-2222-2222-222222222222" } }).IsOk);

        var saved = Store();
        // Only device three is left. Both of the mailbox's ID lists also dropped the removed IDs,
        // leaving the blocked list empty.
        Assert.Equal(new[] { "IPAD1" }, saved["Devices"].AsArray().Select(x => (string)x["DeviceId"]));
        Assert.Equal(new[] { "IPAD1" }, saved["Mailboxes"][0]["ActiveSyncAllowedDeviceIDs"].AsArray().Select(x => (string)x));
        Assert.Empty(saved["Mailboxes"][0]["ActiveSyncBlockedDeviceIDs"].AsArray());
    }

    [Fact]
    public void RemoveOldDevices_RemovesOnlyDevicesWhoseSyncsAreBothOlderThanTheInterval()
    {
        var helper = Connected();

        // With Month 3, device one goes because both of its syncs are six months old. Device two
        // stays because of its recent last sync, even though its first sync is old. Device three
        // is recent on both.
        var result = helper.RemoveOldDevices(new OldDeviceRemoveIntervalItem { Month = 3 });

        Assert.True(result.IsOk, result.Message);
        Assert.Equal("1 items removed", result.Message);
        Assert.Equal(new[] { "PIXEL1", "IPAD1" }, Store()["Devices"].AsArray().Select(x => (string)x["DeviceId"]));
    }

    [Fact]
    public void ActiveSyncOrganizationSettings_AreSetAndReadBack_AndABadAccessLevelIsRefused()
    {
        var helper = Connected();

        // The recipients go in separated by semicolons and come back joined with commas, as the
        // read-back assert shows.
        var set = helper.SetActiveSyncOrganizationSettings(new ExchangeActiveSyncOrganizationSettingsItem { DefaultAccessLevel = "Quarantine", UserMailInsert = "Ask IT", AdminMailRecipients = "it@corp.example; sec@corp.example" });
        Assert.True(set.IsOk, set.Message);
        var read = helper.GetActiveSyncOrganizationSettings().Data;
        Assert.Equal(("Quarantine", "Ask IT", "it@corp.example, sec@corp.example"), (read.DefaultAccessLevel, read.UserMailInsert, read.AdminMailRecipients));

        // "Maybe" is not an accepted access level, so the set fails.
        Assert.False(helper.SetActiveSyncOrganizationSettings(new ExchangeActiveSyncOrganizationSettingsItem { DefaultAccessLevel = "Maybe", AdminMailRecipients = "" }).IsOk);
    }

    [Fact]
    public void RemoveAllSessions_ClosesTheSession()
    {
        var helper = Connected();

        Assert.True(helper.RemoveAllSessions().IsOk);
        // Removing all sessions also clears the helper's session field, so later calls get the
        // "session is null" message.
        Assert.Null(helper.session);
        Assert.Equal("session is null", helper.GetActiveSyncOrganizationSettings().Message);
    }
}
