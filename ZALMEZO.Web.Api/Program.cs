using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Generics;
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.Settings;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces;
using ZALMEZO.Data.Interfaces.Base;
using ZALMEZO.Data.Repositories;
using ZALMEZO.Data.UnitOfWorks;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Exchange.License;
using ZALMEZO.Infrustructure.AutoMapper;
using ZALMEZO.Services.Helpers;
using ZALMEZO.Services.Interfaces;
using ZALMEZO.Services.Services;

// The code writes local times (DateTime.Now) into timestamp columns.
AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
var configuration = builder.Configuration;

#region Settings

services.Configure<GeneralSettingsOptionsItem>(configuration.GetSection("GeneralSettings"));
services.Configure<LocalizationItem>(configuration.GetSection("Localization"));
services.Configure<CaptchaOptionsItem>(configuration.GetSection("CaptchaOptions"));
services.AddSingleton(configuration.GetSection("CaptchaOptions").Get<CaptchaOptionsItem>() ?? new CaptchaOptionsItem());
configuration.GetSection("ZALMEZOAppSettings").Bind(Singleton<ZALMEZOAppSettings>.Instance);
configuration.GetSection("VellalinEntraIdSettings").Bind(Singleton<VellalinEntraIdSettings>.Instance);
LicenseHelper.Instance.ServerAddress = configuration["LicenseServer:Address"] ?? LicenseHelper.Instance.ServerAddress;

#endregion

#region Data

services.AddDbContext<AppDbContext>((provider, options) => options.UseNpgsql(provider.GetRequiredService<IConfiguration>().GetConnectionString("DbConnectionString")));
services.AddScoped<ILogsRepository, LogsRepository>();
services.AddScoped<IDomainRepository, DomainRepository>();
services.AddScoped<IRolesMapRepository, RolesMapRepository>();
services.AddScoped<IUserRepository, UserRepository>();
services.AddScoped<IRolesRepository, RolesRepository>();
services.AddScoped<ISettingsRepository, SettingsRepository>();
services.AddScoped<ISmsPassRepository, SmsPassRepository>();
services.AddScoped<IFastReportReportsitory, FastReportRepository>();
services.AddScoped<IEventLogsRepository, EventLogsRepository>();
services.AddScoped<ILookupsRepository, LookupsRepository>();
services.AddScoped<IReleaseNotesRepository, ReleaseNotesRepository>();
services.AddScoped<IUnitOfWork, UnitOfWork>();

#endregion

#region Services

services.AddHttpContextAccessor();
services.AddSingleton<IEDMMapper, EDMMapper>();
services.AddSingleton<ITranslateHelper, TranslateHelper>();
services.AddSingleton<CaptchaBusiness>();
services.AddScoped<ITokenService, TokenService>();
services.AddScoped<IUsersService, UsersService>();
services.AddScoped<IDomainService<t_DomainsDto>, DomainService>();
services.AddScoped<ISettingsService<t_SettingsDto>, SettingsService>();
services.AddScoped<ILoginService<ResultItem>, LoginService>();
services.AddScoped<IReportService<ResultItem>, ReportService>();
services.AddScoped<IRolesMapService<t_RolesMapDto>, RolesMapService>();
services.AddScoped<IRolesService<t_RolesDto>, RolesService>();
services.AddScoped<ILogsService<ResultItem>, LogsService>();
services.AddScoped<ILookupService<ResultItem>, LookupService>();
services.AddScoped<IExchangeService, ExchangeService>();
services.AddScoped<IReleaseNotesService<ResultItem>, ReleaseNotesService>();
services.AddScoped<IDeviceService<ResultItem>, DeviceService>();
services.AddScoped<IEventLogsService<ResultItem>, EventLogsService>();
services.AddScoped<ISmsPassService<t_SmsPassDto>, SmsPassService>();
// JSON as the services read and write it (Newtonsoft), so settings held as plain objects keep
// their shape.
services.AddControllersWithViews().AddNewtonsoftJson();

#endregion

#region Authentication

// The same key and rules TokenService signs with; the name claim carries the serialised
// LoginUserGroupItem, which SessionHelper reads from HttpContext.Items.
services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
{
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidateIssuerSigningKey = true,
        IssuerSigningKey = new SymmetricSecurityKey(JwtSettingsConstants.Secret.ToByteArray()),
        ValidAlgorithms = new[] { SecurityAlgorithms.HmacSha256 },
        ValidateIssuer = false,
        ValidateAudience = false,
        ValidateLifetime = true,
        ClockSkew = TimeSpan.Zero
    };
    options.Events = new JwtBearerEvents
    {
        OnTokenValidated = context =>
        {
            var user = context.Principal?.FindFirst(ClaimTypes.Name)?.Value ?? context.Principal?.FindFirst("unique_name")?.Value;
            context.HttpContext.Items["LoginUserGroupItem"] = JsonHelper.Instance.DeserizalizeObject<LoginUserGroupItem>(user);
            return Task.CompletedTask;
        }
    };
});
services.AddAuthorization();

#endregion

ServiceHelper.Create(services);

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
    context.Database.EnsureCreated();
    SeedData.Load(context, Path.Combine(AppContext.BaseDirectory, "seed.json"));
}

app.UseExceptionHandler("/HandleExceptionError");
app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>
/// Fills the empty tables from the seed file: an object whose properties are the AppDbContext's
/// table names, each holding that table's rows.
/// </summary>
static class SeedData
{
    public static void Load(AppDbContext context, string path)
    {
        using var seed = JsonDocument.Parse(File.ReadAllText(path));
        foreach (var table in seed.RootElement.EnumerateObject())
        {
            var set = typeof(AppDbContext).GetProperty(table.Name) ?? throw new InvalidOperationException($"No table {table.Name}.");
            var entityType = set.PropertyType.GetGenericArguments()[0];
            var rows = (IQueryable<object>)set.GetValue(context);
            if (rows.Any())
                continue;
            foreach (var row in table.Value.EnumerateArray())
                context.Add(row.Deserialize(entityType));
        }
        context.SaveChanges();
    }
}

public partial class Program
{
}
