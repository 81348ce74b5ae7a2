using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using ZALMEZO.Common.Constants;
using ZALMEZO.Common.Enums;
using ZALMEZO.Common.Items;
using ZALMEZO.Data.Helpers;
using ZALMEZO.Domain.Dto;
using ZALMEZO.Services.Helpers;
using ZALMEZO.Services.Interfaces;
using ZENRILIO.Base;
using ZENRILIO.Extensions;
using ZENRILIO.Helpers;
using ZENRILIO.Items;
using static ZALMEZO.Tests.ApiFixture;

namespace ZALMEZO.Tests;

/// <summary>
/// The directory jobs on the Active Directory stand-in that tests/run.sh starts (stubs/Directory).
/// </summary>
[Collection("api")]
public class DirectoryTests(ApiFixture api)
{
    static readonly Guid Domain = new("73C4B09C-E913-5020-8E53-BD2C9591C661");
    const string Ldap = "LDAP://127.0.0.1:389";

    static Guid GuidOf(string filter) =>
        new((byte[])new DirectorySearcher(new DirectoryEntry(Ldap, null, null, AuthenticationTypes.None)) { Filter = filter }.FindOne().Properties["objectGUID"][0]);

    static t_DomainsDto Clear() => new() { IsEnabled = 1, MobileAttribute = "mobile", CreatedAt = DateTime.Now, ObjectGUID = Domain, FQDN = "127.0.0.1", Port = 389, UserName = "svc-zalmezo", Password = "Svc-Pass1", AdAuthentication = 1, NetBIOS = "CORP", ObjectSID = "S-1-5-21-1111111111-2222222222-3333333333" };


    static async Task<JsonElement> Login(HttpClient client, string user, string password) => await Post(client, "Login/LoginZALMEZO", new { username = user, password, domain = Domain });

    static LoginUserGroupItem User(Guid role, string samAccountName)
    {
        var user = new LoginUserGroupItem();
        user.User.SamAccountName = samAccountName;
        user.User.UserPrincipalName = samAccountName + "@corp.example";
        user.DomainObjectGuid = Domain;
        user.Roles.Add(new RoleGuidItem { RoleGuid = role });
        return user;
    }

    /// <summary>
    /// Calls made through the program's DI, inside a request of a signed-in user with this role.
    /// </summary>
    T Service<T>(IServiceScope scope, Guid role, string samAccountName = "admin")
    {
        var context = new DefaultHttpContext();
        context.Items["LoginUserGroupItem"] = User(role, samAccountName);
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
        return scope.ServiceProvider.GetRequiredService<T>();
    }

    [Fact]
    public async Task LoginZALMEZO_DirectoryUser_GetsTheRolesMappedToHimAndToHisGroup_AndIsRefusedAWrongPassword()
    {
        var root = await api.RootClient();
        await Post(root, "Settings/SmsSettingUpdate", new { isSmsEnable = false, isCaptchaEnable = false });
        object Member(string filter, string sam, int type) => new { objectGUID = GuidOf(filter), objectSid = "S-1-5", samAccountName = sam, principalName = sam, objectType = type, domainObjectGUID = Domain, createdAt = DateTime.Now };
        Assert.True((await Post(root, "RolesMap/AddUserAndRoleMap", new { roleGuid = ScopeConstants.RoleReportOperators, users = new[] { Member("(cn=Report Readers)", "Report Readers", 2) } })).GetProperty("isOk").GetBoolean());
        await Post(root, "RolesMap/AddUserAndRoleMap", new { roleGuid = ScopeConstants.RoleHelpDeskOperator, users = new[] { Member("(sAMAccountName=ayse)", "ayse", 1) } });

        var login = await Login(api.Client(), "CORP\\ayse", "Ayse-Pass1");
        var claim = new JwtSecurityToken(login.GetProperty("data").GetString()).Claims.First(c => c.Type == "unique_name").Value;
        var user = JsonSerializer.Deserialize<LoginUserGroupItem>(claim);
        Assert.Equal("ayse", user.User.SamAccountName);
        Assert.Equal(new[] { ScopeConstants.RoleHelpDeskOperator, ScopeConstants.RoleReportOperators }.OrderBy(x => x), user.Roles.Select(r => r.RoleGuid).OrderBy(x => x));

        Assert.True((await Login(api.Client(), "ayse", "Ayse-Pass1")).GetProperty("isOk").GetBoolean());
        Assert.False((await Login(api.Client(), "ayse", "wrong")).GetProperty("isOk").GetBoolean());
        Assert.True(await ActiveDirectoryHelper.Instance.CheckCredentials(new LoginRequestItem { Username = "CORP\\ayse", Password = "Ayse-Pass1" }, Clear()));
    }

