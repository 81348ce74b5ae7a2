using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Services;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// The built Windows service started as the program starts (Main, ServiceBase.Run of the service
/// control stand-in, OnStart's pipe server), with its own TMPDIR, services folder and Exchange
/// store. This test process takes the same TMPDIR and services folder, so the API finds its pipe
/// and its record there.
/// </summary>
public class WindowsServiceFixture : IDisposable
{
    readonly string folder = Directory.CreateTempSubdirectory("zalmezo-exchange-service-").FullName;
    Process service;

    public WindowsServiceFixture()
    {
        Environment.SetEnvironmentVariable("TMPDIR", folder);
        Environment.SetEnvironmentVariable("ZALMEZO_SERVICES_DIR", folder);
        Start();
    }

    public string Store => Path.Combine(folder, "exchange-store.json");

    /// <summary>
    /// Starts the service and waits for the record that ServiceBase.Run writes after OnStart.
    /// </summary>
    public void Start()
    {
        var record = Path.Combine(folder, "Service1.service");
        File.Delete(record);
        var start = new ProcessStartInfo("dotnet", "ZALMEZO.WindowsService.dll") { WorkingDirectory = ServiceScheduleTests.ServiceBuild };
        start.Environment["ZALMEZO_EXCHANGE_STORE"] = Store;
        service = Process.Start(start);
        for (var waited = 0; !File.Exists(record); waited += 100)
        {
            Assert.False(service.HasExited || waited > 60000, "The Windows service did not start");
            Thread.Sleep(100);
        }
    }

    public void Stop()
    {
        service.Kill(true);
        service.WaitForExit();
    }

    public void Dispose() => Stop();
}

/// <summary>
/// The Exchange jobs over HTTP through the real Program, over the pipe to the real Windows service,
/// with the Exchange server stand-in behind it on a store each test writes.
/// </summary>
[Collection("api")]
public class ExchangeApiTests : IClassFixture<WindowsServiceFixture>
{
    readonly ApiFixture api;
    readonly WindowsServiceFixture service;

    public ExchangeApiTests(ApiFixture api, WindowsServiceFixture service)
    {
        this.api = api;
        this.service = service;
        ExchangeHelperTests.WriteStore(service.Store);
    }

    async Task<HttpClient> Root()
    {
        var root = await api.RootClient();
        await root.PostAsJsonAsync("api/zalmezo/Settings/AddOrUpdate", new { settingsGUID = GuidConstants.ExchangeConnectionSettingsGuid, settingsName = "x", groupType = 3, isEnabled = 1, createdAt = DateTime.Now,
            json = JsonSerializer.Serialize(new { UserName = "admin@corp.example", Password = "Exch-Pass1", ExchangeUrl = "https://mail.corp.example/PowerShell/", AuthenticationType = 1 }) });
        return root;
    }



    static bool IsOk(JsonElement result) => result.GetProperty("isOk").GetBoolean();

    JsonElement Store() => JsonDocument.Parse(File.ReadAllText(service.Store)).RootElement;

    [Fact]
    public async Task CheckConnection_AcceptsTheStoresCredential_AndRefusesAnother_BothLogged()
    {
        var root = await Root();

        Assert.True(IsOk(await Post(root, "Exchange/CheckConnection", new { userName = "admin@corp.example", password = "Exch-Pass1", exchangeUrl = "https://mail.corp.example/PowerShell/" })));
        Assert.False(IsOk(await Post(root, "Exchange/CheckConnection", new { userName = "admin@corp.example", password = "wrong", exchangeUrl = "https://mail.corp.example/PowerShell/" })));
        var logs = await Post(root, "Log/SearchLogManagement", new { lookupGuid = LookupConstants.EventLogs, startDate = DateTime.Today, endDate = DateTime.Today });
        Assert.Contains(logs.GetProperty("data").EnumerateArray(), x => x.GetProperty("eventTitle").GetString() == "Connection Test");
    }

    [Fact]
    public async Task OrganizationSettings_AreSetAndReadThroughBothControllers_AndABadAddressIsRefused()
    {
        var root = await Root();

        Assert.True(IsOk(await Post(root, "Exchange/SetActiveSyncOrganizationSettings", new { defaultAccessLevel = "Quarantine", userMailInsert = "Ask IT", adminMailRecipients = "it@corp.example" })));
        Assert.Equal("Quarantine", (await Get(root, "Exchange/GetActiveSyncOrganizationSettings")).GetProperty("data").GetProperty("defaultAccessLevel").GetString());
        Assert.True(IsOk(await Post(root, "Settings/ExchangeSettingsGetActiveOrganizationApply", new { deviceAccessLevel = "Block", message = "No", adminMailRecipients = "sec@corp.example" })));
        Assert.Equal("sec@corp.example", (await Get(root, "Settings/ExchangeSettingsGetActiveOrganization")).GetProperty("data").GetProperty("adminMailRecipients").GetString());

        Assert.False(IsOk(await Post(await api.RoleClient(ScopeConstants.RoleHelpDeskOperator), "Exchange/SetActiveSyncOrganizationSettings", new { defaultAccessLevel = "Allow", userMailInsert = "", adminMailRecipients = "it@corp.example" })));
        var refused = await Post(root, "Settings/ExchangeSettingsGetActiveOrganizationApply", new { deviceAccessLevel = "Allow", message = "", adminMailRecipients = "not-an-address" });
        Assert.Equal("Invalid Email Data", refused.GetProperty("message").GetString());
        Assert.Equal("Block", Store().GetProperty("OrganizationSettings").GetProperty("DefaultAccessLevel").GetString());
    }

