/*
 * Drives the settings pages under Navigation/SoftwareInfo end to end through Site clients, calling
 * each page's methods by name and reading the JSON they return. Several tests follow one cycle:
 * sign in a freshly created admin, save a record with ID 0, read it back through the list and
 * by-ID methods, save it again with its ID to modify it, then delete it and confirm it is gone.
 * Where no page method prepares the data, rows are written directly through Db.Scalar. The
 * permission and user tests keep a second signed-in Site open to see how another user's menu
 * search changes as rights are granted or taken away.
 */
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>The settings pages of Navigation/SoftwareInfo, through their page methods.</summary>
public class SettingsTests
{
    /// <summary>
    /// Path prefix shared by every settings page call. The MainHelper.aspx menu search is the one
    /// page call that does not use it.
    /// </summary>
    private const string P = "Navigation/SoftwareInfo/";

    /// <summary>
    /// Prefixes the login name with "settings." so each test gets its own user. It then returns a
    /// client already signed in as that user.
    /// </summary>
    private static async Task<Site> Admin(string name)
    {
        Db.CreateUser("settings." + name);
        return await Site.SignedInAsync("settings." + name);
    }

    /// <summary>
    /// Projects one string property out of every element of a JSON array. The order of the page's
    /// list is kept, so tests can compare against exact sequences, such as a leading placeholder
    /// entry.
    /// </summary>
    private static List<string> Names(JsonElement list, string property) =>
        list.EnumerateArray().Select(e => e.GetProperty(property).GetString()).ToList();

    /// <summary>
    /// Single throws when no element matches or when several do. A test therefore also fails if a
    /// saved record is listed twice.
    /// </summary>
    private static JsonElement Find(JsonElement list, string property, string value) =>
        list.EnumerateArray().Single(e => e.GetProperty(property).GetString() == value);

    /// <summary>
    /// Reduces a page's message object to its ID and text, so a whole reply can be compared in one
    /// assertion, for example (0, "City used in Area Master").
    /// </summary>
    private static (int, string) Message(JsonElement m) => (m.GetProperty("MessageID").GetInt32(), m.GetProperty("MessageName").GetString());

    /// <summary>
    /// Wraps the argument as the page's "obj" parameter and requires the reply "Save Done". That
    /// reply only comes for a new record with ID 0, because a later save of the same record answers
    /// "Modify Done". The returned MessageID is the new record's ID.
    /// </summary>
    private static async Task<int> Saved(Site site, string page, object obj)
    {
        var m = await site.CallAsync(P + page, "Save", new { obj });
        Assert.Equal("Save Done", m.GetProperty("MessageName").GetString());
        return m.GetProperty("MessageID").GetInt32();
    }

    /// <summary>
    /// Each link comes back as a plain string of the form "menu name-path". An empty result means
    /// the signed-in user may not reach any page whose name matches the text.
    /// </summary>
    private static async Task<List<string>> MenuSearch(Site site, string text) =>
        (await site.CallAsync("MainHelper.aspx", "GetNavigationLink", new { Navigation = text })).EnumerateArray().Select(l => l.GetString()).ToList();

    [Fact]
    public async Task EveryPageOpensFromItsMenuLinkAndPassesItsPermissionCheck()
    {
        Db.CreateUser("settings.open");
        // Redirects are not followed, so the Location header of each reply can be read.
        using var site = new Site(followRedirects: false);
        // The sign-in reply's redirect target is fetched by hand, so the session has reached its
        // start page before the menu is searched.
        await site.GetAsync((await site.SignInAsync("settings.open")).Headers.Location?.ToString());
        string[] pages = ["State Master", "City Master", "Area Master", "Email Setting", "User Role", "TPA Sponsor", "Master Head",
            "Master Head Detail", "Menu Navigation", "Menu Permission", "User Registration"];
        foreach (var page in pages)
        {
            // The search can match more than one name, so only links starting with the exact page
            // name and a dash are kept. Exactly one must remain.
            var link = Assert.Single((await MenuSearch(site, page)).Where(l => l.StartsWith(page + "-")));
            // Cuts off the name and dash and removes the "../../" prefix. For "City
            // Master-../../X.aspx", the slice starts at index 12 and leaves "X.aspx", which is
            // then requested relative to the site.
            var response = await site.GetAsync(link[(page.Length + 1)..].Replace("../../", ""));
            // Each page is expected to answer with a redirect ending in
            // Default.aspx#SoftwareExpired rather than rendering its content.
            Assert.EndsWith("Default.aspx#SoftwareExpired", response.Headers.Location?.ToString());
        }
    }