    [Fact]
    public async Task RolesMap_GetUsersByDomain_AddUserAndRoleMap_GetRoleMapsByRoleGuid_DeleteAll_AndGetOUList()
    {
        var root = await api.RootClient();
        var everyone = await Post(root, "RolesMap/GetUsersByDomain", new { samAccountName = "", domain = new { objectGUID = Domain, fqdn = "x", objectSID = "x", port = 389, createdAt = DateTime.Now } });
        Assert.Equal(new[] { "Mobile Admins", "Report Readers", "ayse", "deniz", "mehmet", "svc-zalmezo" }, everyone.GetProperty("data").EnumerateArray().Select(x => x.GetProperty("samAccountName").GetString()).OrderBy(x => x, StringComparer.Ordinal));
        var found = await Post(root, "RolesMap/GetUsersByDomain", new { samAccountName = "meh", domain = new { objectGUID = Domain, fqdn = "x", objectSID = "x", port = 389, createdAt = DateTime.Now } });
        var mehmet = Assert.Single(found.GetProperty("data").EnumerateArray());
        Assert.Equal("cn=Mehmet Kaya,ou=IT,dc=corp,dc=example", mehmet.GetProperty("distinguishedName").GetString());

        var staff = (await Post(root, "RolesMap/GetOUList?filter=Sta", new { })).GetProperty("data");
        var ou = Assert.Single(staff.EnumerateArray());
        Assert.Equal("Staff", ou.GetProperty("name").GetString());

        Assert.True((await Post(root, "RolesMap/AddUserAndRoleMap", new { roleGuid = ScopeConstants.RoleAdministrators, searchBase = ou.GetProperty("objectGuid").GetString(), users = new[] { mehmet } })).GetProperty("isOk").GetBoolean());
        var maps = (await root.GetFromJsonAsync<JsonElement>($"api/zalmezo/RolesMap/GetRoleMapsByRoleGuid?roleGuid={ScopeConstants.RoleAdministrators}")).GetProperty("data");
        var map = Assert.Single(maps.EnumerateArray(), m => m.GetProperty("memberObjectGuid").GetGuid() == GuidOf("(sAMAccountName=mehmet)"));
        Assert.Equal(("mehmet", "Mehmet Kaya", "ou=Staff,dc=corp,dc=example"), (map.GetProperty("userName").GetString(), map.GetProperty("displayName").GetString(), map.GetProperty("searchBaseDistinguishedName").GetString()));

        Assert.True((await Post(root, "RolesMap/DeleteAll", new[] { map.GetProperty("id").GetInt64() })).GetProperty("isOk").GetBoolean());
        maps = (await root.GetFromJsonAsync<JsonElement>($"api/zalmezo/RolesMap/GetRoleMapsByRoleGuid?roleGuid={ScopeConstants.RoleAdministrators}")).GetProperty("data");
        Assert.DoesNotContain(maps.EnumerateArray(), m => m.GetProperty("id").GetInt64() == map.GetProperty("id").GetInt64());
    }

    [Fact]
    public async Task RemoveCacheZALMEZO_RemovesTheEntryThatDomainServiceAddSetForTheSignedInDirectoryUser()
    {
        var client = api.Client();
        IDomainService<t_DomainsDto> Domains() => Service<IDomainService<t_DomainsDto>>(api.Services.CreateScope(), ScopeConstants.RoleAdministrators, "ayse");
        client.DefaultRequestHeaders.Authorization = new("Bearer", (await new ZALMEZO.Services.Services.TokenService().GetTokenAsync(User(ScopeConstants.RoleAdministrators, "ayse"))).TokenHandler);
        async Task<int> Remove() => (await Body(await client.PostAsync("api/zalmezo/Login/RemoveCacheZALMEZO", null))).GetProperty("statusCode").GetInt32();
        // The entry of an ayse of another domain is not hers.
        var other = User(ScopeConstants.RoleAdministrators, "ayse");
        other.DomainObjectGuid = Guid.NewGuid();
        new UserSessionHelper().SetUser(new DefaultHttpContext(), other);
        Assert.Equal(400, await Remove());

        Assert.True((await Domains().DeleteById(Domain.ToString())).IsOk);
        Assert.Equal(Domain, (Guid)(await Domains().Add(Clear())).Data);
        Assert.Equal(200, await Remove());
        Assert.Equal(400, await Remove());
    }

