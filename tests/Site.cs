using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Npgsql;

namespace SelriNo.Tests;

/// <summary>A browser of the running site (./start.sh): its own cookies, so its own session.</summary>
public sealed class Site : IDisposable
{
    public static readonly Uri Root = new("http://127.0.0.1:8080/");
    public readonly CookieContainer Cookies = new();
    private readonly HttpClient http;

    public Site(bool followRedirects = true)
    {
        var handler = new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = followRedirects };
        http = new HttpClient(handler) { BaseAddress = Root, Timeout = TimeSpan.FromMinutes(5) };
    }

    public Task<HttpResponseMessage> GetAsync(string path) => http.GetAsync(path);

    public async Task<string> GetTextAsync(string path) => await (await http.GetAsync(path)).Content.ReadAsStringAsync();

    /// <summary>Posts the form of <paramref name="html"/> back with its hidden fields and the given ones.</summary>
    public Task<HttpResponseMessage> PostBackAsync(string path, string html, IDictionary<string, string> fields)
    {
        var form = HiddenFields(html);
        foreach (var f in fields) form[f.Key] = f.Value;
        return http.PostAsync(path, new FormUrlEncodedContent(form));
    }

    /// <summary>Calls a page method the way the page's script does and gives back its "d".</summary>
    public async Task<JsonElement> CallAsync(string page, string method, object args = null)
    {
        var response = await CallRawAsync(page, method, args);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{page}/{method}: {(int)response.StatusCode} {text}");
        return JsonDocument.Parse(text).RootElement.GetProperty("d");
    }

    public Task<HttpResponseMessage> CallRawAsync(string page, string method, object args = null)
    {
        var content = new StringContent(JsonSerializer.Serialize(args ?? new { }), Encoding.UTF8, "application/json");
        return http.PostAsync(page + "/" + method, content);
    }

    /// <summary>Signs in through Default.aspx and Login.aspx as a user does; gives back the page it ends on.</summary>
    public async Task<HttpResponseMessage> SignInAsync(string user = "admin", string password = "admin", bool remember = false)
    {
        await GetTextAsync("Default.aspx");
        var login = await GetTextAsync("Login.aspx");
        var fields = new Dictionary<string, string>
        {
            ["txtuserid"] = user, ["txtpass"] = password, ["hdfum"] = "test-browser", ["Btnlogin"] = "Login"
        };
        if (remember) fields["chkRembme"] = "on";
        return await PostBackAsync("Login.aspx", login, fields);
    }

    /// <summary>Opens a page of the user's menu as a click on it does: its link from the menu search (?Navigation=
    /// encoded id). Its Page_Load runs (and sets what its page methods read) before the master's expiry redirect.</summary>
    public async Task<string> OpenAsync(string navigation)
    {
        var links = (await CallAsync("MainHelper.aspx", "GetNavigationLink", new { Navigation = navigation })).EnumerateArray()
            .Select(l => l.GetString()).Where(l => l.StartsWith(navigation + "-")).ToList();
        var link = Assert.Single(links)[(navigation.Length + 1)..].Replace("../../", "");
        await GetAsync(link);
        return link;
    }

    /// <summary>A new browser, signed in as the given user.</summary>
    public static async Task<Site> SignedInAsync(string user)
    {
        var site = new Site();
        await site.SignInAsync(user);
        return site;
    }

    public static Dictionary<string, string> HiddenFields(string html)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        return fields;
    }

    public void Dispose() => http.Dispose();
}

/// <summary>The app's PostgreSQL database behind the stand-in, for test data made by SQL with parameters.</summary>
public static class Db
{
    private const string ConnectionString = "Host=127.0.0.1;Port=54320;Username=postgres;Database=selrino";

    /// <summary>A staff user of role 1 (rights by role, or with userType 1 by user) on the given centre, signing in with password "admin" (the administrator's stored one).</summary>
    public static int CreateUser(string loginName, int centreId = 1, DateTime? dob = null, int userType = 0) => (int)Scalar(
        "insert into User_UserDetail (RoleID, FullName, UserName, LoginName, Password, UserType, CompanyID, CentreID, DOB) " +
        "select 1, @name, @name, @name, Password, @type, 1, @centre, @dob from User_UserDetail where UserID = 1 returning UserID",
        ("name", loginName), ("type", userType), ("centre", centreId), ("dob", dob ?? new DateTime(1990, 1, 1)));

    /// <summary>Rights by user (a user of userType 1): every page, and the given settings on.</summary>
    public static void GrantPagesAndSettings(int userId, string[] settings)
    {
        Scalar("insert into Menu_Permission (NavigationID, RoleID, UserID, P_Access, P_Save, P_Update, P_Delete, P_Print) select NavigationID, 0, @u, true, true, true, true, true from Menu_Navigation", ("u", userId));
        Scalar("insert into Setting_settingPermission (SettingID, RoleID, UserID, IsActive) select SettingID, 0, @u, true from Setting_SettingDetail where SettingCode = any(@s)", ("u", userId), ("s", settings));
    }

    public static object Scalar(string sql, params (string Name, object Value)[] parameters)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command.ExecuteScalar();
    }
}
