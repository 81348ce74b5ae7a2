using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ZALMEZO.Common.Constants;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// Test mail and the report jobs over HTTP, with the FastReport stand-in and the SMTP server of
/// tests/run.sh.
/// </summary>
[Collection("api")]
public class ReportTests(ApiFixture api)
{
    static readonly byte[] Frx = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Reports", "ProcessList.frx"));
    static readonly int SmtpPort = int.Parse(Environment.GetEnvironmentVariable("SMTPPORT") ?? "2525");

    static MultipartFormDataContent Upload(byte[] content, string name)
    {
        var file = new ByteArrayContent(content);
        file.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        return new MultipartFormDataContent { { file, "reportWithFormFileDto", name } };
    }


    [Fact]
    public async Task SendTestEmail_TheMailArrivesWithTheSubjectAndText()
    {
        var subject = $"Test {Guid.NewGuid()}";
        var result = await Body(await (await api.RootClient()).PostAsJsonAsync("api/zalmezo/Settings/SendTestEmail", new
        {
            notificationSettings = new { serverName = "127.0.0.1", port = SmtpPort, tlsSwitch = false, authRadioButton = false, fromTo = "d2m@corp.example" },
            mailAddr = "it@corp.example", testSubject = subject, testMessage = "Hello from the test"
        }));

        Assert.True(result.GetProperty("isOk").GetBoolean(), result.ToString());
        var mail = Assert.Single(ApiFixture.Mails(), m => m.Contains(subject));
        Assert.Contains("Hello from the test", mail);
        Assert.Contains("From: d2m@corp.example", mail);
    }

    [Fact]
    public async Task AddReport_StoresAReportThatGetAllReportLookupLists_AndRefusesAFileThatIsNoReportOrANameTwice()
    {
        var client = await api.RoleClient(ScopeConstants.RoleReportOperators);
        var name = $"Devices{Guid.NewGuid():N}";

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("api/zalmezo/Report/AddReport", Upload(Frx, name + ".frx"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/zalmezo/Report/AddReport", Upload(Frx, name + ".frx"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/zalmezo/Report/AddReport", Upload(Frx, $"Other{Guid.NewGuid():N}.txt"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/zalmezo/Report/AddReport", Upload(Encoding.UTF8.GetBytes("just some notes here"), "notes.frx"))).StatusCode);

        var names = (await client.GetFromJsonAsync<JsonElement>("api/zalmezo/Report/GetAllReportLookup")).GetProperty("data").EnumerateArray().Select(x => x.GetProperty("reportName").GetString());
        Assert.Contains(name, names);
        Assert.Contains("ProcessList", names);
    }

    [Fact]
    public async Task GetReportParametersByGuid_GivesTheProcessReportsFilters_AndRefusesAnotherReport()
    {
        var client = await api.RoleClient(ScopeConstants.RoleAdministrators);

        var filters = await client.GetFromJsonAsync<JsonElement>($"api/zalmezo/Report/GetReportParametersByGuid?reportGuid={FastReportConstants.ProccessList}");
        Assert.Equal(new[] { "Allow", "Block" }, filters.GetProperty("data").GetProperty("proccessList").EnumerateArray().Select(x => x.GetProperty("proccessName").GetString()).Take(2));
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"api/zalmezo/Report/GetReportParametersByGuid?reportGuid={Guid.NewGuid()}")).StatusCode);
    }

    [Fact]
    public async Task ShowReportByGuid_RendersTheReportWithItsParameters_AndRefusesABadToken()
    {
        FormUrlEncodedContent Form(string token) => new(new[]
        {
            KeyValuePair.Create("Token", token), KeyValuePair.Create("Guid", FastReportConstants.ProccessList.ToString()),
            KeyValuePair.Create("Json", "{\"ProccessOwnerUsers\":[\"admin\"],\"DeviceOwnerList\":[\"ayse\",\"mehmet\"],\"DeviceList\":[],\"ProccessList\":[\"Allow\"]}")
        });
        var client = api.Client();

        var shown = await client.PostAsync("api/zalmezo/Report/ShowReportByGuid", Form(await ApiFixture.Token(ScopeConstants.RoleReportOperators)));
        var html = await shown.Content.ReadAsStringAsync();
        Assert.Equal(HttpStatusCode.OK, shown.StatusCode);
        Assert.Contains("Device process report", html);
        Assert.Contains("Device owners: ayse,mehmet", html);
        Assert.Contains("frwatermark", html);

        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/zalmezo/Report/ShowReportByGuid", Form("not.a.token"))).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("api/zalmezo/Report/ShowReportByGuid", Form(await ApiFixture.Token(ScopeConstants.RoleHelpDeskOperator)))).StatusCode);
    }

    [Fact]
    public async Task SendReportEmail_MailsTheRenderedReportAsAPdf()
    {
        var root = await api.RootClient();
        await root.PostAsJsonAsync("api/zalmezo/Settings/AddOrUpdate", new { settingsGUID = GuidConstants.NotificationSettingGuid, settingsName = "n", groupType = 3, isEnabled = 1, createdAt = DateTime.Now,
            json = JsonSerializer.Serialize(new { ServerName = "127.0.0.1", Port = SmtpPort, TlsSwitch = false, AuthRadioButton = false, FromTo = "reports@corp.example", UserEmail = "reports@corp.example", UserPassword = "mail-pass" }) });
        var token = await ApiFixture.Token(ScopeConstants.RoleAdministrators);
        var client = await api.RoleClient(ScopeConstants.RoleAdministrators);
        var to = $"boss{Guid.NewGuid():N}@corp.example";

        var sent = await Body(await client.PostAsJsonAsync("api/zalmezo/Report/SendReportEmail", new { token, guid = FastReportConstants.ProccessList.ToString(), json = "{}", email = to }));

        Assert.True(sent.GetProperty("isOk").GetBoolean(), sent.ToString());
        var mail = Assert.Single(ApiFixture.Mails(), m => m.Contains(to));
        Assert.Contains("Subject: ProcessList", mail);
        Assert.Contains("application/pdf", mail);
    }
}
