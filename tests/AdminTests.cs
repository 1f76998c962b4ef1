/*
 * Exercises the administration pages through their page methods: centre and doctor-group rights,
 * clients, coupons, departments, groups, MIS buttons, software switches, SMS setups, staff chat
 * and notices, plus an occasion greeting kept in a separate class. Most tests sign in a fresh user
 * through SignedIn and save a record with id 0. They read the returned MessageID as the new key,
 * then save again with that key to modify before listing, checking codes and deleting. Several
 * checks cross pages or users to prove that a saved setting changes what another page or a later
 * sign-in sees. Some read the database directly through Db.Scalar.
 */
using System.Net;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>The administration pages' jobs, through their page methods.</summary>
public class AdminTests
{
    /// <summary>
    /// Page paths relative to the site root, passed to CallAsync as the page whose method is
    /// called.
    /// </summary>
    private const string CentreRights = "Navigation/SoftwareInfo/AssignCentrePermission.aspx", Clients = "Navigation/SoftwareInfo/ClientDetail.aspx",
        Coupons = "Navigation/SoftwareInfo/CouponDetail.aspx", DoctorGroups = "Navigation/SoftwareInfo/DoctorGroupPermission.aspx",
        MisRights = "Navigation/SoftwareInfo/MISPermission.aspx", Sms = "Navigation/SoftwareInfo/SMSSetting.aspx",
        Switches = "Navigation/SoftwareInfo/SoftwareSetting.aspx", Departments = "Navigation/GeneralMaster/Department.aspx",
        Groups = "Navigation/GeneralMaster/Group.aspx", Chat = "Navigation/Chat/ChatDetail.aspx", Notices = "Navigation/Chat/NotificationDetail.aspx";

    /// <summary>
    /// Creates a user of the given type and returns a client signed in as that user; the caller
    /// disposes the Site. It is internal so that the occasion tests can reuse it.
    /// </summary>
    internal static Task<Site> SignedIn(string name, int userType = 0)
    {
        Db.CreateUser(name, userType: userType);
        return Site.SignedInAsync(name);
    }

    /// <summary>
    /// Joins one property of every array element with "|". ToString lets number and string
    /// properties both work, and an empty array gives "", which the tests use to assert an empty
    /// list.
    /// </summary>
    internal static string Names(JsonElement list, string property) =>
        string.Join("|", list.EnumerateArray().Select(e => e.GetProperty(property).ToString()));

    private static string Message(JsonElement reply) => reply.GetProperty("MessageName").GetString();

