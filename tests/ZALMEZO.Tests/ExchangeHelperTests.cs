using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ZALMEZO.Common.Constants;
using ZALMEZO.Exchange;
using ZENRILIO.Extensions;

namespace ZALMEZO.Tests;

/// <summary>
/// ExchangeHelper against the Exchange server stand-in, on a store each test writes: the branches
/// that the Exchange jobs through the API (ExchangeApiTests) don't reach.
/// </summary>
public class ExchangeHelperTests : IDisposable
{
    readonly string store = Path.Combine(Path.GetTempPath(), $"exchange-{Guid.NewGuid()}.json");
    const string Ayse = "corp.example/Users/ayse";

    public ExchangeHelperTests()
    {
        WriteStore(store);
        Environment.SetEnvironmentVariable("ZALMEZO_EXCHANGE_STORE", store);
    }

    /// <summary>
    /// A store whose sync dates are set from today: IPHONE1 synced only long ago, PIXEL1 first long
    /// ago and last recently, IPAD1 only recently.
    /// </summary>
    internal static void WriteStore(string store)
    {
        string Old = DateTime.Now.AddMonths(-6).ToString("s"), Recent = DateTime.Now.AddDays(-2).ToString("s");
        File.WriteAllText(store, $$"""
        { "Credentials": [ { "UserName": "admin@corp.example", "Password": "Exch-Pass1" } ],
          "Devices": [
            { "Guid": "11111111-1111-1111-1111-111111111111", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/iPhone", "DeviceId": "IPHONE1", "DeviceModel": "iPhone 15", "DeviceType": "iPhone", "DeviceUserAgent": "Apple", "DeviceAccessState": "Allowed", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Old}}", "LastSuccessSync": "{{Old}}" },
            { "Guid": "22222222-2222-2222-2222-222222222222", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/Pixel", "DeviceId": "PIXEL1", "DeviceModel": "Pixel 8", "DeviceType": "Android", "DeviceUserAgent": "Google", "DeviceAccessState": "Blocked", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Old}}", "LastSuccessSync": "{{Recent}}" },
            { "Guid": "33333333-3333-3333-3333-333333333333", "Identity": "{{Ayse}}/ExchangeActiveSyncDevices/iPad", "DeviceId": "IPAD1", "DeviceModel": "iPad Air", "DeviceType": "iPad", "DeviceUserAgent": "Apple", "DeviceAccessState": "Allowed", "DeviceAccessStateReason": "Individual", "DeviceAccessControlRule": "", "UserDisplayName": "Ayse", "Status": "DeviceOk", "FirstSyncTime": "{{Recent}}", "LastSuccessSync": "{{Recent}}" } ],
          "Mailboxes": [ { "Identity": "{{Ayse}}", "ActiveSyncAllowedDeviceIDs": [ "IPHONE1", "IPAD1" ], "ActiveSyncBlockedDeviceIDs": [ "PIXEL1" ] } ],
          "OrganizationSettings": { "DefaultAccessLevel": "Allow", "UserMailInsert": "", "AdminMailRecipients": [] } }
        """);
    }

    public void Dispose() => File.Delete(store);

    static ExchangeLoginItem Login(string password) => new ExchangeLoginItem
    {
        UserName = "admin@corp.example",
        Password = password.ToEncrypt(GuidConstants.EncryptionKey),
        ExchangeUrl = "https://mail.corp.example/PowerShell/"
    };

    static ExchangeHelper Connected()
    {
        var helper = new ExchangeHelper();
        Assert.True(helper.CheckConnection(Login("Exch-Pass1"), true).IsOk);
        return helper;
    }

    JsonNode Store() => JsonNode.Parse(File.ReadAllText(store));

    [Fact]
    public void WithoutASession_EveryJobAnswersSessionIsNull_AfterACheckWithoutSessionOrRemoveAllSessions()
    {
        var helper = new ExchangeHelper();
        Assert.True(helper.CheckConnection(Login("Exch-Pass1"), false).IsOk);
        Assert.Null(helper.session);
        Assert.Equal("session is null", helper.GetMobileDevices(null).Message);

        helper = Connected();
        Assert.True(helper.RemoveAllSessions().IsOk);
        Assert.Null(helper.session);
        Assert.Equal("session is null", helper.GetActiveSyncOrganizationSettings().Message);
    }

    [Fact]
    public void GetMobileDevices_GivesNoMoreThanTheResultSize_AndProcessCodeMinusOneWhenNoneMatches()
    {
        var helper = Connected();

        Assert.Single(helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { ResultSize = 1 }).Data);
        // A device that never synced is listed too.
        var saved = Store();
        saved["Devices"][2]["FirstSyncTime"] = null;
        File.WriteAllText(store, saved.ToJsonString());
        Assert.Null(Assert.Single(helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { DeviceId = "IPAD1" }).Data).FirstSyncTime);
        var none = helper.GetMobileDevices(new ExchangeMobileDevicesSearchItem { DeviceId = "NOPE" });
        Assert.True(none.IsOk);
        Assert.Equal(-1, none.ProcessCode);
    }

    [Fact]
    public void RemoveSingleDevice_TakesAnAllowedDeviceOffTheAllowedList_AndADeviceNotFoundIsRefused()
    {
        var helper = Connected();
        var iPhone = new RemoveDeviceRequestItem { DeviceItem = new ExchangeDeviceItem { ObjectGUID = "11111111-1111-1111-1111-111111111111" } };

        Assert.True(helper.RemoveSingleDevice(iPhone).IsOk);
        Assert.Equal(new[] { "IPAD1" }, Store()["Mailboxes"][0]["ActiveSyncAllowedDeviceIDs"].AsArray().Select(x => (string)x));
        Assert.False(helper.RemoveSingleDevice(iPhone).IsOk);
        Assert.Equal("Device not found", helper.GetMobileDeviceStatisticsByIdentity(new ExchangeMobileDeviceIdentityItem { Identity = $"{Ayse}/ExchangeActiveSyncDevices/iPhone" }).Message);
    }

    [Fact]
    public void SetActiveSyncOrganizationSettings_RefusesABadAccessLevel()
    {
        var refused = Connected().SetActiveSyncOrganizationSettings(new ExchangeActiveSyncOrganizationSettingsItem { DefaultAccessLevel = "Maybe", AdminMailRecipients = "" });

        Assert.False(refused.IsOk);
        Assert.Equal("Allow", (string)Store()["OrganizationSettings"]["DefaultAccessLevel"]);
    }
}