    [Fact]
    public async Task StatesCitiesAndAreasAreKeptAndAUsedOneIsNotDeleted()
    {
        using var site = await Admin("places");
        // A second state with no city under it is saved, so the delete path that succeeds can be
        // tested as well as the one that is refused.
        var state = await Saved(site, "StateInfoDetail.aspx", new { StateID = 0, StateName = "Settings State", Active = true });
        var spare = await Saved(site, "StateInfoDetail.aspx", new { StateID = 0, StateName = "Spare State", Active = true });
        Assert.Equal("Settings State", (await site.CallAsync(P + "StateInfoDetail.aspx", "GetStateByID", new { ID = state })).GetProperty("StateName").GetString());
        // The city page's state combo has to list the new state before a city can point at it.
        Assert.Contains("Settings State", Names(await site.CallAsync(P + "CityInfoDetail.aspx", "BindComboBox", new { BindFor = "ddlstate" }), "StateName"));

        var city = await Saved(site, "CityInfoDetail.aspx", new { CityID = 0, StateID = state, CityName = "Settings City", Active = true });
        // The city list joins in the state name, which shows the StateID that was saved is the one
        // read back.
        Assert.Equal("Settings State", Find(await site.CallAsync(P + "CityInfoDetail.aspx", "GetStateDetail"), "CityName", "Settings City").GetProperty("StateName").GetString());
        Assert.Equal(state, (await site.CallAsync(P + "CityInfoDetail.aspx", "GetCityByID", new { ID = city })).GetProperty("StateID").GetInt32());
        Assert.Contains("Settings City", Names(await site.CallAsync(P + "AreaInfoDetail.aspx", "BindComboBox", new { BindFor = "ddlcity" }), "CityName"));

        var area = await Saved(site, "AreaInfoDetail.aspx", new { AreaID = 0, CityID = city, AreaName = "Settings Area", Active = true });
        // Saving with the existing AreaID modifies the area instead of adding one. The reply
        // carries the same ID and "Modify Done".
        var modified = await site.CallAsync(P + "AreaInfoDetail.aspx", "Save", new { obj = new { AreaID = area, CityID = city, AreaName = "Settings Area 2", Active = false } });
        Assert.Equal((area, "Modify Done"), Message(modified));
        var opened = await site.CallAsync(P + "AreaInfoDetail.aspx", "GetAreaByID", new { ID = area });
        // The by-ID read joins the city name, and Active false is returned as saved.
        Assert.Equal(("Settings Area 2", "Settings City", false), (opened.GetProperty("AreaName").GetString(), opened.GetProperty("CityName").GetString(), opened.GetProperty("Active").GetBoolean()));

        // Deletes are refused with ID 0 while a child row still refers to the record: the state
        // has a city and the city has an area. The order matters, because the city check runs
        // before its area is deleted.
        Assert.Equal((0, "State Exist in Another Filed"), Message(await site.CallAsync(P + "StateInfoDetail.aspx", "DeleteState", new { StateID = state })));
        Assert.Equal((0, "City used in Area Master"), Message(await site.CallAsync(P + "CityInfoDetail.aspx", "DeleteCityByID", new { ID = city })));
        Assert.Equal((1, "Work Done"), Message(await site.CallAsync(P + "AreaInfoDetail.aspx", "DeleteAreaByID", new { ID = area })));
        Assert.DoesNotContain("Settings Area 2", Names(await site.CallAsync(P + "AreaInfoDetail.aspx", "GetAreaDetail"), "AreaName"));
        // The spare state has no cities, so its delete succeeds with (1, "Work Done").
        Assert.Equal((1, "Work Done"), Message(await site.CallAsync(P + "StateInfoDetail.aspx", "DeleteState", new { StateID = spare })));
        Assert.DoesNotContain("Spare State", Names(await site.CallAsync(P + "StateInfoDetail.aspx", "GetStateDetail"), "StateName"));
    }