    /// <summary>
    /// Inserts a centre whose code and name are both the given text and returns the generated
    /// CentreID, so tests get a centre with no permission rows yet.
    /// </summary>
    private static int Centre(string name) =>
        (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));

    [Fact]
    public async Task EveryPageOpensFromTheMenuAndIsSentToTheExpiryNotice()
    {
        Db.CreateUser("admin.pages");
        // Redirects are not followed, so each page's own redirect status and target can be
        // checked.
        using var site = new Site(followRedirects: false);
        await site.SignInAsync("admin.pages");
        await site.GetAsync("Navigation/Dashboard/UserHome.aspx");
        var names = new[] { "Centre Permission", "Client Detail", "Coupon Detail", "Doctor Group Permission", "MIS Permission", "Occasion Detail",
            "SMS Setting", "Software Setting", "Department Master", "Group Master", "Staff Chat", "Notification Detail", "Compliment Type" };
        foreach (var name in names)
        {
            // GetNavigationLink returns strings of the form name, dash, URL. The entry for this
            // menu name is picked, the name and dash are cut off, and "../../" is removed so the
            // path works from the root. For example, "Group
            // Master-../../Navigation/GeneralMaster/Group.aspx" would become
            // "Navigation/GeneralMaster/Group.aspx".
            var link = (await site.CallAsync("MainHelper.aspx", "GetNavigationLink", new { Navigation = name })).EnumerateArray()
                .Select(l => l.GetString()).Single(l => l.StartsWith(name + "-"))[(name.Length + 1)..].Replace("../../", "");
            var response = await site.GetAsync(link);
            // The name is paired with the status so that a failing assertion shows which menu
            // entry broke; every page must answer 302 Found.
            Assert.Equal((name, HttpStatusCode.Found), (name, response.StatusCode));
            // Each redirect must point to the SoftwareExpired anchor on Default.aspx.
            Assert.EndsWith("/Default.aspx#SoftwareExpired", response.Headers.Location?.OriginalString);
        }
    }

    [Fact]
    public async Task JobsRefuseCallersWithoutASession()
    {
        // No sign-in here. CallRawAsync exposes the HTTP status, and each listed method must
        // answer 403, including the one called without arguments.
        using var site = new Site();
        foreach (var (page, method, args) in new (string, string, object)[] { (Clients, "GetClientDetail", new { ID = 0 }), (Switches, "GetPermissionDetail", new { RoleID = 1, UserID = 0 }),
            (Chat, "savemessage", new { Message = "x", UserID = 1 }), (Notices, "GetNotificationDetail", null) })
            Assert.Equal(HttpStatusCode.Forbidden, (await site.CallRawAsync(page, method, args)).StatusCode);
    }

    [Fact]
    public async Task CentreRightsSavedHereDecideTheCentresAUserIsOffered()
    {
        using var admin = await SignedIn("admin.centres");
        var centre = Centre("Admin Rights Centre");
        var user = Db.CreateUser("admin.centres.user");
        // Reads this user's row for the test centre afresh from FillCentreDetail on each call.
        async Task<JsonElement> Row() => (await admin.CallAsync(CentreRights, "FillCentreDetail", new { ID = user })).EnumerateArray().Single(c => c.GetProperty("CentreID").GetInt32() == centre);
        // Before anything is saved, the centre is listed for the user but not active.
        Assert.False((await Row()).GetProperty("Active").GetBoolean());
        Assert.Contains("admin.centres.user", Names(await admin.CallAsync(CentreRights, "FillUserDetail"), "UserName"));
        // UpdateDetail ticks one centre and replies with the whole list. The tick must be held
        // between calls, because SaveCentrePermissionList receives only the user ID, then writes
        // the list and answers "".
        var ticked = await admin.CallAsync(CentreRights, "UpdateDetail", new { ID = centre, Status = true });
        Assert.True(ticked.EnumerateArray().Single(c => c.GetProperty("CentreID").GetInt32() == centre).GetProperty("Active").GetBoolean());
        Assert.Equal("", (await admin.CallAsync(CentreRights, "SaveCentrePermissionList", new { ID = user })).GetString());
        // A new sign-in as that user must now find the centre in the client page's centre choices.
        using (var site = await Site.SignedInAsync("admin.centres.user"))
            Assert.Contains("Admin Rights Centre", Names(await site.CallAsync(Clients, "BindComboBox", new { BindFor = "ddlcentre" }), "CentreName"));

        var granted = await Row();
        // A saved row has a positive ID as well as the tick.
        Assert.True(granted.GetProperty("ID").GetInt32() > 0 && granted.GetProperty("Active").GetBoolean());
        await admin.CallAsync(CentreRights, "UpdateDetail", new { ID = centre, Status = false });
        await admin.CallAsync(CentreRights, "SaveCentrePermissionList", new { ID = user });
        using (var site = await Site.SignedInAsync("admin.centres.user"))
            Assert.DoesNotContain("Admin Rights Centre", Names(await site.CallAsync(Clients, "BindComboBox", new { BindFor = "ddlcentre" }), "CentreName"));
        // Exactly one row remains for the pair, so unticking and saving again updated the saved
        // row rather than adding a second one.
        Assert.Equal(1L, Db.Scalar("select count(*) from Company_CentrePermissionDetail where UserID = @u and CentreID = @c", ("u", user), ("c", centre)));
    }

    [Fact]
    public async Task ClientsAreKeptPerCentre()
    {
        using var site = await SignedIn("admin.clients");
        var centre = Centre("Client Centre");
        // Save with id 0 adds a client, and an existing id modifies it; the add reply's MessageID
        // is the new ClientID.
        Task<JsonElement> Save(int id, string code, string name, int centreId, bool active) =>
            site.CallAsync(Clients, "Save", new { obj = new { ClientID = id, CentreID = centreId, ClientCode = code, ClientName = name, Active = active } });
        var saved = await Save(0, "ACL-1", "Client One", centre, true);
        Assert.Equal("Save Done", Message(saved));
        var id = saved.GetProperty("MessageID").GetInt32();
        // A second client under centre 1 shows that listing by centre filters.
        await Save(0, "ACL-2", "Client Two", 1, true);
        // A centre ID lists only that centre's clients, while ID 0 must also include the client of
        // centre 1.
        Assert.Equal("Client One", Names(await site.CallAsync(Clients, "GetClientDetail", new { ID = centre }), "ClientName"));
        Assert.Contains("Client Two", Names(await site.CallAsync(Clients, "GetClientDetail", new { ID = 0 }), "ClientName"));
        Assert.Equal("Modify Done", Message(await Save(id, "ACL-1", "Client One B", centre, false)));
        var client = await site.CallAsync(Clients, "GetClientDetailByID", new { ID = id });
        Assert.Equal(("Client One B", centre, false), (client.GetProperty("ClientName").GetString(), client.GetProperty("CentreID").GetInt32(), client.GetProperty("Active").GetBoolean()));
        // CodeExist answers "OK" for a taken code and "" for a free one. Lower-case "acl-1"
        // matching the saved "ACL-1" shows the check ignores case.
        Assert.Equal(("OK", ""), ((await site.CallAsync(Clients, "CodeExist", new { Code = "acl-1" })).GetString(), (await site.CallAsync(Clients, "CodeExist", new { Code = "ACL-9" })).GetString()));
        // Delete answers "1"; the centre's list is then empty, so Names gives "".
        Assert.Equal("1", (await site.CallAsync(Clients, "DeleteDetailListByID", new { ID = id })).GetString());
        Assert.Equal("", Names(await site.CallAsync(Clients, "GetClientDetail", new { ID = centre }), "ClientName"));
    }

    [Fact]
    public async Task CouponsAreSavedWithTheirAuthorityAndRefuseABadDiscount()
    {
        using var site = await SignedIn("admin.coupons");
        // Code "HA" selects the heads offered. Names are sorted ordinally so the reply's order
        // doesn't matter, and ordinal order puts capital "Choose" before "Pathology".
        var authorities = await site.CallAsync(Coupons, "BindComboBox", new { BindFor = "ddlauthority", Code = "HA" });
        Assert.Equal("Choose|Pathology|Radiology", string.Join("|", Names(authorities, "HeadDetailName").Split('|').Order(StringComparer.Ordinal)));
        // DiscountPer is sent as text so that a non-numeric value can be tried. The authority sent
        // here is reported as Pathology in the listing.
        Task<JsonElement> Save(int id, string code, string discount) => site.CallAsync(Coupons, "Save", new { obj = new
            { CouponID = id, CouponCode = code, AuthorityID = 2000, DiscountPer = discount, IsUsed = false, RefID = 0, UsedBy = 0, UserAt = "", Active = true } });
        var saved = await Save(0, "ACP-10", "10");
        var id = saved.GetProperty("MessageID").GetInt32();
        Assert.Equal("Modify Done", Message(await Save(id, "ACP-10", "12.5")));
        var coupon = (await site.CallAsync(Coupons, "GetCouponDetail")).EnumerateArray().Single(c => c.GetProperty("CouponID").GetInt32() == id);
        // The 12.5 discount comes back as text with two decimals, "12.50".
        Assert.Equal(("ACP-10", "Pathology", "12.50"), (coupon.GetProperty("CouponCode").GetString(), coupon.GetProperty("Authority").GetString(), coupon.GetProperty("DiscountPer").GetString()));
        Assert.Equal("ACP-10", (await site.CallAsync(Coupons, "GetCouponByID", new { ID = id })).GetProperty("CouponCode").GetString());
        Assert.Equal("OK", (await site.CallAsync(Coupons, "CodeExist", new { Code = "ACP-10" })).GetString());
        // A discount of "ten" is refused, and the reply's MessageName is empty.
        Assert.Equal("", Message(await Save(0, "ACP-20", "ten")));
        Assert.Equal("1", (await site.CallAsync(Coupons, "DeleteCouponByID", new { ID = id })).GetString());
        // No code with the ACP- prefix is left, which also shows that the "ten" coupon was never
        // stored.
        Assert.DoesNotContain("ACP-", Names(await site.CallAsync(Coupons, "GetCouponDetail"), "CouponCode"));
    }

    [Fact]
    public async Task DepartmentsAreSavedWithTheirAccountHead()
    {
        using var site = await SignedIn("admin.departments");
        // Exactly two account heads are offered, compared in ordinal order.
        Assert.Equal("Pathology|Radiology", string.Join("|", Names(await site.CallAsync(Departments, "BindComboBox", new { BindFor = "ddlaccount" }), "HeadDetailName").Split('|').Order(StringComparer.Ordinal)));
        // The AccountID sent here is reported as Radiology by GetDepartmentByID.
        Task<JsonElement> Save(int id, string name) => site.CallAsync(Departments, "Save", new { obj = new
            { DepartmentID = id, DepartmentCode = "ADP-1", DepartmentName = name, TechnicianDesigation = "Technician", AccountID = 2001, OrderNo = 3, Active = true } });
        var id = (await Save(0, "Admin Imaging")).GetProperty("MessageID").GetInt32();
        Assert.Equal("Modify Done", Message(await Save(id, "Admin Imaging B")));
        var department = await site.CallAsync(Departments, "GetDepartmentByID", new { ID = id });
        Assert.Equal(("Admin Imaging B", "Radiology", 3), (department.GetProperty("DepartmentName").GetString(), department.GetProperty("AccountName").GetString(), department.GetProperty("OrderNo").GetInt32()));
        Assert.Contains("Admin Imaging B", Names(await site.CallAsync(Departments, "GetDepartmentDetail"), "DepartmentName"));
        // The code check ignores case here too.
        Assert.Equal("OK", (await site.CallAsync(Departments, "CodeExist", new { Code = "adp-1" })).GetString());
        // Deleting answers "Work Done", and afterwards the code is free again.
        Assert.Equal("Work Done", Message(await site.CallAsync(Departments, "DeleteDepartmentByID", new { ID = id })));
        Assert.Equal("", (await site.CallAsync(Departments, "CodeExist", new { Code = "ADP-1" })).GetString());
        Assert.DoesNotContain("Admin Imaging", Names(await site.CallAsync(Departments, "GetDepartmentDetail"), "DepartmentName"));
    }

    /// <summary>
    /// Adds a group with id 0 and returns the new GroupID from MessageID. The doctor-group test
    /// reuses it, and GroupType comes back unchanged from GetGroupByID.
    /// </summary>
    internal static async Task<int> SaveGroup(Site site, string code, string name, int departmentId = 0) =>
        (await site.CallAsync(Groups, "Save", new { obj = new
        { GroupID = 0, GroupCode = code, Groupname = name, OrderNo = 1, DepartmentID = departmentId, GroupType = "2002", SampleRequired = true, ResultType = "N", Active = true } }))
        .GetProperty("MessageID").GetInt32();

    [Fact]
    public async Task GroupsAreSavedUnderADepartment()
    {
        using var site = await SignedIn("admin.groups");
        var department = (await site.CallAsync(Departments, "Save", new { obj = new { DepartmentID = 0, DepartmentCode = "AGD-1", DepartmentName = "Admin Serology", AccountID = 0, OrderNo = 1, Active = true } })).GetProperty("MessageID").GetInt32();
        Assert.Contains("Admin Serology", Names(await site.CallAsync(Groups, "BindComboBox", new { BindFor = "ddldepartment" }), "DepartmentName"));
        // Ordinal sorting puts lower-case "choose" after the capitalised names.
        Assert.Equal("Pathology|Radiology|choose", string.Join("|", Names(await site.CallAsync(Groups, "BindComboBox", new { BindFor = "ddlgrouptype" }), "HeadDetailName").Split('|').Order(StringComparer.Ordinal)));
        var id = await SaveGroup(site, "AGR-1", "Widal", department);
        var group = await site.CallAsync(Groups, "GetGroupByID", new { ID = id });
        Assert.Equal(("Widal", department, "2002", true), (group.GetProperty("Groupname").GetString(), group.GetProperty("DepartmentID").GetInt32(), group.GetProperty("GroupType").GetString(), group.GetProperty("SampleRequired").GetBoolean()));
        // Each listed group carries its department's name alongside its DepartmentID.
        var listed = (await site.CallAsync(Groups, "GetGroupDetail")).EnumerateArray().Single(g => g.GetProperty("GroupID").GetInt32() == id);
        Assert.Equal("Admin Serology", listed.GetProperty("DepartmentName").GetString());
        Assert.Equal("OK", (await site.CallAsync(Groups, "CodeExist", new { Code = "AGR-1" })).GetString());
        Assert.Equal("Work Done", Message(await site.CallAsync(Groups, "DeleteGroupByID", new { ID = id })));
        Assert.Equal("", (await site.CallAsync(Groups, "CodeExist", new { Code = "AGR-1" })).GetString());
    }

    [Fact]
    public async Task DoctorGroupRightsAreTickedAndSavedPerDoctor()
    {
        using var site = await SignedIn("admin.doctorgroups");
        // The doctor is inserted directly; FillUserDetail lists it as code, " | " and name.
        var doctor = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName) values ('ADG', 'Dr Admin') returning DoctorID");
        var (granted, other) = (await SaveGroup(site, "ADG-1", "Admin Group One"), await SaveGroup(site, "ADG-2", "Admin Group Two"));
        Assert.Contains("ADG | Dr Admin", Names(await site.CallAsync(DoctorGroups, "FillUserDetail"), "UserName"));
        // Here FillCentreDetail lists groups: CentreID holds the group id and Code holds the group
        // code. Rights reduces the two test groups to "code:ticked:saved" text sorted by code,
        // where saved means the row has a positive ID.
        async Task<string> Rights() => string.Join(" ", (await site.CallAsync(DoctorGroups, "FillCentreDetail", new { ID = doctor })).EnumerateArray()
            .Where(g => g.GetProperty("CentreID").GetInt32() is var id && (id == granted || id == other)).OrderBy(g => g.GetProperty("Code").GetString())
            .Select(g => $"{g.GetProperty("Code").GetString()}:{g.GetProperty("Active").GetBoolean()}:{g.GetProperty("ID").GetInt32() > 0}"));
        // Nothing is saved yet, so both groups are unticked and have no row.
        Assert.Equal("ADG-1:False:False ADG-2:False:False", await Rights());
        await site.CallAsync(DoctorGroups, "UpdateDetail", new { ID = granted, Status = true });
        await site.CallAsync(DoctorGroups, "SaveCentrePermissionList", new { ID = doctor });
        // Saving also writes a row for the unticked group, so ADG-2 shows True in third place
        // while staying unticked. The count below shows that one row has Status set.
        Assert.Equal("ADG-1:True:True ADG-2:False:True", await Rights());
        Assert.Equal(1L, Db.Scalar("select count(*) from Doctor_GroupPermission where DoctorID = @d and Status", ("d", doctor)));
    }

    [Fact]
    public async Task MisButtonsAreSeededOnceAndGrantedOneByOne()
    {
        using var site = await SignedIn("admin.mis");
        // Button 801 is inserted directly so that SavePermission has a known button to seed for
        // the user.
        Db.Scalar("insert into Menu_MenuProcedure (ButtonID, ButtonName, ReportName, ProcedureName) values (801, 'Admin Daily', 'Daily takings', 'Report_AdminDaily')");
        var user = Db.CreateUser("admin.mis.user", userType: 1);
        // SavePermission runs twice and must answer "Save Permission" both times. The Single
        // lookup below then proves the repeat did not duplicate button 801.
        for (var i = 0; i < 2; i++)
            Assert.Equal("Save Permission", Message(await site.CallAsync(MisRights, "SavePermission", new { RoleID = 0, UserID = user })));
        async Task<JsonElement> Button() => (await site.CallAsync(MisRights, "GetPermissionDetail", new { RoleID = 0, UserID = user })).EnumerateArray().Single(b => b.GetProperty("SettingID").GetInt32() == 801);
        var button = await Button();
        // The permission row maps button fields onto setting fields: ButtonName to SettingCode,
        // ReportName to SettingDetail and ProcedureName to DefaultValue. It starts inactive.
        Assert.Equal(("Admin Daily", "Daily takings", "Report_AdminDaily", false), (button.GetProperty("SettingCode").GetString(), button.GetProperty("SettingDetail").GetString(),
            button.GetProperty("DefaultValue").GetString(), button.GetProperty("Active").GetBoolean()));
        // Rights change one field at a time by SettingPermissionID, with the column named in Tag
        // and the new value sent as text.
        await site.CallAsync(MisRights, "UpdatePermissionDetail", new { SID = button.GetProperty("SettingPermissionID").GetInt32(), Tag = "Active", TagValue = "True" });
        Assert.True((await Button()).GetProperty("Active").GetBoolean());
    }

    [Fact]
    public async Task SwitchesSetHereDecideWhatTheNextSignInDoes()
    {
        using var site = await SignedIn("admin.switches");
        var user = Db.CreateUser("admin.switches.user", userType: 1);
        await site.CallAsync(Switches, "SavePermission", new { RoleID = 0, UserID = user });
        // The second save still answers "Save Permission"; the row count at the end shows it added
        // nothing.
        Assert.Equal("Save Permission", Message(await site.CallAsync(Switches, "SavePermission", new { RoleID = 0, UserID = user })));
        // Reads the user's TRACK switch afresh on each call.
        async Task<JsonElement> Track() => (await site.CallAsync(Switches, "GetPermissionDetail", new { RoleID = 0, UserID = user })).EnumerateArray().Single(s => s.GetProperty("SettingCode").GetString() == "TRACK");
        var track = (await Track()).GetProperty("SettingPermissionID").GetInt32();
        Assert.False((await Track()).GetProperty("Active").GetBoolean());
        // Signs in anew for each visit. GetUserTrack answers "Save" either way, so only the row
        // count shows whether tracking took effect.
        async Task<long> Visit(string page)
        {
            using var userSite = await Site.SignedInAsync("admin.switches.user");
            Assert.Equal("Save", (await userSite.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = page })).GetString());
            return (long)Db.Scalar("select count(*) from software_UserTracking where UserID = @u and Navigation = @p", ("u", user), ("p", page));
        }
        await site.CallAsync(Switches, "UpdatePermissionDetail", new { SID = track, Tag = "Active", TagValue = "True" });
        // With Active set to True, the visit leaves one row; with False, it leaves none.
        Assert.Equal(1L, await Visit("Switched on"));
        await site.CallAsync(Switches, "UpdatePermissionDetail", new { SID = track, Tag = "Active", TagValue = "False" });
        Assert.Equal(0L, await Visit("Switched off"));
        // Changing DefaultValue leaves Active as it was, which is false after the step before.
        await site.CallAsync(Switches, "UpdatePermissionDetail", new { SID = track, Tag = "DefaultValue", TagValue = "7" });
        Assert.Equal(("7", false), ((await Track()).GetProperty("DefaultValue").GetString(), (await Track()).GetProperty("Active").GetBoolean()));
        // The user has exactly one permission row per setting, so saving twice did not double
        // them.
        Assert.Equal(Db.Scalar("select count(*) from Setting_SettingDetail"), Db.Scalar("select count(*) from Setting_settingPermission where UserID = @u", ("u", user)));
    }

    [Fact]
    public async Task SmsSetupsAreSavedPerCentre()
    {
        using var site = await SignedIn("admin.sms");
        // Centre 1 is listed as Main Centre, the name the saved setup later reports.
        Assert.Contains("Main Centre", Names(await site.CallAsync(Sms, "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName"));
        // The URL keeps its @ placeholders as given and must be stored and returned unchanged.
        var url = "http://127.0.0.1:9/send?user=@USERNAME&password=@PASSWORD&sender=@SENDERID&to=@TO&text=@MESSAGE";
        Task<JsonElement> Save(int id, string sender) => site.CallAsync(Sms, "Save", new { obj = new
            { SMSSettingID = id, SenderID = sender, APIUserName = "api", APIPassword = "secret", URL = url, URLParameter = "", PSplit = ",", SuccessCode = "OK", IsDefault = false, Active = true, CentreID = 1 } });
        var id = (await Save(0, "ADMSMS")).GetProperty("MessageID").GetInt32();
        Assert.Equal("Modify Done", Message(await Save(id, "ADMSM2")));
        // The listing joins in the centre's name for each setup.
        var setup = (await site.CallAsync(Sms, "GetSMSDetail")).EnumerateArray().Single(s => s.GetProperty("SMSSettingID").GetInt32() == id);
        Assert.Equal(("ADMSM2", "Main Centre", url), (setup.GetProperty("SenderID").GetString(), setup.GetProperty("CentreName").GetString(), setup.GetProperty("URL").GetString()));
        // GetSMSByID returns the API password as it was saved.
        Assert.Equal("secret", (await site.CallAsync(Sms, "GetSMSByID", new { ID = id })).GetProperty("APIPassword").GetString());
        Assert.Equal("Work Done", Message(await site.CallAsync(Sms, "DeleteSMSSetting", new { ID = id })));
        Assert.DoesNotContain("ADMSM2", Names(await site.CallAsync(Sms, "GetSMSDetail"), "SenderID"));
    }

    [Fact]
    public async Task AChatMessageSentByOneUserIsReadByTheOther()
    {
        using var anna = await SignedIn("admin.chat.anna");
        using var ben = await SignedIn("admin.chat.ben");
        // Upper-case text that is only part of the second user's login name finds exactly one
        // user, so the search ignores case and matches parts of names.
        var benId = Assert.Single((await anna.CallAsync(Chat, "BindOnlineUser", new { Username = "CHAT.BEN" })).EnumerateArray()).GetProperty("UserID").GetInt32();
        // An empty search must not list the caller.
        Assert.DoesNotContain("admin.chat.anna", Names(await anna.CallAsync(Chat, "BindOnlineUser", new { Username = "" }), "UserName"));
        // The first user's ID is read from the database, because the search leaves the caller out.
        var annaId = (int)Db.Scalar("select UserID from User_UserDetail where LoginName = 'admin.chat.anna'");
        // Each savemessage answers "1".
        Assert.Equal("1", (await anna.CallAsync(Chat, "savemessage", new { Message = "Ben, it's ready", UserID = benId })).GetString());
        Assert.Equal("1", (await ben.CallAsync(Chat, "savemessage", new { Message = "Thanks", UserID = annaId })).GetString());
        // Renders a conversation as status:text pairs in their returned order.
        string Talk(JsonElement list) => string.Join(" / ", list.EnumerateArray().Select(m => m.GetProperty("MessageStatus").GetString() + ":" + m.GetProperty("Message").GetString()));
        // Both sides see the same two messages in the same order, but the status flips by reader.
        // A message the reader received shows F, and one the reader sent shows S.
        Assert.Equal("F:Ben, it's ready / S:Thanks", Talk(await ben.CallAsync(Chat, "BindOnlineMessage", new { UserID = annaId })));
        Assert.Equal("S:Ben, it's ready / F:Thanks", Talk(await anna.CallAsync(Chat, "BindOnlineMessage", new { UserID = benId })));
    }

    [Fact]
    public async Task ANoticeSavedHereShowsInTheHeaderOfItsRoleUntilDeleted()
    {
        using var site = await SignedIn("admin.notices");
        Assert.Contains("Administrator", Names(await site.CallAsync(Notices, "BindComboBox", new { BindFor = "ddlrole" }), "RoleName"));
        // Dates are sent and returned as dd/MM/yyyy text.
        var today = DateTime.Today.ToString("dd/MM/yyyy");
        var saved = await site.CallAsync(Notices, "Save", new { obj = new { NotificationID = 0, RoleID = 1, Notification = "Admin audit", NotificationDate = today, NotificationTime = "09:30", Active = true, NotificationIcon = "bell" } });
        var id = saved.GetProperty("MessageID").GetInt32();
        // Date and time come back in the same text forms they were saved in.
        var notice = await site.CallAsync(Notices, "GetNotificationByID", new { ID = id });
        Assert.Equal((today, "09:30"), (notice.GetProperty("NotificationDate").GetString(), notice.GetProperty("NotificationTime").GetString()));
        // The reply becomes a dictionary, so every returned field, including the ID, goes back to
        // Save with one field changed, which makes the save a modify.
        var edited = JsonSerializer.Deserialize<Dictionary<string, object>>(notice.GetRawText());
        edited["Notification"] = "Admin audit moved";
        Assert.Equal("Modify Done", Message(await site.CallAsync(Notices, "Save", new { obj = edited })));
        Assert.Contains("Admin audit moved", Names(await site.CallAsync(Notices, "GetNotificationDetail"), "Notification"));
        // The notice also appears in MainHelper's notification list.
        Assert.Contains("Admin audit moved", Names(await site.CallAsync("MainHelper.aspx", "GetNotificationDetail"), "Notification"));
        // A time written as 9.30 is refused with an empty message.
        Assert.Equal("", Message(await site.CallAsync(Notices, "Save", new { obj = new { NotificationID = 0, RoleID = 1, Notification = "x", NotificationDate = today, NotificationTime = "9.30", Active = true } })));
        Assert.Equal("1", (await site.CallAsync(Notices, "DeleteNotificationByID", new { ID = id })).GetString());
        // After deletion, the notice is gone from MainHelper's list too.
        Assert.DoesNotContain("Admin audit", Names(await site.CallAsync("MainHelper.aspx", "GetNotificationDetail"), "Notification"));
    }
}

