using System;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// SMS settings, test SMS and the SMS login, with the SMS gateway stand-in that tests/run.sh starts.
/// </summary>
[Collection("api")]
public class SmsTests(ApiFixture api)
{
    static readonly Guid Domain = new("73C4B09C-E913-5020-8E53-BD2C9591C661");
    static readonly string Gateway = $"http://127.0.0.1:{Environment.GetEnvironmentVariable("SMSPORT") ?? "5082"}";

    static object Provider() => new
    {
        apiUrl = Gateway + "/sms", methodType = "POST", contentType = "application/json", httpAccept = "application/json",
        requestBody = "{\"to\":\"<@Phone>\",\"text\":\"<@OTP>\"}", header = "{\"Authorization\":\"Bearer <@Token>\"}", useAuthorizeRequest = true,
        tokenRequestItem = new { apiUrl = Gateway + "/token", methodType = "POST", contentType = "application/json", requestBody = "{\"user\":\"zalmezo\"}" }
    };

    /// <summary>
    /// The texts the gateway was sent for this number, oldest first.
    /// </summary>
    static string[] Sent(string phone) => File.ReadAllLines(Environment.GetEnvironmentVariable("ZALMEZO_SMS_LOG"))
        .Select(l => JsonDocument.Parse(l).RootElement.GetProperty("body").GetString())
        .Where(b => b.Contains($"\"to\":\"{phone}\"")).Select(b => JsonDocument.Parse(b).RootElement.GetProperty("text").GetString()).ToArray();


    [Fact]
    public async Task SmsSettingUpdate_StoresTheProvider_ThatSmsSettingGetGivesBack_AndSmsTypeNamesItsFields()
    {
        var root = await api.RootClient();
        Assert.True((await Post(root, "Settings/SmsSettingUpdate", new { isSmsEnable = false, isCaptchaEnable = false, smsProviderEnum = 1, smsProvider = Provider() })).GetProperty("isOk").GetBoolean());

        var stored = JsonDocument.Parse((await Post(root, "Settings/SmsSettingGet", new { })).GetProperty("data").GetString()).RootElement;
        Assert.Equal(Gateway + "/sms", stored.GetProperty("smsProvider").GetProperty("apiUrl").GetString());

        // The fields come as JSON text.
        var fields = JsonDocument.Parse(await root.GetStringAsync("api/zalmezo/Settings/SmsType?providerEnum=1")).RootElement.EnumerateArray().Select(f => f.GetProperty("Name").GetString());
        Assert.Equal(new[] { "ApiUrl", "ContentType", "HttpAccept", "MethodType", "RequestBody", "Header", "UseAuthorizeRequest", "TokenRequestItem" }, fields);
    }

    [Fact]
    public async Task SendTestSMS_SendsTheMessageToTheChosenProvider_AndRefusesABadNumber()
    {
        var client = api.Client();
        var text = $"Test {Guid.NewGuid():N}";

        var sent = await Post(client, "Settings/SendTestSMS", new { baseSettings = new { smsProviderEnum = 1, smsProvider = Provider() }, phoneNumber = "0532 999 88 77", testMessage = text });
        var refused = await Post(client, "Settings/SendTestSMS", new { baseSettings = new { smsProviderEnum = 1, smsProvider = Provider() }, phoneNumber = "12345", testMessage = text });

        Assert.True(sent.GetProperty("isOk").GetBoolean(), sent.ToString());
        Assert.Equal(text, Sent("5329998877").Last());
        Assert.False(refused.GetProperty("isOk").GetBoolean());
        Assert.Equal("The mobile number is not valid.", refused.GetProperty("message").GetString());
    }

    [Fact]
    public async Task LoginZALMEZO_WithSmsOn_SendsACodeThatSmsPassZALMEZOTakes_ButNotAWrongOne_AThirdTryOrAnOldOne()
    {
        var root = await api.RootClient();
        await Post(root, "Settings/SmsSettingUpdate", new { isSmsEnable = true, isCaptchaEnable = false, smsProviderEnum = 1, smsProvider = Provider() });
        async Task<string> Login(bool deleteRows = true)
        {
            if (deleteRows)
                api.Execute("DELETE FROM \"t_SmsPass\" WHERE \"SamAccountName\" = @value", "ayse");
            var login = await Post(api.Client(), "Login/LoginZALMEZO", new { username = "ayse", password = "Ayse-Pass1", domain = Domain });
            Assert.Equal(300, login.GetProperty("data").GetProperty("validPeriod").GetDouble());
            return Sent("5321234567").Last();
        }
        Task<JsonElement> Pass(string code) => Post(api.Client(), "Login/SmsPassZALMEZO", new { smsPassCode = code, samAccountName = "ayse" });
        string Wrong(string code) => code == "999999" ? "999998" : "999999";
        try
        {
            var code = await Login();
            Assert.Matches("^[0-9]{6}$", code);
            Assert.False((await Pass(Wrong(code))).GetProperty("isOk").GetBoolean());
            var token = (await Pass(code)).GetProperty("data").GetString();
            Assert.Contains("ayse", new JwtSecurityToken(token).Claims.First(c => c.Type == "unique_name").Value);
            Assert.False((await Pass(code)).GetProperty("isOk").GetBoolean());

            // A used code is no valid code: signing in again sends a new one, which gives a token.
            code = await Login(deleteRows: false);
            Assert.True((await Pass(code)).GetProperty("isOk").GetBoolean());

            code = await Login();
            for (var i = 0; i < 3; i++)
                await Pass(Wrong(code));
            Assert.False((await Pass(code)).GetProperty("isOk").GetBoolean());

            code = await Login();
            api.Execute("UPDATE \"t_SmsPass\" SET \"CreatedAt\" = @value WHERE \"SamAccountName\" = 'ayse'", DateTime.Now.AddMinutes(-6));
            Assert.False((await Pass(code)).GetProperty("isOk").GetBoolean());
        }
        finally
        {
            await Post(root, "Settings/SmsSettingUpdate", new { isSmsEnable = false, isCaptchaEnable = false });
        }
    }
}
