/*
 * Tests the data layer's repositories and the translate helper against the fixture's real database
 * and services. Each test writes through one unit of work or raw context and reads back through a
 * new one, so assertions see saved rows rather than tracked objects. Earlier tests leave their
 * rows in the shared database, so rows are created with fresh GUIDs and queries filter on them.
 * The last test reads translations through the services that Activate has just handed to
 * ServiceHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ZALMEZO.Common.Items;
using ZALMEZO.Common.Items.FastReport.SearchItem;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Domain.Entities;

namespace ZALMEZO.Tests;

[Collection("data")]
public class DataRepositoryTests
{
    readonly DataFixture data;

    /// <summary>
    /// xUnit creates a new instance for each test, so Activate runs before every test.
    /// </summary>
    public DataRepositoryTests(DataFixture data) => this.data = data.Activate();

    /// <summary>
    /// Builds an unsaved role with a fresh GUID. Id is not set here; after CommitChangesAsync the
    /// tests read role.Id, so the save fills it in.
    /// </summary>
    static t_Roles Role(string name) => new t_Roles { ObjectGUID = Guid.NewGuid(), Name = name, CreatedAt = DateTime.Now, CreatedBy = Guid.NewGuid(), IsEnabled = 1 };

    [Fact]
    public async Task GenericRepository_AddUpdateGetDelete_AreWrittenByCommitChanges()
    {
        using var uow = data.NewUnitOfWork();
        var role = await uow.RolesRepository.AddAsync(Role("first"));
        // Exactly one row is written, and only by this call; the add alone writes nothing.
        Assert.Equal(1, await uow.CommitChangesAsync());

        role.Name = "renamed";
        using (var other = data.NewUnitOfWork())
        {
            await other.RolesRepository.UpdateAsync(role);
            // Until CommitChangesAsync runs, the database keeps "first". GetByIdAsync returns that
            // stored value even in the unit of work that holds the update.
            Assert.Equal("first", (await other.RolesRepository.GetByIdAsync(role.Id)).Name);
            await other.CommitChangesAsync();
        }
        Assert.Equal("renamed", (await data.NewUnitOfWork().RolesRepository.GetByIdAsync(role.Id)).Name);
        // The filter runs in the database, so this match also depends on the other unit of work
        // having committed the rename.
        Assert.Contains((await uow.RolesRepository.GetAllAsync(x => x.Name == "renamed")).ToList(), x => x.Id == role.Id);

        using (var other = data.NewUnitOfWork())
        {
            Assert.True(await other.RolesRepository.DeleteByIdAsync(role.Id));
            await other.CommitChangesAsync();
            // Deleting an Id that no longer exists gives false rather than throwing.
            Assert.False(await other.RolesRepository.DeleteByIdAsync(role.Id));
        }
        // A missing row comes back as an entity with Id 0, not as null, which is why the test
        // checks Id.
        Assert.Equal(0, (await data.NewUnitOfWork().RolesRepository.GetByIdAsync(role.Id)).Id);
    }

    [Fact]
    public async Task UserRepository_AddList_IsFoundByGuid_StampedWithTheSessionUser()
    {
        var guid = Guid.NewGuid();
        using var uow = data.NewUnitOfWork();
        // No CommitChangesAsync follows, yet a fresh unit of work finds the user below, so AddList
        // saves on its own.
        var added = await uow.UserRepository.AddList(new List<t_UsersDto> { new t_UsersDto { ObjectGUID = guid, ObjectSid = "S-1-5-21-1", DomainObjectGUID = Guid.NewGuid(), SamAccountName = "ayse", PrincipalName = "ayse@corp.example", DisplayName = "Ayse", DistinguishedName = "CN=Ayse", Mail = "ayse@corp.example" } });
        Assert.True(added.IsOk);

        var found = await data.NewUnitOfWork().UserRepository.GetByGuid(guid);
        Assert.True(found.IsOk);
        Assert.Equal("ayse", ((t_UsersDto)found.Data).SamAccountName);
        // Read straight from the table: CreatedBy must be the fixture's session user, taken from
        // the request items.
        Assert.Equal(DataFixture.SessionUser, (await data.NewContext().t_Users.SingleAsync(x => x.ObjectGUID == guid)).CreatedBy);

        // An unknown GUID is still a successful result, with null Data.
        var missing = await uow.UserRepository.GetByGuid(Guid.NewGuid());
        Assert.True(missing.IsOk);
        Assert.Null(missing.Data);
    }

    [Fact]
    public async Task RolesRepository_GetByRolesName_NamesTheKnownGuidsOnly()
    {
        using var uow = data.NewUnitOfWork();
        var role = await uow.RolesRepository.AddAsync(Role("Help desk"));
        await uow.CommitChangesAsync();

        // One known GUID and one random one are passed. The result maps only the known one, so
        // unknown GUIDs are dropped rather than mapped to an empty name.
        var result = await uow.RolesRepository.GetByRolesName(new List<Guid> { role.ObjectGUID, Guid.NewGuid() });

        Assert.Equal(new Dictionary<Guid, string> { [role.ObjectGUID] = "Help desk" }, (Dictionary<Guid, string>)result.Data);
    }

    [Fact]
    public async Task RolesMapRepository_AddRolesByList_ThenDeleteRolesByList_MarksTheRowsDeleted()
    {
        var role = Guid.NewGuid();
        using var uow = data.NewUnitOfWork();
        // Two members are mapped to one new role GUID, so the query below can count exactly these
        // rows.
        var maps = new[] { Guid.NewGuid(), Guid.NewGuid() }.Select(m => new t_RolesMapDto { MemberObjectGUID = m, RoleObjectGUID = role, MemberType = 1, SearchBase = "" }).ToList();
        Assert.True((await uow.RolesMapRepository.AddRolesByList(maps)).IsOk);

        var ids = data.NewContext().t_RolesMap.Where(x => x.RoleObjectGUID == role).Select(x => x.Id).ToArray();
        Assert.Equal(2, ids.Length);
        // Deletes by row Id through a separate unit of work with no commit, so DeleteRolesByList
        // saves by itself.
        Assert.True((await data.NewUnitOfWork().RolesMapRepository.DeleteRolesByList(new[] { ids[0] })).IsOk);

        var rows = data.NewContext().t_RolesMap.Where(x => x.RoleObjectGUID == role).OrderBy(x => x.Id).ToList();
        // Ordered by Id, the deleted row reads 1 and the other keeps 0. Rows are flagged rather
        // than removed, and the flagged row's ModifiedBy records the session user.
        Assert.Equal(new[] { 1, 0 }, rows.Select(x => x.IsDeleted));
        Assert.Equal(DataFixture.SessionUser, rows[0].ModifiedBy);
    }

    [Fact]
    public async Task LookupsRepository_GetLogLookups_GivesEnabledGroupOneInOrder_AndSearchLogManagementFiltersByDayAndLookup()
    {
        // When this GUID is passed as the lookup below, events of both lookups are returned; the
        // test uses it as is.
        var all = Guid.Parse("10000000-0000-0000-0000-000000000000");
        var login = Guid.NewGuid();
        var device = Guid.NewGuid();
        using (var context = data.NewContext())
        {
            // Four cases: two enabled group 1 rows with OrderNum 2 and 1, one disabled group 1
            // row, and one enabled row of group 2. Only the first two may be listed, with Login
            // before Device.
            context.t_Lookups.AddRange(
                new t_Lookups { GroupId = 1, ObjectGUID = device, Name = "d", Description = "Device", OrderNum = 2, IsEnabled = 1, CreatedAt = DateTime.Now },
                new t_Lookups { GroupId = 1, ObjectGUID = login, Name = "l", Description = "Login", OrderNum = 1, IsEnabled = 1, CreatedAt = DateTime.Now },
                new t_Lookups { GroupId = 1, ObjectGUID = Guid.NewGuid(), Name = "x", Description = "Disabled", OrderNum = 0, IsEnabled = 0, CreatedAt = DateTime.Now },
                new t_Lookups { GroupId = 2, ObjectGUID = Guid.NewGuid(), Name = "o", Description = "Other group", OrderNum = 0, IsEnabled = 1, CreatedAt = DateTime.Now });
            // Three events: a login and a device event today, and a login three days back, so the
            // date filter and the lookup filter each change the count.
            foreach (var (lookup, day) in new[] { (login, 0), (device, 0), (login, -3) })
                context.t_EventLogs.Add(new t_EventLogs { LookupGuid = lookup, UserName = "u", EventTitle = "t", IPAddress = "127.0.0.1", EventHash = "h", CreatedAt = DateTime.Now.AddDays(day), CreatedBy = Guid.NewGuid() });
            await context.SaveChangesAsync();
        }
        var repository = data.NewUnitOfWork().LookupsRepository;

        var lookups = (List<KeyValuePair<Guid, string>>)(await repository.GetLogLookups()).Data;
        // Other tests may add lookups, so only these two keys are compared. Their order follows
        // OrderNum, not the order in which they were inserted.
        Assert.Equal(new[] { "Login", "Device" }, lookups.Where(x => x.Key == login || x.Key == device).Select(x => x.Value));
        Assert.DoesNotContain(lookups, x => x.Value == "Disabled" || x.Value == "Other group");

        var today = DateTime.Today;
        // Blocks on Result inside the local function. Results are narrowed to this test's two
        // lookups because event rows from other tests share the table.
        List<t_EventLogs> Search(Guid lookup, DateTime from, DateTime to) =>
            ((List<t_EventLogs>)repository.SearchLogManagement(new SearchLogManagementDto { LookupGuid = lookup, StartDate = from, EndDate = to }).Result.Data)
            .Where(x => x.LookupGuid == login || x.LookupGuid == device).ToList();
        // The events carry DateTime.Now while EndDate is today at midnight, so the end date covers
        // the whole day. The three checks give both of today's events, then only today's login,
        // then both logins once the range opens three days back.
        Assert.Equal(2, Search(all, today, today).Count);
        Assert.Single(Search(login, today, today));
        Assert.Equal(2, Search(login, today.AddDays(-3), today).Count);
    }

    [Fact]
    public async Task FastReportRepository_StoresAReport_ListsIt_GivesItsFile_AndBuildsTheProcessFilters()
    {
        var guid = Guid.NewGuid();
        using var uow = data.NewUnitOfWork();
        // A complete report with an order number is accepted.
        var added = await uow.FastReportReportsitory.AddReport(new t_FReportDto { OrderNum = 7, ReportName = "Devices", ReportGuid = guid, ReportByte = new byte[] { 1, 2, 3 } });
        Assert.True(added.IsOk, added.Message);
        // A report with only a name is refused with IsOk false rather than an exception.
        Assert.False((await uow.FastReportReportsitory.AddReport(new t_FReportDto { ReportName = "no order" })).IsOk);

        var listed = (List<t_ReportLookup>)(await uow.FastReportReportsitory.GetAllReportLookup(x => x.ReportGuid == guid)).Data;
        Assert.Equal("Devices", Assert.Single(listed).ReportName);
        // Passing 0 as the second argument leaves the list empty, where the call without it listed
        // the report.
        Assert.Empty((List<t_ReportLookup>)(await uow.FastReportReportsitory.GetAllReportLookup(x => x.ReportGuid == guid, 0)).Data);
        // The stored bytes come back unchanged when fetched by the report's GUID.
        Assert.Equal(new byte[] { 1, 2, 3 }, ((t_ReportFiles)(await uow.FastReportReportsitory.GetReportFileByGuid(guid)).Data).ReportByte);

        using (var context = data.NewContext())
        {
            // Two log rows share one owner, one with a device name and one with null. The filters
            // list the named device and list the owner only once.
            context.t_Logs.Add(new t_Logs { LogType = 1, DeviceOwner = "ayse", DeviceFriendlyName = "Pixel", TransactionOwner = "admin", UserObjectGUID = Guid.NewGuid(), DeviceObjectGUID = Guid.NewGuid(), IsEnabled = 1, CreatedAt = DateTime.Now });
            context.t_Logs.Add(new t_Logs { LogType = 1, DeviceOwner = "ayse", DeviceFriendlyName = null, TransactionOwner = "admin", UserObjectGUID = Guid.NewGuid(), DeviceObjectGUID = Guid.NewGuid(), IsEnabled = 1, CreatedAt = DateTime.Now });
            await context.SaveChangesAsync();
        }
        var filters = (FRProccessReportSearchItem)(await data.NewUnitOfWork().FastReportReportsitory.GetProccessSearchItem()).Data;
        Assert.Contains(filters.DeviceList, x => x.DeviceName == "Pixel");
        Assert.Single(filters.DeviceOwnerList, x => x.DeviceOwnerName == "ayse");
        // Only the first two process names are pinned, in this order.
        Assert.Equal(new[] { "Allow", "Block" }, filters.ProccessList.Select(x => x.ProccessName).Take(2));
    }

    [Fact]
    public async Task DomainRepository_GetByGuid_SkipsDeletedDomains()
    {
        var live = Guid.NewGuid();
        var deleted = Guid.NewGuid();
        using (var context = data.NewContext())
        {
            // Both rows have the same FQDN, so only the deletion flag decides whether a GUID is
            // found.
            foreach (var (guid, isDeleted) in new[] { (live, 0), (deleted, 1) })
                context.t_Domains.Add(new t_Domains { ObjectGUID = guid, ObjectSID = "S-1-5-21-9", FQDN = "corp.example", Port = 389, IsDeleted = isDeleted, CreatedAt = DateTime.Now });
            await context.SaveChangesAsync();
        }
        var repository = data.NewUnitOfWork().DomainRepository;

        Assert.Equal("corp.example", ((t_DomainsDto)(await repository.GetByGuid(live)).Data).FQDN);
        // A deleted domain gives null Data.
        Assert.Null((await repository.GetByGuid(deleted)).Data);
    }

    [Fact]
    public void TranslateHelper_ReadsTheFileOfTheRequestLanguage_AndGivesTheKeyWhenItHasNone()
    {
        // The files are written again on each run into the folder the fixture configured.
        Directory.CreateDirectory(DataFixture.LanguagesPath);
        File.WriteAllText(Path.Combine(DataFixture.LanguagesPath, "tr-TR.json"), "{\"Success\":\"Başarılı\"}");
        File.WriteAllText(Path.Combine(DataFixture.LanguagesPath, "en-US.json"), "{\"Success\":\"Succeeded\"}");
        var translate = ServiceHelper.GetTranslateHelper();

        // The language in use is kept between calls (and tests): switch to Turkish first, so the
        // English file is read now.
        data.HttpContext.Request.Headers["Accept-Language"] = "tr-TR";
        // The value is discarded; this call only makes Turkish the language that is held.
        _ = translate["Success"];
        data.HttpContext.Request.Headers["Accept-Language"] = "en-US";
        Assert.Equal("Succeeded", translate["Success"]);
        data.HttpContext.Request.Headers["Accept-Language"] = "tr-TR";
        Assert.Equal("Başarılı", translate["Success"]);
        // A key missing from the file comes back as the key itself.
        Assert.Equal("NoSuchKey", translate["NoSuchKey"]);
    }
}
