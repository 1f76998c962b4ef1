/*
 * Runs the shared helper methods of MainHelper.aspx and the UploadHandler.ashx upload against the
 * running site. Most tests create a user with Db.CreateUser, sign it in, call page methods through
 * CallAsync, and then check the returned JSON or read rows back with Db.Scalar. The class belongs
 * to the xUnit collection "Header greeting", so it does not run in parallel with other classes of
 * that collection. The greeting test inserts an occasion dated today, which the header then
 * reports. Upload is public and static because the pathology tests reuse it to place an outsourced
 * report file.
 */
using System.Net;

namespace SelriNo.Tests;

/// <summary>The helper page methods every form uses, and the upload handler.</summary>
[Collection("Header greeting")]
public class MainHelperTests
{
    /// <summary>
    /// The user must exist before SignedInAsync can sign it in. dob lets a test put the birthday on
    /// today. userType is passed through, and the tracking test uses 1 for a user whose visits are
    /// not recorded.
    /// </summary>
    private static Task<Site> SignedIn(string name, DateTime? dob = null, int userType = 0)
    {
        Db.CreateUser(name, dob: dob, userType: userType);
        return Site.SignedInAsync(name);
    }

    /// <summary>
    /// Joins one string property of each array element with "|" so that a whole list can be
    /// compared in one assertion. For example, elements with CityName "Choose" and "New Delhi" give
    /// "Choose|New Delhi".
    /// </summary>
    private static string Names(System.Text.Json.JsonElement list, string property) =>
        string.Join("|", list.EnumerateArray().Select(e => e.GetProperty(property).GetString()));

    [Fact]
    public async Task CityAreaAndHeadListsFillTheCombos()
    {
        using var site = await SignedIn("helper.combos");
        // Each combo list starts with a "Choose" entry before the data rows.
        Assert.Equal("Choose|New Delhi", Names(await site.CallAsync("MainHelper.aspx", "BindCity", new { BindFor = "ddlcity", StateID = 1 }), "CityName"));
        Assert.Equal("Choose|Connaught Place", Names(await site.CallAsync("MainHelper.aspx", "BindArea", new { BindFor = "ddlarea", CityID = 1 }), "AreaName"));
        var heads = Names(await site.CallAsync("MainHelper.aspx", "BindComboBox", new { BindFor = "ddltitle", Code = "ICON" }), "HeadDetailName");
        // The icon names are sorted before comparing, so the order the server returns them in does
        // not matter.
        Assert.Equal("cog|file-text|home|info-circle|users", string.Join("|", heads.Split('|').Order()));
        // A BindFor value the method does not handle yields JSON null, not an empty array.
        Assert.Equal(System.Text.Json.JsonValueKind.Null, (await site.CallAsync("MainHelper.aspx", "BindCity", new { BindFor = "other", StateID = 1 })).ValueKind);
    }

    [Fact]
    public async Task MenuSearchGivesLinksToThePagesOfTheUsersRole()
    {
        using var site = await SignedIn("helper.menu");
        // The search phrase is partial and lower case. Each match comes back as one "Title-URL"
        // string.
        var links = (await site.CallAsync("MainHelper.aspx", "GetNavigationLink", new { Navigation = "change pass" })).EnumerateArray().Select(l => l.GetString()).ToList();
        var link = Assert.Single(links);
        // Only the prefix is checked, because the Navigation query value follows it.
        Assert.StartsWith("Change Password-../../Navigation/Dashboard/ChangeUserPassword.aspx?Navigation=", link);
    }

    [Fact]
    public async Task ProfileShowsTheUserAndSavesThePhoto()
    {
        using var site = await SignedIn("helper.profile");
        Assert.Equal("helper.profile", (await site.CallAsync("MainHelper.aspx", "userprofile")).GetProperty("LoginName").GetString());
        // SaveProfile stores only the file name given, which the test reads straight from the
        // Photo column.
        await site.CallAsync("MainHelper.aspx", "SaveProfile", new { FileName = "helper.profile.png" });
        Assert.Equal("helper.profile.png", Db.Scalar("select Photo from User_UserDetail where LoginName = 'helper.profile'"));
    }

