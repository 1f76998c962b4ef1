/*
 * Exercises sign-in and sign-out against the running site with separate Site clients, each holding
 * its own cookies. Password sign-in, the remember-me cookie, the fingerprint page methods and the
 * master page's redirects are each checked through HTTP status codes, redirect targets, page
 * method answers and rows in the tracking and online-user tables. Clients that must read a
 * redirect's Location are built with redirects turned off.
 */
using System.Net;

namespace SelriNo.Tests;

/// <summary>Sign-in by password, remember-me and fingerprint, sign-out, the master page's gate.</summary>
public class LoginTests
{
    [Fact]
    public async Task RightPasswordSignsInAndGoesToTheDashboard()
    {
        var id = Db.CreateUser("login.right");
        using var site = new Site(followRedirects: false);
        var response = await site.SignInAsync("login.right");
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/Navigation/Dashboard/UserHome.aspx", response.Headers.Location.ToString());
        var profile = await site.CallAsync("MainHelper.aspx", "userprofile");
        Assert.Equal(id, profile.GetProperty("UserID").GetInt32());
        // GetUserTrack is expected to answer "Save" and write exactly one tracking row for this
        // user.
        Assert.Equal("Save", (await site.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "login check" })).GetString());
        Assert.Equal(1L, Db.Scalar("select count(*) from software_UserTracking where UserID = @id", ("id", id)));
        Assert.NotEqual("", Db.Scalar("select usermachine from Chat_OnlineUserDetail where UserID = @id and Active", ("id", id)));
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        using var site = new Site();
        var response = await site.SignInAsync("admin", "not-the-password");
        Assert.Contains("Invaild User ID!!", await response.Content.ReadAsStringAsync());
        // After the refused sign-in, a page method that needs a session is expected to answer 403
        // Forbidden.
        Assert.Equal(HttpStatusCode.Forbidden, (await site.CallRawAsync("MainHelper.aspx", "GetServerDate")).StatusCode);
    }

    [Fact]
    public async Task RememberMeSignsInAgainAndLogoutCanForgetIt()
    {
        using var first = new Site(followRedirects: false);
        await first.SignInAsync(remember: true);
        var cookie = first.Cookies.GetCookies(Site.Root)["selrino"];
        Assert.NotNull(cookie);

        using var second = new Site(followRedirects: false);
        // The second client gets only the cookie's value, so signing in again has to come from the
        // cookie and not from any session of the first client.
        second.Cookies.Add(Site.Root, new Cookie("selrino", cookie.Value));
        // Default.aspx is opened before Login.aspx, and Login.aspx is then expected to redirect
        // straight to the dashboard.
        await second.GetTextAsync("Default.aspx");
        var again = await second.GetAsync("Login.aspx");
        Assert.EndsWith("/Navigation/Dashboard/UserHome.aspx", again.Headers.Location.ToString());

        // The logout page is fetched first; this GET is expected to end the session, and its text
        // is passed to PostBackAsync to post the page's form back.
        var logout = await second.GetTextAsync("Logout.aspx");
        Assert.Equal(HttpStatusCode.Forbidden, (await second.CallRawAsync("MainHelper.aspx", "GetServerDate")).StatusCode);
        // Posting with chkRembme on is expected to delete the remember-me cookie and redirect to
        // the login page.
        var forget = await second.PostBackAsync("Logout.aspx", logout, new Dictionary<string, string> { ["chkRembme"] = "on", ["btnGoto"] = "x" });
        Assert.EndsWith("/Login.aspx", forget.Headers.Location.ToString());
        Assert.Null(second.Cookies.GetCookies(Site.Root)["selrino"]);
    }

    [Fact]
    public async Task FingerprintPageMethodsListUsersAndSignIn()
    {
        var id = Db.CreateUser("login.finger");
        using var site = new Site();
        // This client has not signed in, yet the user list is expected to include the new user,
        // and UserLogin with only the user id is expected to sign in.
        var users = await site.CallAsync("Login.aspx", "GetUserDetail");
        Assert.Contains(users.EnumerateArray(), u => u.GetProperty("UserID").GetInt32() == id);
        var result = await site.CallAsync("Login.aspx", "UserLogin", new { User = id });
        Assert.Equal("login success", result.GetProperty("MessageName").GetString());
        Assert.Equal(id, (await site.CallAsync("MainHelper.aspx", "userprofile")).GetProperty("UserID").GetInt32());
        await site.CallAsync("Login.aspx", "GetSettingDetail");
        await site.CallAsync("MainHelper.aspx", "GetUserTrack", new { navigation = "finger check" });
        Assert.Equal(1L, Db.Scalar("select count(*) from software_UserTracking where UserID = @id", ("id", id)));
    }

    [Fact]
    public async Task MainMasterPagesSendSignedInUsersBackOnExpiry()
    {
        using var site = new Site(followRedirects: false);
        // Without a session the dashboard redirects to the default page; once signed in, the
        // dashboard is expected to redirect with #SoftwareExpired and the password page with
        // #AccessDenied.
        Assert.EndsWith("/Default.aspx", (await site.GetAsync("Navigation/Dashboard/UserHome.aspx")).Headers.Location.ToString());
        await site.SignInAsync();
        Assert.EndsWith("/Default.aspx#SoftwareExpired", (await site.GetAsync("Navigation/Dashboard/UserHome.aspx")).Headers.Location.ToString());
        Assert.EndsWith("/Default.aspx#AccessDenied", (await site.GetAsync("Navigation/Dashboard/ChangeUserPassword.aspx")).Headers.Location.ToString());
    }
}
