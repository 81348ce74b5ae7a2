/*
 * Sets up one fixture shared by the data tests. It points an EF Core context at a PostgreSQL
 * database named from the configured connection string plus a suffix, drops and recreates that
 * database once, and registers the services that helper code resolves, around one fixed request
 * whose items carry a signed-in user. Test classes call Activate to hand these services to
 * ServiceHelper. They then open a fresh context or unit of work for each step, so reads see only
 * what earlier saves wrote. Parallel runs are off for the whole assembly because every test shares
 * this one database and the services set through ServiceHelper.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Context;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Data.Interfaces.Base;
using ZALMEZO.Data.Repositories;
using ZALMEZO.Data.UnitOfWorks;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALMEZO.Tests;

/// <summary>
/// A fresh database on the PostgreSQL that tests/run.sh starts (ConnectionStrings__DbConnectionString),
/// and the services SessionHelper reads, with a signed-in user in the current request.
/// </summary>
public class DataFixture
{
    /// <summary>
    /// One GUID per test run. Repositories that stamp CreatedBy or ModifiedBy from the session must
    /// write this value, and the repository tests compare against it.
    /// </summary>
    public static readonly Guid SessionUser = Guid.NewGuid();
    /// <summary>
    /// This one request is shared by every test. Tests change its items and headers in place, for
    /// example Accept-Language, and the code reads them back through the accessor registered below.
    /// </summary>
    public readonly DefaultHttpContext HttpContext = new DefaultHttpContext();
    readonly DbContextOptions<AppDbContext> options;

    public DataFixture()
    {
        // Must run before Npgsql is first used in the process. It lets DateTime values of Local or
        // Unspecified kind be written to timestamp columns, which matters because the tests store
        // DateTime.Now.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        // The suffix is appended to the whole string, so it lands on the last key. With the
        // default string, Database=zalmezo becomes zalmezo_tests. A string that ends in another
        // key would get the suffix on that key instead.
        var connection = (Environment.GetEnvironmentVariable("ConnectionStrings__DbConnectionString")
            ?? "Host=127.0.0.1;Port=55432;Username=postgres;Database=zalmezo") + "_tests";
        options = new DbContextOptionsBuilder<AppDbContext>().UseNpgsql(connection).Options;
        using (var context = NewContext())
        {
            // Dropping first makes every run start from the current model with no rows left over
            // from a previous run. EnsureCreated on its own leaves an existing database as it is.
            context.Database.EnsureDeleted();
            context.Database.EnsureCreated();
        }

        // Only the user's GUID is set. Anything else read from this session item keeps the item's
        // defaults.
        var user = new LoginUserGroupItem();
        user.User.ObjectGuid = SessionUser;
        HttpContext.Items["LoginUserGroupItem"] = user;
        // A singleton holding this fixture's context, so every resolve sees the same request
        // whichever thread or async flow asks.
        services.AddSingleton<IHttpContextAccessor>(new FixedHttpContextAccessor { HttpContext = HttpContext });
        // Translation files are read from the temp folder that the translate test fills, with
        // en-US set as the default language.
        services.Configure<LocalizationItem>(x => { x.DefaultLanguage = "en-US"; x.DefaultLanguagesPath = LanguagesPath; });
        services.Configure<GeneralSettingsOptionsItem>(x => { });
        services.AddSingleton<ITranslateHelper, TranslateHelper>();
    }

    /// <summary>
    /// Field initializers run before the constructor body, so this collection already exists when
    /// the constructor registers into it, even though it is declared later.
    /// </summary>
    readonly ServiceCollection services = new ServiceCollection();

    /// <summary>
    /// ServiceHelper over these services (the API tests set the program's).
    /// </summary>
    public DataFixture Activate()
    {
        // Runs on every test class construction, so a data test always starts from these services
        // even after another collection has set its own.
        ServiceHelper.Create(services);
        return this;
    }

    /// <summary>
    /// Static, so the translate test writes its files into the same folder the constructor
    /// configured.
    /// </summary>
    public static readonly string LanguagesPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zalmezo-tests-lang");

    /// <summary>
    /// Each call gives a new context with its own change tracker, and the caller owns and disposes
    /// it.
    /// </summary>
    public AppDbContext NewContext() => new AppDbContext(options);

    public UnitOfWork NewUnitOfWork()
    {
        // All repositories are built over this one context, so changes tracked through any of them
        // sit in the same context the unit of work holds.
        var c = NewContext();
        return new UnitOfWork(c, new LogsRepository(c), new DomainRepository(c), new RolesMapRepository(c), new UserRepository(c),
            new RolesRepository(c), new SettingsRepository(c), new SmsPassRepository(c), new FastReportRepository(c),
            new EventLogsRepository(c), new LookupsRepository(c), new ReleaseNotesRepository(c));
    }
}

/// <summary>
/// Every test runs inside the one request of the fixture, whatever its async flow.
/// </summary>
class FixedHttpContextAccessor : IHttpContextAccessor
{
    /// <summary>
    /// A plain property rather than an AsyncLocal-backed one, so a value set once is seen from
    /// every thread and async flow.
    /// </summary>
    public HttpContext HttpContext { get; set; }
}

/// <summary>
/// xUnit builds one DataFixture for all classes marked with this collection name and runs those
/// classes one after another.
/// </summary>
[CollectionDefinition("data")]
public class DataCollection : ICollectionFixture<DataFixture> { }
