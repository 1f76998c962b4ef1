/*
 * Drives the account pages of the running site through their page methods and checks each outcome
 * in the replies and, where useful, in the database. The company profile is read, edited and saved
 * back. An uploaded logo becomes what signed-out visitors see. A password change needs the current
 * password. Visited pages are logged per user. A QR or barcode image carries a link that, once
 * opened by another client, confirms the waiting session's sign-in. Each test creates its own
 * user. The shared Collection name makes xUnit run these tests one after another with the others
 * in that collection, not in parallel.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;

namespace SelriNo.Tests;

/// <summary>Company profile, own password, user tracking, QR sign-in.</summary>
[Collection("Company")]
public class AccountTests
{
    [Fact]
    public async Task CompanyProfileIsShownAndSavedWithoutALicenceKey()
    {
        Db.CreateUser("account.company");
        using var site = await Site.SignedInAsync("account.company");
        // Empty Code asks for the whole list. The joined names must begin with the placeholder
        // entry and then the first state, so the reply's order matters here.
        var states = await site.CallAsync("Navigation/Dashboard/CompanyDetail.aspx", "BindComboBox", new { BindFor = "ddlstate", Code = "" });
        Assert.StartsWith("choose|Delhi", string.Join("|", states.EnumerateArray().Select(s => s.GetProperty("StateName").GetString())));

        // The reply is parsed again as a mutable JsonNode so that the same object can be edited
        // and posted back to Save.
        var company = System.Text.Json.Nodes.JsonNode.Parse((await site.CallAsync("Navigation/Dashboard/CompanyDetail.aspx", "CompanyDetailInfo")).GetRawText());
        Assert.Equal("Selrino Diagnostics", (string)company["CompanyName"]);
        // Removes the type hint the reply carries, so the posted object holds only the profile
        // fields.
        company.AsObject().Remove("__type");
        company["TagLine"] = "Saved tag line";
        company["RegType"] = "2";
        var saved = await site.CallAsync("Navigation/Dashboard/CompanyDetail.aspx", "Save", new { obj = company });
        // Success is "Modify Done" with the company's own ID as MessageID, which shows that the
        // existing row was updated rather than a new one added.
        Assert.Equal(("Modify Done", (int)company["CompanyID"]), (saved.GetProperty("MessageName").GetString(), saved.GetProperty("MessageID").GetInt32()));
        Assert.Equal("Saved tag line", (await site.CallAsync("Navigation/Dashboard/CompanyDetail.aspx", "CompanyDetailInfo")).GetProperty("TagLine").GetString());
        // Read straight from the table: RegType took the new value, and Authentication is still
        // empty after the save.
        Assert.Equal(("2", ""), ((string)Db.Scalar("select RegType from Company_CompanyDetail"), (string)Db.Scalar("select Authentication from Company_CompanyDetail")));
    }

    [Fact]
    public async Task UploadedLogoBecomesTheCompanyLogo()
    {
        Db.CreateUser("account.logo");
        using var site = await Site.SignedInAsync("account.logo");
        // The shared upload helper returns the stored name, newlogo.png, not the picture.png name
        // the file was sent under.
        Assert.Equal("newlogo.png", await MainHelperTests.Upload("newlogo", "newlogo", "picture.png", "png bytes"));
        var result = await site.CallAsync("Navigation/Dashboard/CompanyDetail.aspx", "UpdateCompanyLogo", new { logopath = "newlogo.png" });
        // UpdateCompanyLogo answers "1" when the logo path is taken.
        Assert.Equal("1", result.GetProperty("MessageName").GetString());
        // A fresh client with no session checks that the home page links the new logo and that the
        // file serves back exactly the uploaded bytes.
        using var visitor = new Site();
        Assert.Contains("src=\"newlogo/newlogo.png\"", await visitor.GetTextAsync("Default.aspx"));
        Assert.Equal("png bytes", await visitor.GetTextAsync("newlogo/newlogo.png"));
    }

    [Fact]
    public async Task OwnPasswordChangesOnlyWithTheRightOldOne()
    {
        Db.CreateUser("account.password");
        using var site = await Site.SignedInAsync("account.password");
        // A wrong OLD value is refused with MessageID 1 and the text shown.
        var wrong = await site.CallAsync("Navigation/Dashboard/ChangeUserPassword.aspx", "ModifyUserPassword", new { OLD = "guess", NEW = "x", CONFIRM = "x" });
        Assert.Equal((1, "Old Password is InCorrect "), (wrong.GetProperty("MessageID").GetInt32(), wrong.GetProperty("MessageName").GetString()));
        // The created user's starting password passes as OLD, and success is MessageID 0.
        var right = await site.CallAsync("Navigation/Dashboard/ChangeUserPassword.aspx", "ModifyUserPassword", new { OLD = "admin", NEW = "secret1", CONFIRM = "secret1" });
        Assert.Equal((0, "Modify Success"), (right.GetProperty("MessageID").GetInt32(), right.GetProperty("MessageName").GetString()));

        // Redirects are not followed, so the sign-in reply's Location header can be read; a good
        // sign-in points to UserHome.aspx.
        using var again = new Site(followRedirects: false);
        Assert.EndsWith("/Navigation/Dashboard/UserHome.aspx", (await again.SignInAsync("account.password", "secret1")).Headers.Location?.ToString());
        // The replaced password must now fail. This client follows redirects, so the final page
        // text is searched for the refusal message.
        using var old = new Site();
        Assert.Contains("Invaild User ID!!", await (await old.SignInAsync("account.password", "admin")).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TrackingListsThePagesAChosenUserVisited()
    {
        // The returned ID ties the combo-box entry and the tracking query to this user.
        var id = Db.CreateUser("account.tracked");
        using var site = await Site.SignedInAsync("account.tracked");
        await site.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "First page" });
        await site.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "Second page" });
        var users = await site.CallAsync("Navigation/Dashboard/UserTracking.aspx", "BindComboBox", new { BindFor = "ddluser", Code = "" });
        Assert.Contains(users.EnumerateArray(), u => u.GetProperty("UserID").GetInt32() == id);
        var visits = await site.CallAsync("Navigation/Dashboard/UserTracking.aspx", "GetTrackingInfoDetail", new { UserID = id });
        // Visits must come back newest first, so the two calls appear in reverse order.
        Assert.Equal("Second page|First page", string.Join("|", visits.EnumerateArray().Select(v => v.GetProperty("SampleName").GetString())));
    }

    [Fact]
    public async Task QrCodeOfTheLinkConfirmsTheSignIn()
    {
        var id = Db.CreateUser("account.qr");
        using var site = await Site.SignedInAsync("account.qr");
        await site.GetAsync("Navigation/About/BarcodeLoginTest.aspx");
        // The link ends with an empty information value. Decoded text need only start with it,
        // leaving room for whatever the page appends.
        var link = new Uri(Site.Root, "verifybarcode.aspx?information=").ToString();
        var decoded = new List<string>();
        // Both image types, Q and B, are requested for the same link, and both must decode to
        // identical text.
        foreach (var type in new[] { "Q", "B" })
        {
            var image = (await site.CallAsync("Navigation/About/BarcodeLoginTest.aspx", "Barcode", new { Number = 1, type, Link = link })).GetString();
            // The reply is a PNG data URI; its fixed prefix is cut off before Base64 decoding.
            decoded.Add(Decode(Convert.FromBase64String(image.Substring("data:image/png;base64,".Length))));
        }
        Assert.StartsWith(link, decoded[0]);
        Assert.Equal(decoded[0], decoded[1]);

        // Before the link is opened, the session has no confirmed user, so UserID is 0.
        Assert.Equal(0, (await site.CallAsync("Navigation/About/BarcodeLoginTest.aspx", "GetUserByID")).GetProperty("UserID").GetInt32());
        // A separate client with no session opens the decoded link, as a scanning phone would.
        // That request alone must make the first session report this user.
        using var phone = new Site();
        await phone.GetAsync(decoded[0]);
        var user = await site.CallAsync("Navigation/About/BarcodeLoginTest.aspx", "GetUserByID");
        Assert.Equal((id, "account.qr"), (user.GetProperty("UserID").GetInt32(), user.GetProperty("LoginName").GetString()));
    }

    /// <summary>
    /// Copies the PNG into RGBA bytes, four per pixel, for ZXing to search; TryHarder makes the
    /// search more thorough. Returns null when no symbol is found.
    /// </summary>
    private static string Decode(byte[] png)
    {
        using var image = Image.Load<Rgba32>(png);
        var pixels = new byte[image.Width * image.Height * 4];
        image.CopyPixelDataTo(pixels);
        var source = new RGBLuminanceSource(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        var reader = new BarcodeReaderGeneric { Options = { TryHarder = true } };
        return reader.Decode(source)?.Text;
    }
}