    [Fact]
    public async Task GetActiveDirectoryAttributes_ListsTheUserClassAttributes()
    {
        var names = (await Post(await api.RootClient(), $"Settings/GetActiveDirectoryAttributes?pDomain={Domain}", new { })).GetProperty("data").EnumerateArray().Select(x => x.GetString()).ToList();

        Assert.Contains("mobile", names);
        Assert.Contains("sAMAccountName", names);
        Assert.Contains("cn", names);
    }

    [Fact]
    public async Task DomainService_AddsTestsUpdatesListsAndDeletesADomain_AndGivesTheClearDomain()
    {
        api.Client();
        // One scope a call, as one request a call.
        IDomainService<t_DomainsDto> Domains() => Service<IDomainService<t_DomainsDto>>(api.Services.CreateScope(), ScopeConstants.RoleAdministrators);

        Assert.Contains(Domain.ToString(), JsonSerializer.Serialize((object)(await Domains().GetAllForLogin()).Data), StringComparison.OrdinalIgnoreCase);
        Assert.True((await Domains().ConnectionTest(Clear())).IsOk);
        var bad = Clear();
        bad.Password = "wrong";
        Assert.False((await Domains().ConnectionTest(bad)).IsOk);
        Assert.Equal("Svc-Pass1", ((t_DomainsDto)(await Domains().CurrentClearDomainInfo()).Data).Password);

        Assert.True((await Domains().DeleteById(Domain.ToString())).IsOk);
        Assert.Null((await Domains().GetAll()).Data);
        Assert.Equal(Domain, (Guid)(await Domains().Add(Clear())).Data);
        var changed = Clear();
        changed.MobileAttribute = "telephoneNumber";
        Assert.True((await Domains().Add(changed)).IsOk);
        Assert.Equal("telephoneNumber", Assert.Single((IEnumerable<t_DomainsDto>)(await Domains().GetAll()).Data).MobileAttribute);
        var update = Assert.Single((IEnumerable<t_DomainsDto>)(await Domains().GetAll()).Data);
        update.MobileAttribute = "mobile";
        Assert.True((await Domains().Update(update)).IsOk);
        var domain = Assert.Single((IEnumerable<t_DomainsDto>)(await Domains().GetAll()).Data);
        Assert.Equal(("CORP", "mobile", "Svc-Pass1"), (domain.NetBIOS, domain.MobileAttribute, domain.Password.ToDecrypt(GuidConstants.EncryptionKey)));
    }

    [Fact]
    public async Task GetGroupInfoByUserGuid_GivesTheUsersGroups()
    {
        api.Client();
        using var scope = api.Services.CreateScope();

        var groups = await Service<IUsersService>(scope, ScopeConstants.RoleAdministrators).GetGroupInfoByUserGuid(GuidOf("(sAMAccountName=mehmet)"), Clear());

        Assert.Equal(new[] { GuidOf("(cn=Mobile Admins)") }, groups);
    }

