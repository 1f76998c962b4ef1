/*
 * Checks the landing page of the running site: one test matches its company labels and logo path
 * against the database row, and the other posts each login button back without following redirects
 * and expects a 302 to that button's page.
 */
using System.Net;

namespace SelriNo.Tests;

/// <summary>The landing page; company changes share its collection.</summary>
[Collection("Company")]
public class StartTests
{
    [Fact]
    public async Task DefaultPageShowsTheCompanyFromTheDatabase()
    {
        using var site = new Site();
        var html = await site.GetTextAsync("Default.aspx");
        var logo = (string)Db.Scalar("select CompanyLogo from Company_CompanyDetail");
        Assert.Contains("<span id=\"lblcompany\">Selrino Diagnostics</span>", html);
        Assert.Contains("<span id=\"lblworking\">SelriNo LabMS</span>", html);
        // The logo path is the file name's part before its first dot, then the full file name, so
        // "x.png" gives "x/x.png".
        Assert.Contains($"src=\"{logo.Split('.')[0]}/{logo}\"", html);
        Assert.Equal(HttpStatusCode.OK, (await site.GetAsync($"{logo.Split('.')[0]}/{logo}")).StatusCode);
    }

    [Theory]
    [InlineData("btnuserlogin", "Login.aspx")]
    [InlineData("btnpatientlogin", "PatientLogin.aspx")]
    [InlineData("btnstudentlogin", "StudentRegistration.aspx")]
    public async Task EachButtonLeadsToItsLogin(string button, string target)
    {
        // Redirects stay off so the 302 and its Location header can be checked here rather than
        // the page they lead to.
        using var site = new Site(followRedirects: false);
        var html = await site.GetTextAsync("Default.aspx");
        var response = await site.PostBackAsync("Default.aspx", html, new Dictionary<string, string> { [button] = "x" });
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/" + target, response.Headers.Location.ToString());
    }
}
