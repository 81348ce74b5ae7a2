/*
 * Drives the licence endpoints through the shared API fixture of the "api" collection, with no
 * licence stored and a licence server that refuses logins. Requests go through a plain or root
 * client, and Body reads the JSON answer. The last test skips HTTP: it opens a DI scope and puts
 * an administrator on a new HttpContext. It then calls every listed IDeviceService method
 * directly, showing that each one is refused without a licence.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Items;
using ZALMEZO.Services.Interfaces;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// The licence jobs, with no licence stored and the licence server stand-in that refuses.
/// </summary>
[Collection("api")]
public class LicenseTests(ApiFixture api)
{

    [Fact]
    public async Task OnlineLicenseLogin_IsRefusedByTheLicenceServer_AndTheAnswerSaysSo()
    {
        // The licence server's refusal comes back in the answer body as status 401, with "refused"
        // in the message.
        var answer = await Body(await api.Client().PostAsJsonAsync("api/zalmezo/License/OnlineLicenseLogin", new { customerEmail = "it@corp.example", customerPassword = "secret" }));

        Assert.False(answer.GetProperty("isOk").GetBoolean());
        Assert.Equal(401, answer.GetProperty("statusCode").GetInt32());
        Assert.Contains("refused", answer.GetProperty("message").GetString());
    }

    [Fact]
    public async Task OfflineLicenseUpload_RefusesAWrongExtensionABigFileABinaryFileAndACorruptLicence()
    {
        var root = await api.RootClient();
        // Posts the bytes as a multipart part named "file" under the given file name, and returns
        // only the answer's message.
        async Task<string> Upload(byte[] content, string name)
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(content), "file", name } };
            return (await Body(await root.PostAsync("api/zalmezo/License/OfflineLicenseUpload", form))).GetProperty("message").GetString();
        }

        // A .txt extension is refused before the content is looked at.
        Assert.Equal("The file is not valid.", await Upload(Encoding.ASCII.GetBytes("licence text"), "licence.txt"));
        // At 10,001 bytes the file is refused for size.
        Assert.Equal("The file is not valid.", await Upload(Encoding.ASCII.GetBytes(new string('a', 10_001)), "licence.lic"));
        // Bytes that are not text fail the same check, even with a .lic extension.
        Assert.Equal("The file is not valid.", await Upload(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4, 5, 6, 7 }, "licence.lic"));
        // Plain text with the right extension passes the file checks and only fails when read as a
        // licence, so it gets a different message.
        Assert.Equal("The licence file is not valid or is damaged.", await Upload(Encoding.ASCII.GetBytes("not a licence at all"), "licence.lic"));
    }

    [Fact]
    public async Task GetLicenseInformation_WithNoLicenceStored_GivesOnlyThisMachinesId()
    {
        var root = await api.RootClient();

        var information = (await root.GetFromJsonAsync<JsonElement>("api/zalmezo/License/GetLicenseInformation")).GetProperty("data");
        var machine = (await root.GetFromJsonAsync<JsonElement>("api/zalmezo/Settings/GetMachineId")).GetProperty("data").GetString();

        // With no licence, the machine ID still comes back and matches the one the Settings
        // endpoint gives.
        Assert.Equal(machine, information.GetProperty("machineID").GetString());
        Assert.Equal(JsonValueKind.Null, information.GetProperty("licenseData1").ValueKind);
        Assert.Equal(JsonValueKind.Null, information.GetProperty("licenseData2").ValueKind);
    }

    [Fact]
    public async Task DeviceService_EveryCallIsRefusedWithoutALicence()
    {
        api.Client();
        using var scope = api.Services.CreateScope();
        var user = new LoginUserGroupItem();
        // An administrator role on the user rules out a missing role as the cause of the refusal.
        user.Roles.Add(new RoleGuidItem { RoleGuid = ScopeConstants.RoleAdministrators });
        var context = new DefaultHttpContext();
        context.Items["LoginUserGroupItem"] = user;
        // The service reads the user from HttpContext.Items under this key. Setting the context on
        // the scope's accessor lets services resolved from that same scope see it.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        var devices = scope.ServiceProvider.GetRequiredService<IDeviceService<ResultItem>>();
        // The empty GUID is a syntactically valid ObjectGUID.
        var request = new RequestItem { ObjectGUID = Guid.Empty.ToString() };

        var answers = new[]
        {
            await devices.AllowDevice(request), await devices.BlockDevice(request), await devices.GetMyDeviceList(request),
            await devices.GetAllDeviceList(request), await devices.GetAllDeviceList2(request), await devices.GetAllDeviceModels(request),
            await devices.MakeSearch(request), await devices.GetDeviceDetails(request)
        };

        // With no licence row, CheckLicense reads a licence of no type.
        Assert.All(answers, a => Assert.Equal((false, "Invalid selected license type"), (a.IsOk, a.Message)));
    }
}