    [Fact]
    public async Task EmailSetupsAreKeptPerCentreAndMailType()
    {
        using var site = await Admin("email");
        // A head with code SETMT and one detail row under it are created, so the email type combo
        // has a known entry to show.
        var head = await Saved(site, "MasterHead.aspx", new { HeadID = 0, HeadCode = "SETMT", HeadName = "Mail type", Active = true });
        var type = await Saved(site, "MasterHeadDetail.aspx", new { HeadDetailID = 0, HeadID = head, HeadDetailCode = "SETMT1", HeadDetailName = "Reports", Option1 = "", Option2 = "", Option3 = "", Option4 = "", Active = true });
        // The first two entries are a lowercase "choose" placeholder followed by "Main Centre".
        Assert.Equal(["choose", "Main Centre"], Names(await site.CallAsync(P + "EmailSetting.aspx", "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName")[..2]);
        // The email type combo is filled from the detail rows of the head whose code is passed,
        // and only "Reports" sits under SETMT.
        Assert.Equal(["Reports"], Names(await site.CallAsync(P + "EmailSetting.aspx", "BindComboBox", new { BindFor = "ddlemailtype", Code = "SETMT" }), "HeadDetailName"));

        // A dictionary is used rather than an anonymous object so the same fields can be
        // reassigned and sent again as a modify. EmailTypeID and Port go as strings.
        var setup = new Dictionary<string, object> { ["EmailSetupID"] = 0, ["CentreID"] = 1, ["EmailTypeID"] = type.ToString(), ["EmailID"] = "lab@localhost",
            ["Password"] = "secret", ["SMTP"] = "127.0.0.1", ["Port"] = "587", ["IsDefault"] = true, ["Active"] = true };
        var id = await Saved(site, "EmailSetting.aspx", setup);
        var listed = Find(await site.CallAsync(P + "EmailSetting.aspx", "GetEmailDetail"), "EmailID", "lab@localhost");
        // The list reports the centre and mail type by name, not by ID, and keeps the port as a
        // string.
        Assert.Equal(("Main Centre", "Reports", "587"), (listed.GetProperty("CentreName").GetString(), listed.GetProperty("EmailType").GetString(), listed.GetProperty("Port").GetString()));
        // The test expects "OK" when CodeExist is asked about an empty code on this page.
        Assert.Equal("OK", (await site.CallAsync(P + "EmailSetting.aspx", "CodeExist", new { Code = "" })).GetString());
        (setup["EmailSetupID"], setup["Port"]) = (id, "25");
        Assert.Equal((id, "Modify Done"), Message(await site.CallAsync(P + "EmailSetting.aspx", "Save", new { obj = setup })));
        Assert.Equal("25", (await site.CallAsync(P + "EmailSetting.aspx", "GetEmailByID", new { ID = id })).GetProperty("Port").GetString());
        Assert.Equal((1, "Work Done"), Message(await site.CallAsync(P + "EmailSetting.aspx", "DeleteEmailSetting", new { ID = id })));
        // Only the address used by this test is checked, so other email setups that exist do not
        // affect the result.
        Assert.Empty(Names(await site.CallAsync(P + "EmailSetting.aspx", "GetEmailDetail"), "EmailID").Where(e => e == "lab@localhost"));
    }

    [Fact]
    public async Task RolesAreKeptWithTheirTheme()
    {
        using var site = await Admin("roles");
        var role = await Saved(site, "RoleDetail.aspx", new { RoleID = 0, ThemeID = 3, RoleName = "Settings Role", RoleDetail = "Front desk", Active = true });
        // ThemeID 3 is listed as the string "theme-3".
        Assert.Equal("theme-3", Find(await site.CallAsync(P + "RoleDetail.aspx", "GetRoleDetail"), "RoleName", "Settings Role").GetProperty("Theme").GetString());
        Assert.Equal((role, "Modify Done"), Message(await site.CallAsync(P + "RoleDetail.aspx", "Save", new { obj = new { RoleID = role, ThemeID = 2, RoleName = "Settings Role", RoleDetail = "Desk", Active = true } })));
        Assert.Equal("Desk", (await site.CallAsync(P + "RoleDetail.aspx", "GetRoleByID", new { ID = role })).GetProperty("RoleDetail").GetString());
        // Unlike the other pages, the role delete returns the bare string "1" instead of a message
        // object.
        Assert.Equal("1", (await site.CallAsync(P + "RoleDetail.aspx", "DeleteRoleByID", new { ID = role })).GetString());
        Assert.DoesNotContain("Settings Role", Names(await site.CallAsync(P + "RoleDetail.aspx", "GetRoleDetail"), "RoleName"));
    }

    [Fact]
    public async Task SponsorsAreKeptAndListedForBooking()
    {
        using var site = await Admin("sponsors");
        Assert.Contains("Delhi", Names(await site.CallAsync(P + "TPASponser.aspx", "BindComboBox", new { BindFor = "ddlstate", Code = "" }), "StateName"));
        // The sponsor type combo for code ICON opens with a "Choose" placeholder.
        Assert.Equal("Choose", Names(await site.CallAsync(P + "TPASponser.aspx", "BindComboBox", new { BindFor = "ddlsponsortype", Code = "ICON" }), "HeadDetailName")[0]);
        var sponsor = new Dictionary<string, object> { ["TPASponsorID"] = 0, ["SponsorName"] = "Settings Health", ["EmailID"] = "tpa@localhost", ["Address"] = "Road 1",
            ["Fax"] = "", ["MobileNo"] = "9000", ["PhoneNo"] = "011", ["PostalCode"] = "110001", ["StateID"] = 1, ["CityID"] = 1, ["AreaID"] = 1, ["ClaimFormat"] = "Form A",
            ["SponsorTypeID"] = 2, ["ScannedDocumentRequired"] = true, ["PriorAuthorizationMode"] = false, ["PersonName"] = "Asha", ["PersonDesignation"] = "Manager",
            ["PersonMobile"] = "9001", ["PersonEmail"] = "asha@localhost", ["IsRateList"] = true, ["Active"] = true };
        var id = await Saved(site, "TPASponser.aspx", sponsor);
        var listed = Find(await site.CallAsync(P + "TPASponser.aspx", "GetTPADetailSponser"), "SponsorName", "Settings Health");
        Assert.Equal(("Form A", true, 2), (listed.GetProperty("ClaimFormat").GetString(), listed.GetProperty("IsRateList").GetBoolean(), listed.GetProperty("SponsorTypeID").GetInt32()));
        (sponsor["TPASponsorID"], sponsor["PersonName"]) = (id, "Ravi");
        Assert.Equal((id, "Modify Done"), Message(await site.CallAsync(P + "TPASponser.aspx", "Save", new { obj = sponsor })));
        Assert.Equal("Ravi", (await site.CallAsync(P + "TPASponser.aspx", "GetTPASponserByID", new { ID = id })).GetProperty("PersonName").GetString());
        // Checks the stored row directly: one active, not deleted row with this sponsor name. The
        // count comes back as a 64-bit value, hence 1L.
        Assert.Equal(1L, Db.Scalar("select count(*) from TPAMaster_TPADetail where SponsorName = 'Settings Health' and Active = true and Deleted = false"));
        Assert.Equal((1, "Work Done"), Message(await site.CallAsync(P + "TPASponser.aspx", "DeleteTPASponser", new { ID = id })));
        // After the delete the sponsor no longer appears in the page's list.
        Assert.DoesNotContain("Settings Health", Names(await site.CallAsync(P + "TPASponser.aspx", "GetTPADetailSponser"), "SponsorName"));
    }

    [Fact]
    public async Task HeadListsFeedTheCombosAndRefuseATakenCode()
    {
        using var site = await Admin("heads");
        // CodeExist answers "" for a code that is not yet taken and "OK" once it is.
        Assert.Equal("", (await site.CallAsync(P + "MasterHead.aspx", "CodeExist", new { Code = "SETTL" })).GetString());
        var head = await Saved(site, "MasterHead.aspx", new { HeadID = 0, HeadCode = "SETTL", HeadName = "Settings Title", Active = true });
        // The lowercase "settl" still matches the saved "SETTL", so the code lookup ignores case.
        Assert.Equal("OK", (await site.CallAsync(P + "MasterHead.aspx", "CodeExist", new { Code = "settl" })).GetString());
        Assert.Equal("SETTL", Find(await site.CallAsync(P + "MasterHead.aspx", "GetHeadDetail"), "HeadName", "Settings Title").GetProperty("HeadCode").GetString());
        Assert.Equal((head, "Modify Done"), Message(await site.CallAsync(P + "MasterHead.aspx", "Save", new { obj = new { HeadID = head, HeadCode = "SETTL", HeadName = "Settings Titles", Active = true } })));
        Assert.Equal("Settings Titles", (await site.CallAsync(P + "MasterHead.aspx", "GetHeadByID", new { ID = head })).GetProperty("HeadName").GetString());
        // The detail page's head combo already shows the renamed head.
        Assert.Contains("Settings Titles", Names(await site.CallAsync(P + "MasterHeadDetail.aspx", "BindComboBox", new { BindFor = "ddlhead" }), "HeadName"));

        // Option1 and Option2 carry the gender values that GetGenderDetail returns further down.
        var item = await Saved(site, "MasterHeadDetail.aspx", new { HeadDetailID = 0, HeadID = head, HeadDetailCode = "SETMRS", HeadDetailName = "Mrs.", Option1 = "Female", Option2 = "F", Option3 = "", Option4 = "", Active = true });
        Assert.Equal("OK", (await site.CallAsync(P + "MasterHeadDetail.aspx", "CodeExist", new { Code = "SETMRS" })).GetString());
        Assert.Equal(["Mrs."], Names(await site.CallAsync(P + "MasterHeadDetail.aspx", "GetHeadDetail", new { ID = head }), "HeadDetailName"));
        Assert.Equal(head, (await site.CallAsync(P + "MasterHeadDetail.aspx", "GetHeadDetailByID", new { ID = item })).GetProperty("HeadID").GetInt32());
        // The user page's title combo lists the detail rows of the head whose code is passed,
        // after a "Choose" placeholder.
        Assert.Equal(["Choose", "Mrs."], Names(await site.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddltitle", Code = "SETTL" }), "HeadDetailName"));
        // The detail row's Option1 and Option2 are joined with an asterisk, so "Female" and "F"
        // give "Female*F".
        Assert.Equal("Female*F", (await site.CallAsync(P + "UserRegistration.aspx", "GetGenderDetail", new { ID = item })).GetString());

        Assert.Equal("1", (await site.CallAsync(P + "MasterHeadDetail.aspx", "DeleteDetailListByID", new { ID = item })).GetString());
        // Once the detail row is deleted, only the placeholder is left in the title combo.
        Assert.Equal(["Choose"], Names(await site.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddltitle", Code = "SETTL" }), "HeadDetailName"));
        Assert.Equal("1", (await site.CallAsync(P + "MasterHead.aspx", "DeleteHeadByID", new { ID = head })).GetString());
        Assert.DoesNotContain("Settings Titles", Names(await site.CallAsync(P + "MasterHead.aspx", "GetHeadDetail"), "HeadName"));
    }

    [Fact]
    public async Task MenuEntriesAreEditedAndReachedOnlyWithTheAccessRight()
    {
        using var site = await Admin("menu");
        Assert.Contains("Settings", Names(await site.CallAsync(P + "NavigationDetail.aspx", "BindComboBox", new { BindFor = "ddlmainmenu" }), "Navigation"));
        Assert.Equal("--Choose--", Names(await site.CallAsync(P + "NavigationDetail.aspx", "BindComboBox", new { BindFor = "ddlicon" }), "HeadDetailName")[0]);
        // MainMenuID 100 is shown as the "Settings" main menu and Icon "3" as "cog" in the list
        // checked below. OrderNo is sent as a string.
        var page = new Dictionary<string, object> { ["NavigationID"] = 0, ["Navigation"] = "Settings Menu Page", ["Path"] = "Navigation/Dashboard/UserHome.aspx",
            ["Icon"] = "3", ["Title"] = "Menu page", ["Active"] = true, ["MainMenuID"] = 100, ["OrderNo"] = "50" };
        var id = await Saved(site, "NavigationDetail.aspx", page);
        var listed = Find(await site.CallAsync(P + "NavigationDetail.aspx", "GetMenuDetail", new { filter = "" }), "Navigation", "Settings Menu Page");
        Assert.Equal(("Settings", "cog"), (listed.GetProperty("MainMenu").GetString(), listed.GetProperty("Icon").GetString()));
        // The new page is missing from the list when the filter is "#" but present when the filter
        // is empty.
        Assert.DoesNotContain("Settings Menu Page", Names(await site.CallAsync(P + "NavigationDetail.aspx", "GetMenuDetail", new { filter = "#" }), "Navigation"));
        (page["NavigationID"], page["OrderNo"]) = (id, "51");
        Assert.Equal((id, "Modify Done"), Message(await site.CallAsync(P + "NavigationDetail.aspx", "Save", new { obj = page })));
        var opened = await site.CallAsync(P + "NavigationDetail.aspx", "GetNavigationByID", new { ID = id });
        Assert.Equal(("3", 100, "51"), (opened.GetProperty("Icon").GetString(), opened.GetProperty("MainMenuID").GetInt32(), opened.GetProperty("OrderNo").GetString()));

        // The new page is not yet reachable from the admin's menu because no right has been given
        // for it.
        Assert.Empty(await MenuSearch(site, "Settings Menu Page"));
        // SavePermission fills permission rows for role 1. The new page then has a row, but its
        // Access flag is false.
        Assert.Equal("Save Permission", (await site.CallAsync(P + "NavigationPermission.aspx", "SavePermission", new { RoleID = 1, UserID = 0 })).GetProperty("MessageName").GetString());
        Assert.False(Find(await site.CallAsync(P + "NavigationPermission.aspx", "GetPermissionDetail", new { RoleID = 1, UserID = 0, Status = "0" }), "Navigation", "Settings Menu Page").GetProperty("Access").GetBoolean());
        // With Status "1" the list leaves out the page without access, while with Status "0" it
        // shows that page.
        Assert.DoesNotContain("Settings Menu Page", Names(await site.CallAsync(P + "NavigationPermission.aspx", "GetPermissionDetail", new { RoleID = 1, UserID = 0, Status = "1" }), "Navigation"));
        // Setting the P_Access flag on the new page for role 1 is enough for the admin's menu
        // search to find it once.
        await site.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionDetail", new { UserID = 0, RoleID = 1, NavigationID = id, Tag = "P_Access", TagValue = "True" });
        Assert.Single(await MenuSearch(site, "Settings Menu Page"));
    }

    [Fact]
    public async Task SavedUserSignsInAndSeesOnlyThePagesItsRoleMayOpen()
    {
        using var admin = await Admin("users");
        var role = await Saved(admin, "RoleDetail.aspx", new { RoleID = 0, ThemeID = 1, RoleName = "Settings Clerk", RoleDetail = "", Active = true });
        Assert.Contains("Settings Clerk", Names(await admin.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddlrole", Code = "" }), "RoleName"));
        // The centre combo only lists centres granted to the signed-in user. The new admin has
        // none yet, so only "Choose" is listed.
        Assert.Equal(["Choose"], Names(await admin.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName"));
        // Grants centre 1 to this admin directly in the database, after which "Main Centre"
        // appears in the combo.
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID) select UserID, 1 from User_UserDetail where LoginName = 'settings.users'");
        Assert.Equal(["Choose", "Main Centre"], Names(await admin.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName"));
        var user = new Dictionary<string, object> { ["UserID"] = 0, ["RoleID"] = role, ["FullName"] = "Settings Clerk One", ["UserName"] = "Clerk One",
            ["LoginName"] = "settings.clerk", ["Password"] = "clerk#1", ["UserType"] = 0, ["CompanyID"] = 1, ["CentreID"] = 1, ["StoreID"] = "0", ["Photo"] = "",
            ["Active"] = true, ["DOB"] = "15/08/1995", ["DOJ"] = "01/04/2021", ["DateOfLeaving"] = "31/12/2099" };
        // Every optional date field has to be given, so each one is filled with the same early
        // date.
        foreach (var date in new[] { "Anniversary", "PassportExpiry", "VisaExpiry", "DLExpiry", "PFLeavingDate", "VPFLeavingDate", "ESICLeavingDate" }) user[date] = "01/01/1900";
        // A copy of the user with an empty DOB is rejected, and the reply's MessageName is empty.
        // Copying leaves the original dictionary intact for the real save below.
        Assert.Equal("", (await admin.CallAsync(P + "UserRegistration.aspx", "Save", new { obj = new Dictionary<string, object>(user) { ["DOB"] = "" } })).GetProperty("MessageName").GetString());
        var id = await Saved(admin, "UserRegistration.aspx", user);
        Assert.Equal("Clerk One", Find(await admin.CallAsync(P + "UserRegistration.aspx", "GetUserDetail"), "LoginName", "settings.clerk").GetProperty("UserName").GetString());
        var opened = await admin.CallAsync(P + "UserRegistration.aspx", "GetUserByID", new { ID = id });
        // The stored password is not sent back, and dates return in the dd/MM/yyyy form they were
        // saved in.
        Assert.Equal(("", "15/08/1995", "31/12/2099"), (opened.GetProperty("Password").GetString(), opened.GetProperty("DOB").GetString(), opened.GetProperty("DateOfLeaving").GetString()));
        // FingureUpdate "2" chooses the second template slot, and the query below reads the
        // Fingure2 column to confirm the write.
        Assert.Equal((id, "Update Fingure Detail"), Message(await admin.CallAsync(P + "UserRegistration.aspx", "UpdateFingure", new { userID = id, Fingure = "TEMPLATE-2", FingureUpdate = "2" })));
        Assert.Equal("TEMPLATE-2", Db.Scalar("select Fingure2 from User_UserDetail where UserID = @id", ("id", id)));

        using var clerk = new Site(followRedirects: false);
        // The saved password works, and the redirect sends the new user to the dashboard start
        // page.
        var home = (await clerk.SignInAsync("settings.clerk", "clerk#1")).Headers.Location?.ToString();
        Assert.EndsWith("/Navigation/Dashboard/UserHome.aspx", home);
        await clerk.GetAsync(home);
        Assert.Empty(await MenuSearch(clerk, "City Master"));
        // The clerk's role starts with no rights, so City Master is not found. Its permission rows
        // are then filled in before any access is given.
        await admin.CallAsync(P + "NavigationPermission.aspx", "SavePermission", new { RoleID = role, UserID = 0 });
        // Access is granted by type for the role, and both City Master and Area Master become
        // reachable at once.
        await admin.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionAccess", new { RoleID = role, UserID = 0, TypeID = 1, PType = true });
        Assert.Single(await MenuSearch(clerk, "City Master"));
        Assert.Single(await MenuSearch(clerk, "Area Master"));
        // Withdrawing P_Access from NavigationID 102 hides City Master but leaves Area Master. The
        // reply still reads "Permission Granted".
        var taken = await admin.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionDetail", new { UserID = 0, RoleID = role, NavigationID = 102, Tag = "P_Access", TagValue = "False" });
        Assert.Equal("Permission Granted", taken.GetProperty("MessageName").GetString());
        Assert.Empty(await MenuSearch(clerk, "City Master"));
        Assert.Single(await MenuSearch(clerk, "Area Master"));

        Assert.Equal((1, "Work Done"), Message(await admin.CallAsync(P + "UserRegistration.aspx", "DeleteUser", new { ID = id })));
        Assert.DoesNotContain("settings.clerk", Names(await admin.CallAsync(P + "UserRegistration.aspx", "GetUserDetail"), "LoginName"));
        using var gone = new Site(followRedirects: false);
        // A deleted user's sign-in gets no redirect, so there is no Location header.
        Assert.Null((await gone.SignInAsync("settings.clerk", "clerk#1")).Headers.Location);
    }

    [Fact]
    public async Task RightsPerUserAreSeededAndSetForThatUserOnly()
    {
        // The user's ID is kept because per-user rights are addressed by UserID with RoleID 0.
        var userId = Db.CreateUser("settings.peruser", userType: 1);
        using var admin = await Admin("peruser.admin");
        // With type "user" the combo lists users, and their login names come back under the
        // RoleName property.
        Assert.Contains("settings.peruser", Names(await admin.CallAsync(P + "NavigationPermission.aspx", "BindComboBox", new { BindFor = "ddlrole", type = "user" }), "RoleName"));
        // Rows are filled in for this one user. Then only NavigationID 101, which the checks below
        // show to be State Master, gets P_Access.
        await admin.CallAsync(P + "NavigationPermission.aspx", "SavePermission", new { RoleID = 0, UserID = userId });
        await admin.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionDetail", new { UserID = userId, RoleID = 0, NavigationID = 101, Tag = "P_Access", TagValue = "True" });
        // A Tag that is more than a plain permission column name is refused with "Software Error".
        Assert.Equal("Software Error", (await admin.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionDetail", new { UserID = userId, RoleID = 0, NavigationID = 101, Tag = "P_Save=1--", TagValue = "True" })).GetProperty("MessageName").GetString());
        // RoleID is a real column but not a permission flag, and it is refused in the same way.
        Assert.Equal("Software Error", (await admin.CallAsync(P + "NavigationPermission.aspx", "UpdatePermissionDetail", new { UserID = userId, RoleID = 0, NavigationID = 101, Tag = "RoleID", TagValue = "True" })).GetProperty("MessageName").GetString());
        using var user = await Site.SignedInAsync("settings.peruser");
        Assert.Single(await MenuSearch(user, "State Master"));
        Assert.Empty(await MenuSearch(user, "City Master"));
        var rows = await admin.CallAsync(P + "NavigationPermission.aspx", "GetPermissionDetail", new { RoleID = 0, UserID = userId, Status = "0" });
        // Of all the user's rows, only State Master has Access set, so filling in the rows granted
        // nothing else.
        Assert.Equal(["State Master"], rows.EnumerateArray().Where(r => r.GetProperty("Access").GetBoolean()).Select(r => r.GetProperty("Navigation").GetString()));
    }

    [Fact]
    public async Task JoiningAgeIsCheckedOnlyWhenJageIsOnAndADoctorsDataIsCopied()
    {
        using var admin = await Admin("jage.off");
        // Without the JAGE setting, even a joining date two years ahead is answered with "OK".
        Assert.Equal("OK", (await admin.CallAsync(P + "UserRegistration.aspx", "GetJoiningAge", new { joiningdate = DateTime.Today.AddYears(2).ToString("dd/MM/yyyy") })).GetString());
        // A doctor is inserted directly, and its generated ID comes back through the returning
        // clause.
        var doctor = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName, Mobile, IsOPD) values ('SETDR', 'Dr. Settings', '9002', true) returning DoctorID");
        var copied = await admin.CallAsync(P + "UserRegistration.aspx", "GetDoctorByID", new { ID = doctor });
        Assert.Equal(("Dr. Settings", "9002", true), (copied.GetProperty("DoctorName").GetString(), copied.GetProperty("Mobile").GetString(), copied.GetProperty("IsOPD").GetBoolean()));
        Assert.Contains("Dr. Settings", Names(await admin.CallAsync(P + "UserRegistration.aspx", "BindComboBox", new { BindFor = "ddldoctor", Code = "" }), "DoctorName"));

        var userId = Db.CreateUser("settings.jage.on", userType: 1);
        // Turns on the setting with code JAGE for this user alone: RoleID 0 with the user's ID.
        Db.Scalar("insert into Setting_settingPermission (SettingID, RoleID, UserID, IsActive) select SettingID, 0, @u, true from Setting_SettingDetail where SettingCode = 'JAGE'", ("u", userId));
        using var checking = await Site.SignedInAsync("settings.jage.on");
        // With JAGE active, the same future date now gets an empty reply, while the past date
        // below still gets "OK".
        Assert.Equal("", (await checking.CallAsync(P + "UserRegistration.aspx", "GetJoiningAge", new { joiningdate = DateTime.Today.AddYears(2).ToString("dd/MM/yyyy") })).GetString());
        Assert.Equal("OK", (await checking.CallAsync(P + "UserRegistration.aspx", "GetJoiningAge", new { joiningdate = "15/08/1995" })).GetString());
    }

    [Fact]
    public async Task PageMethodsRefuseACallerWithoutASession()
    {
        using var stranger = new Site();
        // A new client has no session, and the page method answers 403 Forbidden instead of
        // returning data.
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, (await stranger.CallRawAsync(P + "UserRegistration.aspx", "GetUserDetail")).StatusCode);
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, (await stranger.CallRawAsync(P + "NavigationPermission.aspx", "SavePermission", new { RoleID = 1, UserID = 0 })).StatusCode);
    }
}