    [Fact]
    public async Task HeaderWidgetsShowNoticesGreetingThemeAndDate()
    {
        // Adds a notice for role 1 and an occasion dated current_date, so both header lists have a
        // row for today.
        Db.Scalar("insert into Chat_NotificationDetail (RoleID, Notification) values (1, 'Helper notice')");
        Db.Scalar("insert into Occation_OccationDetail (FDate, Occasion, Detail) values (current_date, 'Helper Day', 'Greetings')");
        var today = DateTime.Today;
        // Gives the user today's month and day in 1990 so that the birthday marker "HB" appears.
        // On 29 February the 28th is used instead, because 1990 has no 29 February and the
        // DateTime constructor would throw.
        using var site = await SignedIn("helper.birthday", new DateTime(1990, today.Month, today.Month == 2 && today.Day == 29 ? 28 : today.Day));
        Assert.Contains("Helper notice", Names(await site.CallAsync("MainHelper.aspx", "GetNotificationDetail"), "Notification"));
        // The reply joins the occasion, its detail and the birthday marker with "*".
        Assert.Equal("Helper Day*Greetings*HB", (await site.CallAsync("MainHelper.aspx", "GetOccation")).GetString());
        Assert.Equal("wrapper theme-1-active box-layout pimary-color-red", (await site.CallAsync("MainHelper.aspx", "GetThemeNow")).GetString());
        // The server date is compared in dd/MM/yyyy with the test machine's date, so both must be
        // on the same day.
        Assert.Equal(today.ToString("dd/MM/yyyy"), (await site.CallAsync("MainHelper.aspx", "GetServerDate")).GetString());
        Assert.Equal("OK", (await site.CallAsync("MainHelper.aspx", "SingleUserLogin", new { usermachine = "x" })).GetString());
    }

    [Fact]
    public async Task PageVisitsAreTrackedOnlyWhileTrackIsOn()
    {
        using var site = await SignedIn("helper.track");
        // "Save" is returned whether or not a row is written, so the row is checked separately.
        Assert.Equal("Save", (await site.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "Tracked page" })).GetString());
        Assert.Equal("Tracked page", Db.Scalar("select Navigation from software_UserTracking t join User_UserDetail u on u.UserID = t.UserID where u.LoginName = 'helper.track'"));
        // A fresh Site has no session, and the same method answers 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await new Site().CallRawAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "x" })).StatusCode);

        // A user of type 1 still gets "Save", but the count below shows that no tracking row is
        // written.
        using var untracked = await SignedIn("helper.untracked", userType: 1);
        Assert.Equal("Save", (await untracked.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "Untracked page" })).GetString());
        Assert.Equal(0L, Db.Scalar("select count(*) from software_UserTracking where Navigation = 'Untracked page'"));
    }

    [Fact]
    public async Task UploadSavesTheFileUnderItsFolderAndName()
    {
        using var site = new Site();
        // The stored name is the ID plus the uploaded file's extension: "upload1" with "notes.txt"
        // gives "upload1.txt", which is then served under the folder.
        var response = await Upload("TestUploads", "upload1", "notes.txt", "uploaded text");
        Assert.Equal("upload1.txt", response);
        Assert.Equal("uploaded text", await site.GetTextAsync("TestUploads/upload1.txt"));
        // An .mp4 file, and a folder containing "..", both get an empty response body.
        Assert.Equal("", await Upload("TestUploads", "upload2", "film.mp4", "x"));
        Assert.Equal("", await Upload("../outside", "upload3", "notes.txt", "x"));
    }

    /// <summary>
    /// Posts a multipart form with the folder in "forr", the target name in "ID" and the bytes as
    /// "file", and returns the response body. A new HttpClient on Site.Root sends no session
    /// cookie.
    /// </summary>
    public static async Task<string> Upload(string folder, string id, string fileName, string content)
    {
        using var form = new MultipartFormDataContent
        {
            { new StringContent(folder), "forr" },
            { new StringContent(id), "ID" },
            { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), "file", fileName }
        };
        using var http = new HttpClient { BaseAddress = Site.Root };
        return await (await http.PostAsync("UploadHandler.ashx", form)).Content.ReadAsStringAsync();
    }
}