    [Fact]
    public async Task AdDeviceHelper_ListsSearchesShowsAllowsAndBlocksDevices()
    {
        api.Client();
        using var scope = api.Services.CreateScope();
        Service<IUsersService>(scope, ScopeConstants.RoleAdministrators);
        var devices = AdDeviceHelper.Instance;
        var ayse = GuidOf("(sAMAccountName=ayse)").ToString();

        var mine = (List<DeviceItem>)(await devices.GetDevices(new RequestItem { ObjectGUID = ayse }, Clear())).Data;
        Assert.Equal(new[] { "IPHONE1", "PIXEL1" }, mine.Select(d => d.Id).OrderBy(x => x));
        var pixels = (List<DeviceItem>)(await devices.GetDevices2(new RequestItem { ObjectGUID = Guid.Empty.ToString(), DeviceModel = "Pixel" }, Clear())).Data;
        Assert.Equal("PIXEL1", Assert.Single(pixels).Id);
        Assert.NotNull((await devices.GetAllDeviceModels(new RequestItem { ObjectGUID = Guid.Empty.ToString() }, Clear())).Data);
        var pixel = pixels[0].ObjectGUID.ToString();
        Assert.Equal(DeviceAccessState.Blocked, ((DeviceItem)(await devices.GetDeviceDetails(new RequestItem { ObjectGUID = pixel }, Clear())).Data).DeviceAccessState);

        // The found device's own id goes on its owner's allowed list, whatever id the request names.
        Assert.True((await devices.AllowDevice(new RequestItem { ObjectGUID = pixel, DeviceId = "IPHONE1" }, Clear(), new List<string>())).IsOk);
        Assert.Contains("PIXEL1", new DirectorySearcher(new DirectoryEntry(Ldap, null, null, AuthenticationTypes.None)) { Filter = "(sAMAccountName=ayse)" }.FindOne().Properties["msExchMobileAllowedDeviceIDs"].Cast<string>());
        Assert.Equal(DeviceAccessState.Allowed, ((DeviceItem)(await devices.GetDeviceDetails(new RequestItem { ObjectGUID = pixel }, Clear())).Data).DeviceAccessState);
        Assert.True((await devices.BlockDevice(new RequestItem { ObjectGUID = pixel, DeviceId = "PIXEL1" }, Clear())).IsOk);
        Assert.Equal(DeviceAccessState.Blocked, ((DeviceItem)(await devices.GetDeviceDetails(new RequestItem { ObjectGUID = pixel }, Clear())).Data).DeviceAccessState);

        var owners = (List<UserItem>)(await devices.MakeSearch(new RequestItem { ObjectGUID = Guid.Empty.ToString(), DeviceId = "IPAD1", NameSurname = "Kaya" }, Clear())).Data;
        Assert.Equal("mehmet", Assert.Single(owners).UserName);
        // An owner whose name holds a comma ("Demir, Deniz").
        var galaxy = Assert.Single((List<DeviceItem>)(await devices.GetDevices2(new RequestItem { ObjectGUID = Guid.Empty.ToString(), DeviceModel = "Galaxy" }, Clear())).Data);
        Assert.Equal("Demir, Deniz", galaxy.ExchUserDisplayName);

        void SignIn(LoginUserGroupItem user) => scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { Items = { ["LoginUserGroupItem"] = user } };
        // A helpdesk operator limited to IT may not block a device of Staff.
        var helpdesk = User(ScopeConstants.RoleHelpDeskOperator, "mehmet");
        (helpdesk.Roles[0].SearchBase, helpdesk.Roles[0].SearchBaseDistinguishedName) = ("IT", "ou=IT,dc=corp,dc=example");
        SignIn(helpdesk);
        Assert.False((await devices.BlockDevice(new RequestItem { ObjectGUID = pixel }, Clear())).IsOk);
        // A user with neither role lists only his own devices, even when he names no user.
        var plain = User(ScopeConstants.RoleHelpDeskOperator, "mehmet");
        plain.Roles.Clear();
        plain.User.ObjectGuid = GuidOf("(sAMAccountName=mehmet)");
        SignIn(plain);
        Assert.Equal("IPAD1", Assert.Single((List<DeviceItem>)(await devices.GetDevices(new RequestItem { ObjectGUID = Guid.Empty.ToString() }, Clear())).Data).Id);
    }

    [Fact]
    public void RefreshAdUsersOrGroups_ListsTheUsersThenTheGroupsTheFilterMatches()
    {
        Shared.ZENRILIOSettings = new ZENRILIOSettingsItem { ActiveDirectorySettings = new ActiveDirectorySettingsItem { Domain = "127.0.0.1", Port = 389, UserName = "cn=ZALMEZO Service,ou=IT,dc=corp,dc=example", Password = "Svc-Pass1" } };
        var shared = new Shared();

        shared.RefreshAdUsersOrGroups("Kaya");
        Assert.Equal(new[] { "mehmet" }, shared.AdUsersOrGroups.Select(x => x.Name));

        shared.RefreshAdUsersOrGroups("Readers");
        var group = Assert.Single(shared.AdUsersOrGroups);
        Assert.Equal(("Report Readers", LdapItemTypeEnum.Group), (group.Name, group.ItemType));
    }
}