    [Fact]
    public async Task GetDevices_ListsTheDevicesTheFilterLeaves()
    {
        var devices = await Post(await Root(), "Exchange/GetDevices", new { deviceModel = "iP", deviceAccessState = "Allowed" });

        Assert.Equal(new[] { "IPHONE1", "IPAD1" }, devices.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("deviceId").GetString()));
    }

    [Fact]
    public async Task GetMobileDeviceStatisticsByIdentity_GivesTheDevicesStatistics()
    {
        var stats = await Post(await Root(), "Exchange/GetMobileDeviceStatisticsByIdentity", new { identity = "corp.example/Users/ayse/ExchangeActiveSyncDevices/Pixel" });

        Assert.Equal("PIXEL1", stats.GetProperty("data").GetProperty("deviceID").GetString());
    }

    [Fact]
    public async Task RemoveAllSessions_Answers()
    {
        Assert.True(IsOk(await Get(await Root(), "Exchange/RemoveAllSessions")));
    }

    [Fact]
    public async Task RemoveSingleDevice_ByAnAdministrator_DeletesTheDevice()
    {
        await Root();
        var admin = new LoginUserGroupItem();
        admin.User.SamAccountName = "admin";
        admin.Roles.Add(new RoleGuidItem { RoleGuid = ScopeConstants.RoleAdministrators });
        var client = api.Client();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await new TokenService().GetTokenAsync(admin)).TokenHandler);

        Assert.True(IsOk(await Post(client, "Exchange/RemoveSingleDevice", new { objectGUID = "22222222-2222-2222-2222-222222222222" })));
        var saved = Store();
        Assert.DoesNotContain(saved.GetProperty("Devices").EnumerateArray(), x => x.GetProperty("DeviceId").GetString() == "PIXEL1");
        Assert.Empty(saved.GetProperty("Mailboxes")[0].GetProperty("ActiveSyncBlockedDeviceIDs").EnumerateArray());
    }

    [Fact]
    public async Task RemoveOldDevices_AndItsSettingsForm_RemoveOnlyDevicesOlderThanTheMonths()
    {
        var root = await Root();

        Assert.False(IsOk(await Post(await api.RoleClient(ScopeConstants.RoleHelpDeskOperator), "Exchange/RemoveOldDevices", new { month = 3 })));
        Assert.Equal("1 items removed", (await Post(root, "Exchange/RemoveOldDevices", new { month = 3 })).GetProperty("message").GetString());
        var applied = await Post(root, "Settings/ExchangeSettingsOldDeviceDeleteApply", new { settingsGUID = GuidConstants.ExchangeDeleteOldDevicesSettingsGuid, settingsName = "x", groupType = 3, isEnabled = 1, createdAt = DateTime.Now, json = "{\"Month\":3}" });
        Assert.Equal("0 items removed", applied.GetProperty("message").GetString());
        Assert.Equal(new[] { "PIXEL1", "IPAD1" }, Store().GetProperty("Devices").EnumerateArray().Select(x => x.GetProperty("DeviceId").GetString()));
    }

    [Fact]
    public async Task ExchangeSettingsTestConnection_ChecksTheGivenSettings_AndEveryJobSaysSoWhenTheServiceIsStopped()
    {
        var root = await Root();
        var settings = new { settingsGUID = GuidConstants.ExchangeConnectionSettingsGuid, settingsName = "x", groupType = 3, isEnabled = 1, createdAt = DateTime.Now,
            json = JsonSerializer.Serialize(new { UserName = "admin@corp.example", Password = "Exch-Pass1", ExchangeUrl = "https://mail.corp.example/PowerShell/" }) };
        Assert.True(IsOk(await Post(root, "Settings/ExchangeSettingsTestConnection", settings)));

        service.Stop();
        try
        {
            var stopped = await Post(root, "Settings/ExchangeSettingsTestConnection", settings);
            Assert.Equal("Service1 is not running", stopped.GetProperty("message").GetString());
            Assert.Equal("Service1 is not running", (await Get(root, "Exchange/GetActiveSyncOrganizationSettings")).GetProperty("message").GetString());
        }
        finally
        {
            service.Start();
        }
    }
}
