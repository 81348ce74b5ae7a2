using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using ZALMEZO.Data.Helpers;

namespace ZALMEZO.Tests;

/// <summary>
/// The real Program on its own database of the PostgreSQL that tests/run.sh starts.
/// </summary>
public class ApiFixture : WebApplicationFactory<Program>
{
    public const string RootPassword = "Root-Pass-2026";
    readonly string connection;
    IServiceCollection appServices;

    public ApiFixture()
    {
        // As the program does, before the process first uses Npgsql.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        var builder = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("ConnectionStrings__DbConnectionString")
            ?? "Host=127.0.0.1;Port=55432;Username=postgres;Database=zalmezo");
        builder.Database += "_api_tests";
        connection = builder.ConnectionString;
        using var admin = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(connection) { Database = "postgres" }.ConnectionString);
        admin.Open();
        using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{builder.Database}\" WITH (FORCE)", admin);
        drop.ExecuteNonQuery();
    }

    /// <summary>
    /// Removes the stored rows of a setting, so a test starts without it.
    /// </summary>
    public void DeleteSetting(Guid settingsGuid) => Execute("DELETE FROM \"t_Settings\" WHERE \"SettingsGUID\" = @value", settingsGuid);

    /// <summary>
    /// Runs a statement on the program's database, with one value as @value.
    /// </summary>
    public void Execute(string sql, object value)
    {
        using var db = new NpgsqlConnection(connection);
        db.Open();
        using var command = new NpgsqlCommand(sql, db);
        command.Parameters.AddWithValue("value", value);
        command.ExecuteNonQuery();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Production");
        builder.ConfigureAppConfiguration(c => c.AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:DbConnectionString"] = connection }));
        builder.ConfigureServices(services => appServices = services);
    }

    /// <summary>
    /// The program's ServiceHelper again (the data tests set their own).
    /// </summary>
    public HttpClient Client()
    {
        var client = CreateClient();
        ServiceHelper.Create(appServices);
        return client;
    }

    /// <summary>
    /// A client signed in as a user with this role, as a directory user with a role map would be.
    /// </summary>
    public async Task<HttpClient> RoleClient(Guid role)
    {
        var client = Client();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await Token(role));
        return client;
    }

    public static async Task<string> Token(Guid role)
    {
        var user = new ZALMEZO.Common.Items.LoginUserGroupItem();
        user.User.SamAccountName = user.User.UserPrincipalName = "operator";
        user.Roles.Add(new ZALMEZO.Common.Items.RoleGuidItem { RoleGuid = role });
        return (await new ZALMEZO.Services.Services.TokenService().GetTokenAsync(user)).TokenHandler;
    }

    public static async Task<JsonElement> Body(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    public static async Task<JsonElement> Post(HttpClient client, string path, object body) => await Body(await client.PostAsJsonAsync("api/zalmezo/" + path, body));

    public static async Task<JsonElement> Get(HttpClient client, string path) => await Body(await client.GetAsync("api/zalmezo/" + path));

    /// <summary>
    /// The mails the SMTP server of tests/run.sh has received (the maildir ZALMEZO_MAIL_DIR).
    /// </summary>
    public static string[] Mails() =>
        Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("ZALMEZO_MAIL_DIR") ?? "", "new")).Select(File.ReadAllText).ToArray();

    public async Task<HttpClient> RootClient(string password = RootPassword)
    {
        var client = Client();
        var login = await client.PostAsJsonAsync("api/zalmezo/Login/LoginZALMEZO", new { username = "root", password });
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await login.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetString());
        return client;
    }
}

[CollectionDefinition("api")]
public class ApiCollection : ICollectionFixture<ApiFixture> { }