/// <summary>Occasions; today's one greets in the header (MainHelper.GetOccation, which MainHelperTests also reads).</summary>
[Collection("Header greeting")]
public class AdminOccasionTests
{
    private const string Occasions = "Navigation/SoftwareInfo/OccasionDetail.aspx";

    [Fact]
    public async Task AnOccasionSavedHereGreetsOnItsDayUntilDeleted()
    {
        using var site = await AdminTests.SignedIn("admin.occasions");
        var today = DateTime.Today.ToString("dd/MM/yyyy");
        Task<JsonElement> Save(int id, string date, string occasion, string detail, bool active) =>
            site.CallAsync(Occasions, "Save", new { obj = new { CID = id, FDate = date, Occasion = occasion, Detail = detail, Active = active } });
        // Any occasion already dated today is saved again as inactive, so the greeting can start
        // with this test's occasion.
        foreach (var other in (await site.CallAsync(Occasions, "GetOccasionDetail")).EnumerateArray().Where(o => o.GetProperty("FDate").GetString() == today))
            await Save(other.GetProperty("CID").GetInt32(), today, other.GetProperty("Occasion").GetString(), other.GetProperty("Detail").GetString(), false);
        // An occasion for tomorrow is added as well; the greeting must still lead with today's.
        await Save(0, DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), "Admin Eve", "Tomorrow", true);
        var id = (await Save(0, today, "Admin Day", "Best wishes", true)).GetProperty("MessageID").GetInt32();
        // GetOccation joins occasion and detail with "*", and more text follows the second "*".
        Assert.StartsWith("Admin Day*Best wishes*", (await site.CallAsync("MainHelper.aspx", "GetOccation")).GetString());
        var occasion = await site.CallAsync(Occasions, "GetOccasionByID", new { ID = id });
        Assert.Equal((today, "Admin Day", true), (occasion.GetProperty("FDate").GetString(), occasion.GetProperty("Occasion").GetString(), occasion.GetProperty("Active").GetBoolean()));
        // A date in yyyy-MM-dd form is refused, and MessageName comes back empty.
        Assert.Equal("", (await Save(0, DateTime.Today.ToString("yyyy-MM-dd"), "Admin Wrong", "", true)).GetProperty("MessageName").GetString());
        Assert.Equal("Work Done", (await site.CallAsync(Occasions, "DeleteOccasion", new { ID = id })).GetProperty("MessageName").GetString());
        Assert.DoesNotContain("Admin Day", AdminTests.Names(await site.CallAsync(Occasions, "GetOccasionDetail"), "Occasion"));
        // After deletion, neither the list nor the greeting mentions the occasion.
        Assert.DoesNotContain("Admin Day", (await site.CallAsync("MainHelper.aspx", "GetOccation")).GetString());
    }
}
