/*
 * Drives the app's JSON endpoints under ApiFiles, the result entry page and the patient portal
 * against a running site and its database. Lab.Make seeds by SQL every row one bill needs, and
 * CollectAndEnterAsync walks the staff path of sign-in, sample receipt, result entry and save. The
 * tests then follow a result through validation and printing by reading ResultStatus in
 * Labourtary_PathologyReporting, and end in the patient's login, bill list and PDF report. Each
 * Site carries its own cookies, so a new Site starts signed out, as the stranger case relies on.
 */
using System.Net;
using System.Text;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>The app's JSON endpoints (ApiFiles), the app's result entry page and the patient portal.</summary>
public class ApiTests
{
    /// <summary>
    /// Formatted dd/MM/yyyy, the form the endpoints take as cdate and give back as CollectionDate.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

    /// <summary>A patient who signs in as name/secret, a bill for them with one glucose test, and a staff app user.</summary>
    private sealed record Lab(string Name, int Patient, int Sample, int Bill, int Order, int User)
    {
        /// <summary>
        /// Uses the name as centre code, UHID, patient username, sample name and bill number, so
        /// each test passes a name no other test uses.
        /// </summary>
        public static Lab Make(string name)
        {
            var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
            var doctor = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName) values (@n, @n) returning DoctorID", ("n", name));
            // The patient signs in to the portal with the name as username and 'secret' as
            // password.
            var patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, Mobile, EmailID, Username, Password) values (@n, @n, '9000', @e, @n, 'secret') returning PatientID",
                ("n", name), ("e", name + "@patients.example"));
            Db.Scalar("insert into Patient_PatientRecord (PID, CentreID, AgeYear) values (@p, @c, 40)", ("p", patient), ("c", centre));
            // Sample numbers for this sample begin with the prefix 'P', which the first test
            // checks on the default detail.
            var sample = (int)Db.Scalar("insert into LabMaster_SampleDetail (SampleName, Container, Prefix) values (@n, 'red', 'P') returning SampleID", ("n", name));
            var group = (int)Db.Scalar("insert into Master_GroupDetail (GroupCode, GroupName) values (@n, @n) returning GroupID", ("n", name + " group"));
            var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, GroupID, SampleID, TATTime) values (@n, @n, @g, @s, '24:00') returning TestID",
                ("n", name + "-T"), ("g", group), ("s", sample));
            // The item id is derived from the test id, for example test 12 gives item 980012; its
            // normal range of 70-110 is what makes the later result 95 read as IsOk.
            Db.Scalar("insert into LabMaster_TestItem (TestID, ItemID, OrderNo, ISN, ItemName, NormalRange) select @t, 980000 + @t, 1, 'GLU', 'Glucose', '70-110'", ("t", test));
            var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, CentreID, RefDoctorID, TestList) values (@p, @n, @c, @d, @n) returning BillID",
                ("p", patient), ("n", name), ("c", centre), ("d", doctor));
            // A single order, number 1, links the bill to the test, so the result page shows one
            // row.
            var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, GroupID) values (@b, 1, @t, @g) returning OrderID", ("b", bill), ("t", test), ("g", group));
            // Db.CreateUser gives the staff user's id; that user signs in with the password admin,
            // as CollectAndEnterAsync assumes.
            return new Lab(name, patient, sample, bill, order, Db.CreateUser(name));
        }

        /// <summary>The staff user signed in to the app, the sample collected through the app and a glucose result saved through the app's result entry.</summary>
        public async Task CollectAndEnterAsync(Site app, string result)
        {
            // The reply is not checked here; later calls still pass the user id in the query.
            await Json(app, $"ApiFiles/ApiUserLogin.aspx?username={Name}&password=admin");
            // The sample number is the name plus -S, which the sample list is later checked
            // against.
            var saved = await Json(app, $"ApiFiles/SampleReceiveDetail.aspx?billid={Bill}&sampleid={Sample}&cdate={Today}&ctime=09:00&sampleno={Name}-S&userid={User}");
            Assert.Equal("Sample Saved Successfully", saved.GetProperty("Message").GetString());
            const string page = "ApiFiles/Labourtary/PathologyReportingResult.aspx";
            // Opening the page with userid and billid comes first, because the page methods called
            // after it carry no bill id and work on the bill this load chose.
            Assert.Contains("call(\"GetStructure\"", await app.GetTextAsync($"{page}?userid={User}&billid={Bill}"));
            Assert.Equal(Name, (await app.CallAsync(page, "GetPatientDetail")).GetProperty("PatientName").GetString());
            Assert.Equal("Glucose", (await app.CallAsync(page, "GetStructure"))[0].GetProperty("ItemName").GetString());
            // Fills row 0 of the structure; the reply is the whole structure with that row's
            // DefaultResult set.
            Assert.Equal(result, (await app.CallAsync(page, "FillResult", new { index = 0, result }))[0].GetProperty("DefaultResult").GetString());
            // MessageID 0 is the reply to a save that does not validate (IsValid "0").
            Assert.Equal(0, (await app.CallAsync(page, "SaveResult", new { IsValid = "0" })).GetProperty("MessageID").GetInt32());
        }
    }

    /// <summary>
    /// Asserts the JSON content type before parsing, so an HTML error page fails here with a clear
    /// message rather than in the parser.
    /// </summary>
    private static async Task<JsonElement> Json(Site site, string url)
    {
        var response = await site.GetAsync(url);
        Assert.Equal("application/json", response.Content.Headers.ContentType?.MediaType);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// Encrypts the text with TripleDES in ECB mode, PKCS7 padding and a fixed key, then base64 and
    /// URL-escapes it, the form given here to every OutputDisplay.aspx query value.
    /// </summary>
    private static string Encode(string text)
    {
        using var des = System.Security.Cryptography.TripleDES.Create();
        des.Key = Encoding.UTF8.GetBytes("PLACEHOLDER-KEY1PLACEHOL");
        return Uri.EscapeDataString(Convert.ToBase64String(des.EncryptEcb(Encoding.UTF8.GetBytes(text), System.Security.Cryptography.PaddingMode.PKCS7)));
    }

    /// <summary>
    /// Gives the BillID of each row in the reply's Result array.
    /// </summary>
    private static IEnumerable<int> Bills(JsonElement reply) => reply.GetProperty("Result").EnumerateArray().Select(r => r.GetProperty("BillID").GetInt32());

    [Fact]
    public async Task LabAppCollectsEntersAndValidatesAndThePatientAppGetsTheReport()
    {
        var lab = Lab.Make("api.report");
        using var app = new Site();
        // Before any collection, scid=0 returns default sample detail: the collection date is
        // today and the sample number starts with the sample's prefix.
        var detail = await Json(app, $"ApiFiles/ReceiveSampleDetail.aspx?scid=0&billid={lab.Bill}&sampleid={lab.Sample}");
        Assert.Equal(("Sample Detail Revert Successfully", Today), (detail.GetProperty("Message").GetString(), detail.GetProperty("Result").GetProperty("CollectionDate").GetString()));
        Assert.StartsWith("P", detail.GetProperty("Result").GetProperty("SampleNo").GetString());
        // A save with sample number x is answered with "Sample Data Not Saved".
        Assert.Equal("Sample Data Not Saved", (await Json(app, $"ApiFiles/SampleReceiveDetail.aspx?billid={lab.Bill}&sampleid={lab.Sample}&cdate={Today}&ctime=09:00&sampleno=x&userid={lab.User}")).GetProperty("Message").GetString());
        await lab.CollectAndEnterAsync(app, "95");
        // A 501-character result makes SaveResult answer JSON null instead of a message; the reads
        // that follow still show the 95 saved earlier.
        await app.CallAsync("ApiFiles/Labourtary/PathologyReportingResult.aspx", "FillResult", new { index = 0, result = new string('x', 501) });
        Assert.Equal(JsonValueKind.Null, (await app.CallAsync("ApiFiles/Labourtary/PathologyReportingResult.aspx", "SaveResult", new { IsValid = "0" })).ValueKind);
        // Without parameters the endpoint lists received samples; the bill's row shows the
        // app-saved number, Received true and today's date in its first ten characters.
        var list = (await Json(app, "ApiFiles/ReceiveSampleDetail.aspx")).GetProperty("Result").EnumerateArray().Single(r => r.GetProperty("BillID").GetInt32() == lab.Bill);
        Assert.Equal((lab.Name + "-S", true, Today), (list.GetProperty("SampleNo").GetString(), list.GetProperty("Received").GetBoolean(), list.GetProperty("CollectionDate").GetString()[..10]));

        // Type R with the bill's own user gives the saved result; 95 lies within 70-110, so IsOk
        // is true.
        var results = await Json(app, $"ApiFiles/Labourtary/PatientShowResult.aspx?billid={lab.Bill}&type=R&status=true&userid={lab.User}");
        Assert.Equal(("95", true), (results.GetProperty("Result")[0].GetProperty("DefaultResult").GetString(), results.GetProperty("Result")[0].GetProperty("IsOk").GetBoolean()));
        var byOrder = await Json(app, $"ApiFiles/Labourtary/PatientShowTestWorkload.aspx?orderid={lab.Order}&type=R&status=true&userid={lab.User}");
        Assert.Equal("Glucose", byOrder.GetProperty("Result")[0].GetProperty("ItemName").GetString());
        // Validating as user 1 gives "Software Error Found" on both endpoints, and the status
        // stays C, the state a saved but unvalidated result is in.
        Assert.Equal("Software Error Found", (await Json(app, $"ApiFiles/Labourtary/PatientShowResult.aspx?billid={lab.Bill}&type=V&status=true&userid=1")).GetProperty("Message").GetString());
        Assert.Equal("Software Error Found", (await Json(app, $"ApiFiles/Labourtary/PatientShowTestWorkload.aspx?orderid={lab.Order}&type=V&status=true&userid=1")).GetProperty("Message").GetString());
        Assert.Equal("C", Db.Scalar("select ResultStatus from Labourtary_PathologyReporting where BillID = @b", ("b", lab.Bill)));
        // Validation by the bill's user sets the status to V and stores that user in ValidateBy,
        // read here as one concatenated string such as V42.
        Assert.Contains(lab.Bill, Bills(await Json(app, $"ApiFiles/Labourtary/PatientShowResult.aspx?billid={lab.Bill}&type=V&status=true&userid={lab.User}")));
        Assert.Equal("V" + lab.User, Db.Scalar("select ResultStatus || ValidateBy from Labourtary_PathologyReporting where BillID = @b", ("b", lab.Bill)));
        // A signed-in staff session opens the print page with each parameter encoded; printing
        // leaves the status at V.
        using var staff = await Site.SignedInAsync(lab.Name);
        await staff.GetAsync($"Navigation/Output/OutputDisplay.aspx?@ID={Encode(lab.Bill.ToString())}&@Status={Encode("True")}&@Type={Encode("B")}&@LoginID={Encode("1")}&@Action={Encode("I")}&ProcedureName={Encode("Pro_Labourtary_ResultPrintDetail")}");
        Assert.Equal("V", Db.Scalar("select ResultStatus from Labourtary_PathologyReporting where BillID = @b", ("b", lab.Bill)));
        // Type B by order shows the order's Recheck as V after validation.
        var orders = await Json(app, $"ApiFiles/Labourtary/PatientShowTestWorkload.aspx?orderid={lab.Order}&type=B&status=true&userid={lab.User}");
        Assert.Equal("V", orders.GetProperty("Result").EnumerateArray().Single(r => r.GetProperty("OrderID").GetInt32() == lab.Order).GetProperty("Recheck").GetString());

        // The patient endpoints answer with lower-case message and result keys, unlike the staff
        // endpoints' Message and Result.
        var login = await Json(app, $"ApiFiles/ApiPatientlogin.aspx?username={lab.Name}&password=secret");
        Assert.Equal(("Login SuccessFully", lab.Patient), (login.GetProperty("message").GetString(), login.GetProperty("result").GetProperty("PatientID").GetInt32()));
        Assert.Equal("Login Failed", (await Json(app, $"ApiFiles/ApiPatientlogin.aspx?username={lab.Name}&password=wrong")).GetProperty("message").GetString());
        Assert.Equal(new[] { lab.Bill }, Bills(await Json(app, $"ApiFiles/PatientInfoDetail.aspx?PID={lab.Patient}")));
        var report = await Json(app, $"ApiFiles/PatientResultReport.aspx?billid={lab.Bill}");
        Assert.Equal("Report Generated", report.GetProperty("message").GetString());
        // The pdflink is fetched as given, relative to the site; the PDF's text holds the item and
        // result as "Glucose | 95".
        var pdf = await app.GetAsync(report.GetProperty("result").GetProperty("pdflink").GetString());
        Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);
        Assert.Contains("Glucose | 95", Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync()));

        // A second bill is validated and its report generated; fetching the first report's link
        // again still shows 95, so the first link keeps its own report after the second is made.
        var second = Lab.Make("api.report2");
        await second.CollectAndEnterAsync(app, "120");
        await Json(app, $"ApiFiles/Labourtary/PatientShowResult.aspx?billid={second.Bill}&type=V&status=true&userid={second.User}");
        Assert.Equal("Report Generated", (await Json(app, $"ApiFiles/PatientResultReport.aspx?billid={second.Bill}")).GetProperty("message").GetString());
        pdf = await app.GetAsync(report.GetProperty("result").GetProperty("pdflink").GetString());
        Assert.Contains("Glucose | 95", Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync()));
    }

    [Fact]
    public async Task AppAnswersItsFailuresAndTheResultPageRefusesStaffOnlyMethods()
    {
        var lab = Lab.Make("api.fail");
        using var app = new Site();
        // Before any results the patient bill list answers with the message "Do Data Available".
        Assert.Equal("Do Data Available", (await Json(app, $"ApiFiles/PatientInfoDetail.aspx?PID={lab.Patient}")).GetProperty("message").GetString());
        // A result query with only a bill id is answered with "Software Error Found".
        Assert.Equal("Software Error Found", (await Json(app, "ApiFiles/Labourtary/PatientShowResult.aspx?billid=1")).GetProperty("Message").GetString());
        // A report for a bill whose result was never validated is answered with "Report Failed".
        Assert.Equal("Report Failed", (await Json(app, $"ApiFiles/PatientResultReport.aspx?billid={lab.Bill}")).GetProperty("message").GetString());
        Assert.Equal("Login Failed", (await Json(app, $"ApiFiles/ApiUserLogin.aspx?username={lab.Name}&password=wrong")).GetProperty("message").GetString());
        var staff = (await Json(app, $"ApiFiles/ApiUserLogin.aspx?username={lab.Name}&password=admin")).GetProperty("result");
        // The staff login result carries the user's id and the role name Administrator.
        Assert.Equal((lab.User, "Administrator"), (staff.GetProperty("UserID").GetInt32(), staff.GetProperty("RoleName").GetString()));
        // The reply is an array whose first object has a single property holding a string.
        Assert.Equal(JsonValueKind.String, (await Json(app, "ApiFiles/MainURLReturn.aspx"))[0].EnumerateObject().Single().Value.ValueKind);

        // The result page is loaded as an app user, and then each method in this list, plus
        // DeleteResultDetail, answers 403 Forbidden.
        await app.GetAsync($"ApiFiles/Labourtary/PathologyReportingResult.aspx?userid={lab.User}&billid={lab.Bill}");
        foreach (var method in new[] { "GetItemHelpDetail", "GetInsertDetail", "GetCommentDetail" })
            Assert.Equal(HttpStatusCode.Forbidden, (await app.CallRawAsync("ApiFiles/Labourtary/PathologyReportingResult.aspx", method, new { ID = 1 })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await app.CallRawAsync("ApiFiles/Labourtary/PathologyReportingResult.aspx", "DeleteResultDetail")).StatusCode);
    }

    [Fact]
    public async Task RadiologyAppListsArrivesAndVerifiesAnOrder()
    {
        var lab = Lab.Make("api.radio");
        // Adds a radiology test with ReportType RADIO to the same bill as order number 2.
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, ReportType) values ('api.radio-X', 'Chest X-Ray', 'RADIO') returning TestID");
        var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID) values (@b, 2, @t) returning OrderID", ("b", lab.Bill), ("t", test));
        using var app = new Site();
        await Json(app, $"ApiFiles/ApiUserLogin.aspx?username={lab.Name}&password=admin");
        // Builds the workload URL for an action type; rrid defaults to 0, the value before
        // arrival.
        string Url(string type, int rrid = 0) => $"ApiFiles/Radiology/RadiologyWorkloadApi.aspx?orderid={order}&rrid={rrid}&billid={lab.Bill}&type={type}&status=true&userid={lab.User}";
        JsonElement Row(JsonElement reply) => reply.GetProperty("Result").EnumerateArray().Single(r => r.GetProperty("OrderID").GetInt32() == order);
        // Before arrival the order's row has RRID 0 and Arrived false.
        Assert.Equal((0, false), (Row(await Json(app, Url("B"))).GetProperty("RRID").GetInt32(), Row(await Json(app, Url("B"))).GetProperty("Arrived").GetBoolean()));
        // Marking arrival as user 1 is refused with "Software Error Found".
        Assert.Equal("Software Error Found", (await Json(app, Url("MA").Replace($"userid={lab.User}", "userid=1"))).GetProperty("Message").GetString());
        // MA marks the order arrived and gives the RRID that the V call then takes.
        var arrived = Row(await Json(app, Url("MA")));
        Assert.True(arrived.GetProperty("Arrived").GetBoolean());
        Assert.Equal("Result Detail Load SuccessFully", (await Json(app, Url("V", arrived.GetProperty("RRID").GetInt32()))).GetProperty("Message").GetString());
        // Verification sets LISVerified and VerifiedBy on the order row, read as "True" plus the
        // user id.
        Assert.Equal("True" + lab.User, Db.Scalar("select case when LISVerified then 'True' else 'False' end || VerifiedBy from Bill_OrderDetail where OrderID = @o", ("o", order)));
        // After logout the same Site is refused, so the workload endpoint relies on the session's
        // login and not only on userid in the query.
        await app.GetAsync("Logout.aspx");
        Assert.Equal("Software Error Found", (await Json(app, Url("B"))).GetProperty("Message").GetString());
    }

    /// <summary>Signs a patient in through Default and PatientLogin.aspx; gives the page it ends on.</summary>
    private static async Task<string> PatientSignInAsync(Site site, string user, string password, bool remember = false)
    {
        // Default.aspx comes first; the login page's markup is then handed to PostBackAsync with
        // the form fields for the postback.
        await site.GetTextAsync("Default.aspx");
        var page = await site.GetTextAsync("PatientLogin.aspx");
        var fields = new Dictionary<string, string> { ["txtuserid"] = user, ["txtpass"] = password, ["Btnlogin"] = "Login" };
        // Ticking remember-me is what gives the selrinopatient cookie that the portal test later
        // copies.
        if (remember) fields["chkRembme"] = "on";
        return await (await site.PostBackAsync("PatientLogin.aspx", page, fields)).Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task PatientSignsInAndSeesOnlyTheirOwnBills()
    {
        var lab = Lab.Make("api.portal");
        var other = Lab.Make("api.other");
        // Both bills get results through one app Site, which is then disposed; the patient session
        // opens in a Site of its own.
        using (var app = new Site())
        {
            await lab.CollectAndEnterAsync(app, "88");
            await other.CollectAndEnterAsync(app, "77");
        }
        using var site = new Site();
        // A wrong password keeps the visitor on a page showing "Invaild User ID!!".
        Assert.Contains("Invaild User ID!!", await PatientSignInAsync(site, lab.Name, "wrong"));
        var home = await PatientSignInAsync(site, lab.Name, "secret", remember: true);
        Assert.Contains("WELCOME : " + lab.Name, home);
        Assert.Contains("UHID : " + lab.Name, home);
        Assert.Contains("Welcome to " + lab.Name, home);
        // Both workload pages list only the signed-in patient's bill, although the other patient's
        // bill also has a result.
        foreach (var page in new[] { "PatientNavigation/PatientWorkloadGroupWise.aspx", "PatientNavigation/Workload.aspx" })
        {
            var bills = await site.CallAsync(page, "GetWorkloadDetail");
            Assert.Equal(new[] { lab.Bill }, bills.EnumerateArray().Select(r => r.GetProperty("BillID").GetInt32()));
            Assert.StartsWith("/Navigation/Output/PatientOutputDisplay.aspx?@NavigationID=", (await site.CallAsync(page, "PrintPathologyBillByReport", new { ID = lab.Bill })).GetString());
        }
        Assert.Equal(lab.Name + " group", (await site.CallAsync("PatientNavigation/PatientWorkloadGroupWise.aspx", "GetWorkloadDetail"))[0].GetProperty("TestGroup").GetString());

        // A new Site holding only the remember-me cookie is shown the welcome after Default.aspx,
        // so the cookie alone signs the patient in.
        using var again = new Site();
        again.Cookies.Add(site.Cookies.GetCookies(Site.Root)["selrinopatient"]);
        await again.GetTextAsync("Default.aspx");
        Assert.Contains("WELCOME : " + lab.Name, await again.GetTextAsync("PatientLogin.aspx"));
        using var stranger = new Site();
        // A Site that never signed in gets an empty workload list.
        Assert.Empty((await stranger.CallAsync("PatientNavigation/Workload.aspx", "GetWorkloadDetail")).EnumerateArray());
    }
}
