using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Services;
using ZENRILIO.Extensions;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// The API's own jobs over HTTP, through the real Program on PostgreSQL.
/// </summary>
[Collection("api")]
public class ApiTests(ApiFixture api)
{



    static object Setting(Guid guid, string name, object json) => new { settingsGUID = guid, settingsName = name, groupType = 3, json = JsonSerializer.Serialize(json), isEnabled = 1, createdAt = DateTime.Now };

    [Fact]
    public async Task GenerateCaptcha_GivesAPngAndAKeyThatHoldsItsCode()
    {
        var captcha = (await Get(api.Client(), "Login/GenerateCaptcha")).GetProperty("data");

        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Convert.FromBase64String(captcha.GetProperty("imageBase64").GetString()).Take(4));
        var info = JsonSerializer.Deserialize<CaptchaInfoItem>(captcha.GetProperty("key").GetString().ToDecrypt());
        Assert.Equal(4, info.Value.Length);
        Assert.True(info.ExpireDate > DateTime.Now);
    }

    [Fact]
    public async Task LoginZALMEZO_Root_GoodPasswordGivesAToken_BadPasswordAndAnonymousAreRefused()
    {
        var client = api.Client();
        var good = await client.PostAsJsonAsync("api/zalmezo/Login/LoginZALMEZO", new { username = "root", password = ApiFixture.RootPassword });
        var bad = await client.PostAsJsonAsync("api/zalmezo/Login/LoginZALMEZO", new { username = "Root", password = "wrong" });

        Assert.Equal(HttpStatusCode.OK, good.StatusCode);
        Assert.Equal(3, (await Body(good)).GetProperty("data").GetString().Split('.').Length);
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.Equal(401, (await Body(bad)).GetProperty("statusCode").GetInt32());
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("api/zalmezo/Roles/GetAll")).StatusCode);
    }

    [Fact]
    public async Task LoginZALMEZO_WhenTheSmsSettingsAskForACaptcha_NeedsItsCode()
    {
        var root = await api.RootClient();
        Assert.True((await Post(root, "Settings/SmsSettingUpdate", new { isCaptchaEnable = true, isSmsEnable = false })).GetProperty("isOk").GetBoolean());
        try
        {
            var without = await Post(root, "Login/LoginZALMEZO", new { username = "root", password = ApiFixture.RootPassword });
            Assert.False(without.GetProperty("isOk").GetBoolean());

            var key = (await Get(root, "Login/GenerateCaptcha")).GetProperty("data").GetProperty("key").GetString();
            var code = JsonSerializer.Deserialize<CaptchaInfoItem>(key.ToDecrypt()).Value;
            var wrong = await Post(root, "Login/LoginZALMEZO", new { username = "root", password = ApiFixture.RootPassword, captchaKey = key, captchaUserEntry = code + "x" });
            var right = await Post(root, "Login/LoginZALMEZO", new { username = "root", password = ApiFixture.RootPassword, captchaKey = key, captchaUserEntry = code.ToLowerInvariant() });
            Assert.False(wrong.GetProperty("isOk").GetBoolean());
            Assert.True(right.GetProperty("isOk").GetBoolean());
        }
        finally
        {
            await Post(root, "Settings/SmsSettingUpdate", new { isCaptchaEnable = false, isSmsEnable = false });
        }
    }

    [Fact]
    public async Task TestGetTestPostAndTestPostWithBody_EchoTheirInput()
    {
        var client = api.Client();

        Assert.Equal("GET OK! Params: x", (await Get(client, "Settings/TestGet?param=x")).GetProperty("message").GetString());
        Assert.Equal("POST OK!", (await Body(await client.PostAsync("api/zalmezo/Settings/TestPost", null))).GetProperty("message").GetString());
        Assert.Matches("POST OK! Params: \\{\\s*\"a\": 1\\s*\\}", (await Post(client, "Settings/TestPostWithBody", new { a = 1 })).GetProperty("message").GetString());
    }

    [Fact]
    public async Task NotificationSettings_AddUpdateAndGetBySettingGuid_KeepThePasswordEncryptedAndShowItHashed()
    {
        var root = await api.RootClient();
        var settings = new NotificationSettingsItem { ServerName = "127.0.0.1", Port = 2525, AuthRadioButton = true, UserEmail = "it@corp.example", UserPassword = "mail-pass" };
        api.DeleteSetting(GuidConstants.NotificationSettingGuid);
        Assert.True((await Post(root, "Settings/Add", Setting(Guid.Empty, "NotificationSettings", settings))).GetProperty("isOk").GetBoolean());

        JsonElement Stored(JsonElement read) => JsonDocument.Parse(read.GetProperty("data").GetProperty("json").GetString()).RootElement;
        var read = await Get(root, $"Settings/GetBySettingGuid?guid={GuidConstants.NotificationSettingGuid}");
        var id = read.GetProperty("data").GetProperty("id").GetInt64();
        var hashed = Stored(read).GetProperty("UserPassword").GetString();
        Assert.Equal(64, hashed.Length);

        settings.UserPassword = "new-pass";
        settings.ServerName = "mail.corp.example";
        Assert.True((await Post(root, "Settings/Update", new { id, settingsGUID = GuidConstants.NotificationSettingGuid, settingsName = "NotificationSettings", groupType = 3, json = JsonSerializer.Serialize(settings), isEnabled = 1, createdAt = DateTime.Now })).GetProperty("isOk").GetBoolean());
        var updated = Stored(await Get(root, $"Settings/GetBySettingGuid?guid={GuidConstants.NotificationSettingGuid}"));
        Assert.Equal("mail.corp.example", updated.GetProperty("ServerName").GetString());
        Assert.NotEqual(hashed, updated.GetProperty("UserPassword").GetString());
    }

    [Fact]
    public async Task AddOrUpdate_StoresAKnownSetting_ThatGetBySettingsAndGetExchangeSettingsGiveBack_AndRefusesAnUnknownOne()
    {
        var root = await api.RootClient();

        Assert.True((await Post(root, "Settings/AddOrUpdate", Setting(GuidConstants.ExchangeScheduleJobSettingsGuid, "x", new { IsActive = true, Hour = 3, Zone = 1 }))).GetProperty("isOk").GetBoolean());
        Assert.True((await Post(root, "Settings/AddOrUpdate", Setting(GuidConstants.ExchangeScheduleJobSettingsGuid, "x", new { IsActive = true, Hour = 4, Zone = 1 }))).GetProperty("isOk").GetBoolean());
        Assert.False((await Post(root, "Settings/AddOrUpdate", Setting(Guid.NewGuid(), "x", new { }))).GetProperty("isOk").GetBoolean());

        var stored = await Get(root, $"Settings/GetBySettings?guid={GuidConstants.ExchangeScheduleJobSettingsGuid}");
        Assert.Equal("ExchangeScheduleJobSettings", stored.GetProperty("data").GetProperty("settingsName").GetString());
        var exchange = await Get(api.Client(), "Settings/GetExchangeSettings");
        Assert.Equal(4, exchange.GetProperty("data").GetProperty("exchangeScheduleJobSettingsItem").GetProperty("hour").GetInt32());
    }

    [Fact]
    public async Task ScreenPersonalization_StoresAnUploadedLogo_GivesItBack_AndResetLogoClearsIt_ButRefusesANonImage()
    {
        var client = api.Client();
        var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };
        MultipartFormDataContent Form(byte[] bytes, string name) => new() { { new ByteArrayContent(bytes), "LogoBase", name } };

        Assert.False((await Body(await client.PostAsync("api/zalmezo/Settings/AddScreenPersonalizationSettings", Form(new byte[] { 1, 2, 3 }, "logo.png")))).GetProperty("isOk").GetBoolean());
        Assert.True((await Body(await client.PostAsync("api/zalmezo/Settings/AddScreenPersonalizationSettings", Form(png, "logo.png")))).GetProperty("isOk").GetBoolean());
        Assert.Equal(png, File.ReadAllBytes(Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", "assets", "images", "logoBase.png")));

        JsonElement Screen(JsonElement read) => JsonDocument.Parse(read.GetProperty("data").GetProperty("json").GetString()).RootElement;
        var read = await Get(client, "Settings/GetSecreenSettingsByGuid");
        Assert.Equal(Convert.ToBase64String(png), Screen(read).GetProperty("LogoBase").GetString());
        var unchanged = await Get(client, $"Settings/GetSecreenSettingsByGuid?lastModifyGUID={Screen(read).GetProperty("LastModifyGuid").GetString()}");
        Assert.Equal("", unchanged.GetProperty("data").GetString());

        Assert.True((await Body(await (await api.RootClient()).PostAsync("api/zalmezo/Settings/ResetLogo?logoType=1", null))).GetProperty("isOk").GetBoolean());
        Assert.Equal(JsonValueKind.Null, Screen(await Get(client, "Settings/GetSecreenSettingsByGuid")).GetProperty("LogoBase").ValueKind);
    }

    [Fact]
    public async Task ChangeAdminPassword_NeedsTheOldPassword_AndTheNewOneSignsIn()
    {
        var root = await api.RootClient();
        Assert.False((await Post(root, "Settings/ChangeAdminPassword", new { oldPassword = "wrong", newPassword = "Next-Pass-1" })).GetProperty("isOk").GetBoolean());
        Assert.True((await Post(root, "Settings/ChangeAdminPassword", new { oldPassword = ApiFixture.RootPassword, newPassword = "Next-Pass-1" })).GetProperty("isOk").GetBoolean());
        try
        {
            Assert.True((await Post(api.Client(), "Login/LoginZALMEZO", new { username = "root", password = "Next-Pass-1" })).GetProperty("isOk").GetBoolean());
            Assert.False((await Post(api.Client(), "Login/LoginZALMEZO", new { username = "root", password = ApiFixture.RootPassword })).GetProperty("isOk").GetBoolean());
        }
        finally
        {
            await Post(await api.RootClient("Next-Pass-1"), "Settings/ChangeAdminPassword", new { oldPassword = "Next-Pass-1", newPassword = ApiFixture.RootPassword });
        }
    }

    [Fact]
    public async Task GetReleaseNotes_GivesTheNotesOfTheCulture()
    {
        var notes = (await Post(await api.RootClient(), "Settings/GetReleaseNotes", new { cultureName = "en-us", useAllVersion = true })).GetProperty("data");

        Assert.Equal("1.0.0", Assert.Single(notes.EnumerateArray()).GetProperty("releasedVersion").GetString());
    }

    [Fact]
    public async Task GetMachineId_IsTheSameEachTime_AndClearAllCacheAnswers()
    {
        var client = api.Client();

        var first = (await Get(client, "Settings/GetMachineId")).GetProperty("data").GetString();
        Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){3}$", first);
        Assert.Equal(first, (await Get(client, "Settings/GetMachineId")).GetProperty("data").GetString());
        Assert.True((await Get(client, "Settings/ClearAllCache")).GetProperty("isOk").GetBoolean());
    }

    [Fact]
    public async Task Logs_LookupsStartWithAll_TheRootLoginAndLogOutAreFoundBySearchLogManagement()
    {
        var root = await api.RootClient();
        Assert.True((await Get(root, "Log/LogOut")).GetProperty("isOk").GetBoolean());

        var lookups = (await Get(root, "Log/GetLogLookups")).GetProperty("data").EnumerateArray().Select(x => x.GetProperty("key").GetGuid()).ToList();
        Assert.Equal(new Guid("10000000-0000-0000-0000-000000000000"), lookups[0]);
        Assert.Contains(LookupConstants.LoginLogs, lookups);

        var logs = (await Post(root, "Log/SearchLogManagement", new { lookupGuid = LookupConstants.LoginLogs, startDate = DateTime.Today, endDate = DateTime.Today })).GetProperty("data");
        var titles = logs.EnumerateArray().Select(x => x.GetProperty("eventTitle").GetString()).ToList();
        Assert.Contains("Root Login", titles);
        Assert.Contains("Logout", titles);
    }

    [Fact]
    public async Task HandleExceptionError_AnswersAnUnhandledError()
    {
        var root = await api.RootClient();

        // Update reads the stored row of the given id without checking that there is one.
        var response = await root.PostAsJsonAsync("api/zalmezo/Settings/Update", new { id = long.MaxValue, settingsName = "n", groupType = 3, json = "{}", isEnabled = 1, createdAt = DateTime.Now });

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Equal("", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task RolesGetAll_ListsTheRolesButRoot_AndRefusesACallerWithoutTheRole()
    {
        var roles = await Get(await api.RootClient(), "Roles/GetAll");
        Assert.Equal(new[] { "Administrators", "Report Operators", "Help Desk Operators" }, roles.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("name").GetString()));

        var nobody = new LoginUserGroupItem();
        nobody.User.SamAccountName = "nobody";
        var client = api.Client();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await new TokenService().GetTokenAsync(nobody)).TokenHandler);
        var refused = await client.GetAsync("api/zalmezo/Roles/GetAll");
        Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
        Assert.Equal(401, (await Body(refused)).GetProperty("statusCode").GetInt32());
    }
}
