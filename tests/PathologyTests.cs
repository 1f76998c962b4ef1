/*
 * Drives the pathology workflow end to end through the site's page methods. Lab.MakeAsync writes a
 * complete bill with SQL and signs in a centre user linked to the bill's reporting doctor.
 * CollectAndReceiveAsync then collects and bulk-receives the sample, which each test does before
 * working on a workload page. From a workload page, a test opens result entry through ShowDetail,
 * saves a glucose result, validates it and prints it. Lab.Status follows the result status from C
 * after saving, to V after validation, to P after printing. Each test uses its own name for all
 * rows, so the patient filters of the lists match only that test's bill.
 */
using System.Text;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Samples collected and received, turn-around times, worksheets, workloads, validation and
/// report print of a bill made by SQL as the booking tests make it.</summary>
public class PathologyTests
{
    /// <summary>
    /// Lab.Call prefixes this folder to a page name and appends ".aspx".
    /// </summary>
    private const string Dir = "Navigation/PathologyWorking/";
    /// <summary>
    /// Dates in the dd/MM/yyyy form the pages take. Lists are queried from today through tomorrow.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy"), Tomorrow = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");

    /// <summary>A centre, a reporting doctor, a patient, a test group and sample type, one test with one result
    /// item, a bill holding it, and a user of the centre (rights by user: menu 901-907, settings AVRM and ADV) who
    /// is the doctor.</summary>
    internal sealed class Lab
    {
        /// <summary>
        /// IDs of the inserted rows, which MakeAsync fills in insert order.
        /// </summary>
        public int Centre, Doctor, Patient, Group, Sample, Test, Bill, User;
        public string Name;
        public Site Site;

        /// <summary>
        /// name serves as code, display name, bill number and login, so that list filters find this
        /// lab only. outsource marks the test as outsourced. setting adds one more setting code to
        /// the user's grants.
        /// </summary>
        public static async Task<Lab> MakeAsync(string name, bool outsource = false, string setting = "")
        {
            var l = new Lab { Name = name };
            // Each insert returns its new ID through "returning", and later inserts refer to those
            // IDs, so the order of these statements matters.
            l.Centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
            l.Doctor = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName, IsReporting) values (@n, @n, true) returning DoctorID", ("n", name));
            l.Patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, GenderID) values (@n, @n, 'Male') returning PatientID", ("n", name));
            Db.Scalar("insert into Patient_PatientRecord (PID, CentreID, AgeYear) values (@p, @c, 40)", ("p", l.Patient), ("c", l.Centre));
            l.Group = (int)Db.Scalar("insert into Master_GroupDetail (GroupCode, GroupName) values (@n, @n) returning GroupID", ("n", name + " group"));
            // The sample prefix is 'P', and CollectAndReceiveAsync expects the generated sample
            // number to start with it.
            l.Sample = (int)Db.Scalar("insert into LabMaster_SampleDetail (SampleName, Container, Prefix) values (@n, 'red', 'P') returning SampleID", ("n", name));
            l.Test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, GroupID, SampleID, TATTime, IsOutsource) values (@n, @n, @g, @s, '24:00', @o) returning TestID",
                ("n", name + "-T"), ("g", l.Group), ("s", l.Sample), ("o", outsource));
            // The item ID is derived from the test ID: test 17 gets item 990017, which keeps items
            // of different labs apart. This is the only item, so FillResult with index 0 targets
            // it.
            Db.Scalar("insert into LabMaster_TestItem (TestID, ItemID, OrderNo, ISN, ItemName, NormalRange) select @t, 990000 + @t, 1, 'GLU', 'Glucose', '70-110'", ("t", l.Test));
            l.Bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, CentreID, RefDoctorID, TestList) values (@p, @n, @c, @d, @n) returning BillID",
                ("p", l.Patient), ("n", name), ("c", l.Centre), ("d", l.Doctor));
            // The order line ties the test and its group to the bill, with OrderNo 1.
            Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, GroupID) values (@b, 1, @t, @g)", ("b", l.Bill), ("t", l.Test), ("g", l.Group));
            (l.User, l.Site) = await UserAsync(name, l.Centre, l.Doctor, setting);
            return l;
        }

        /// <summary>
        /// Creates a type 1 user on the centre and links it to the doctor. It grants the settings
        /// AVRM, ADV and the optional one to the user (RoleID 0), grants the centre, and gives full
        /// rights on navigation IDs 900 to 999. It then signs the user in. A test also calls it to
        /// add a second user on the same centre.
        /// </summary>
        public static async Task<(int, Site)> UserAsync(string name, int centre, int doctor, string setting = "")
        {
            var user = Db.CreateUser(name, centre, userType: 1);
            Db.Scalar("update User_UserDetail set DoctorID = @d where UserID = @u", ("d", doctor), ("u", user));
            Db.Scalar("insert into Setting_settingPermission (SettingID, RoleID, UserID, IsActive) select SettingID, 0, @u, true from Setting_SettingDetail where SettingCode in ('AVRM', 'ADV', @s)", ("u", user), ("s", setting));
            Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", centre));
            Db.Scalar("insert into Menu_Permission (NavigationID, RoleID, UserID, P_Access, P_Save, P_Update, P_Delete, P_Print) select NavigationID, 0, @u, true, true, true, true, true from Menu_Navigation where NavigationID between 900 and 999", ("u", user));
            return (user, await Site.SignedInAsync(name));
        }

        /// <summary>
        /// Calls a method of a page in Dir; for example "CollectSample" becomes
        /// "Navigation/PathologyWorking/CollectSample.aspx".
        /// </summary>
        public Task<JsonElement> Call(string page, string method, object args = null) => Site.CallAsync(Dir + page + ".aspx", method, args);

        /// <summary>
        /// Builds the payload for SaveSampleCollect from a list row. SCID comes from the row, and
        /// SampleNo comes from the row unless a number is passed. The caller chooses the received
        /// flag. DID1 is the lab's doctor, which CollectAndReceiveAsync later finds as CondDoctorID
        /// on the order line.
        /// </summary>
        public object Collection(JsonElement row, bool received, string number = null) => new
        {
            BillID = Bill, SampleID = Sample, SCID = row.GetProperty("SCID").GetInt32(), SampleNo = number ?? row.GetProperty("SampleNo").GetString(),
            Received = received, Rejected = false, ReceivedDate = Today, ReceivedTime = "09:30", CollectionDate = Today, CollectionTime = "09:00",
            IsLabTransfer = true, DID1 = Doctor, DID2 = 0, DID3 = 0, DID4 = 0, RejectedDetail = ""
        };

        /// <summary>Collects the bill's sample (a new number) for the lab, then receives it in bulk; gives the number.</summary>
        public async Task<string> CollectAndReceiveAsync()
        {
            // Every page is opened with OpenAsync before its methods are called, here and in each
            // test.
            await Site.OpenAsync("Collect Sample");
            var row = (await Call("CollectSample", "GetSampleReceivedDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = Name })).EnumerateArray().Single();
            // Before collection, the row for the bill's sample has SCID 0 and Received false.
            Assert.Equal((0, Sample, false), (row.GetProperty("SCID").GetInt32(), row.GetProperty("SampleID").GetInt32(), row.GetProperty("Received").GetBoolean()));
            // ID "0" asks for a new sample number. The IDs are passed as strings here.
            var number = (await Call("CollectSample", "GetSampleDetail", new { ID = "0", BillID = Bill.ToString(), SampleID = Sample.ToString() })).GetProperty("SampleNo").GetString();
            Assert.StartsWith("P", number);
            Assert.Single((await Call("CollectSample", "BindSampleDetail", new { BillID = Bill, SampleID = Sample })).EnumerateArray());
            // Saves the collection with the new number and Received false. A MessageID of 1 is
            // what each save here is checked for.
            Assert.Equal(1, (await Call("CollectSample", "SaveSampleCollect", new { obj = Collection(row, false, number), Action = "" })).GetProperty("MessageID").GetInt32());

            await Site.OpenAsync("Bulk Receive Sample");
            // The bulk list is filtered by the sample number rather than the patient; CentreID "0"
            // is passed with it.
            var bulk = (await Call("BulkReceiveSample", "GetSampleReceivedDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = number, CentreID = "0" })).EnumerateArray().Single();
            // Ticks index 0 of the list, which is the single row found above.
            Assert.Equal("OK", (await Call("BulkReceiveSample", "UpdateIsSampleCollect", new { Status = true, Condition = "", index = 0 })).GetString());
            Assert.Equal(1, (await Call("BulkReceiveSample", "SaveSampleCollect", new { obj = Collection(bulk, true), Action = "" })).GetProperty("MessageID").GetInt32());
            // Checks the number, the received flag and the doctor stored on the order line in one
            // string, such as the number followed by "True" and the doctor ID.
            Assert.Equal($"{number} True {Doctor}", Db.Scalar("select s.SampleNo || ' ' || case when s.Received then 'True' else 'False' end || ' ' || o.CondDoctorID from Labourtary_SampleCollection s join Bill_OrderDetail o on o.OrderID = s.OrderID where s.BillID = @b", ("b", Bill)));
            return number;
        }

        /// <summary>Opens result entry through the workload's ShowDetail and saves the glucose result.</summary>
        public async Task EnterResultAsync(string page, object showDetail, string result)
        {
            // ShowDetail returns a relative URL for the result page, including its query.
            var url = (await Call(page, "ShowDetail", showDetail)).GetString();
            Assert.StartsWith("PathologyResulting.aspx?", url);
            // The result page is fetched before its methods are called. The calls after it pass no
            // bill or group, so this order is kept.
            Assert.Contains("call(\"GetStructure\"", await Site.GetTextAsync(Dir + url));
            Assert.Equal(Name, (await Call("PathologyResulting", "GetPatientDetail")).GetProperty("PatientName").GetString());
            await Call("PathologyResulting", "GetStructure");
            // Index 0 is the glucose item, the only one the test has.
            await Call("PathologyResulting", "FillResult", new { index = 0, result });
            // Saves with RStatus "C" and IsValid "0", signed by the lab's doctor; the tests then
            // see status C.
            await Call("PathologyResulting", "SaveResult", new { IsValid = "0", RStatus = "C", RDoctorID = Doctor.ToString(), ResultRemark = "" });
        }

        /// <summary>
        /// Joins the status letters of all result rows of the bill. With the single item, this is
        /// one letter such as "C".
        /// </summary>
        public string Status() => (string)Db.Scalar("select string_agg(ResultStatus, '') from Labourtary_PathologyReporting where BillID = @b", ("b", Bill));

        /// <summary>
        /// Drops the leading slash so the URL is relative to the site root, and checks for the PDF
        /// content type. It decodes the bytes as Latin1, so each byte maps to one character and
        /// text can be searched with Contains.
        /// </summary>
        public async Task<string> PdfAsync(string url)
        {
            var pdf = await Site.GetAsync(url.TrimStart('/'));
            Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);
            return Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync());
        }
    }

    /// <summary>
    /// Picks the row of this bill. Single throws if the list has none or more than one.
    /// </summary>
    private static JsonElement Row(JsonElement list, int bill) => list.EnumerateArray().Single(r => r.GetProperty("BillID").GetInt32() == bill);

    [Fact]
    public async Task SampleIsCollectedReceivedLabelledAndShowsInTheTatList()
    {
        var l = await Lab.MakeAsync("path.collect");
        var number = await l.CollectAndReceiveAsync();
        // A type "B" label carries the group name in MessageInfoDetail and the image as a data URL
        // in MessageName.
        var label = await l.Call("CollectSample", "Barcode", new { Number = 1, type = "B", barcode = number, SID = l.Sample.ToString(), BID = l.Bill.ToString() });
        Assert.Equal("path.collect group", label.GetProperty("MessageInfoDetail").GetString());
        // Strips the data URL prefix and decodes the base64. Bytes 1 to 3 of a PNG signature read
        // "PNG".
        var png = Convert.FromBase64String(label.GetProperty("MessageName").GetString()["data:image/png;base64,".Length..]);
        Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
        Assert.StartsWith("data:image/png;base64,", (await l.Call("BulkReceiveSample", "Barcode", new { Number = 1, type = "Q", barcode = number, SID = l.Sample.ToString(), BID = l.Bill.ToString() })).GetProperty("MessageName").GetString());

        await l.Site.OpenAsync("Pathology TAT");
        // The test's TAT is changed to 48:00 after the sample is received. The timer below must
        // then show 24 to 59 hours in H:M:S form.
        Db.Scalar("update LabMaster_Test set TATTime = '48:00' where TestID = @t", ("t", l.Test));
        var tat = Row(await l.Call("PathologyTATDetail", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.collect", groupid = l.Group.ToString(), status = "A" }), l.Bill);
        Assert.Equal(("path.collect group", "B"), (tat.GetProperty("TestGroup").GetString(), tat.GetProperty("Recheck").GetString()));
        Assert.Matches(@"^(2[4-9]|[3-5]\d)H:\d+M:\d+S$", tat.GetProperty("TATTimer").GetString());
        // The first entry of the sample combo is the "Choose" placeholder.
        Assert.Equal("Choose", (await l.Call("PathologyTATDetail", "BindComboBox", new { BindFor = "ddlsample", status = "" }))[0].GetProperty("SampleName").GetString());
    }

    [Fact]
    public async Task GroupWorkloadLeadsToResultsThenValidatesPrintsAndMarksPrinted()
    {
        var l = await Lab.MakeAsync("path.group");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Workload By Group");
        // groupid "0" lists every group. Before results, the row shows recheck "B" and Status
        // false.
        var row = Row(await l.Call("WorkloadByGroupWise", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.group", groupid = "0", status = "A" }), l.Bill);
        Assert.Equal((l.Group, "B", false), (row.GetProperty("GroupID").GetInt32(), row.GetProperty("Recheck").GetString(), row.GetProperty("Status").GetBoolean()));

        await l.EnterResultAsync("WorkloadByGroupWise", new { BillID = l.Bill, GroupID = l.Group }, "142");
        Assert.Equal("C", l.Status());
        // Validation returns an empty string and moves the status from C to V.
        Assert.Equal("", (await l.Call("WorkloadByGroupWise", "ReportValidate", new { BillID = l.Bill, GroupID = l.Group, Status = true })).GetString());
        Assert.Equal("V", l.Status());
        // Listing with status "V" shows the bill with VerifiedStatus true.
        Assert.True(Row(await l.Call("WorkloadByGroupWise", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.group", groupid = l.Group.ToString(), status = "V" }), l.Bill).GetProperty("VerifiedStatus").GetBoolean());

        // Printing the validated report returns a PDF URL, moves the status to P and sets
        // ResultPrintDate, which the view exposes.
        var url = (await l.Call("WorkloadByGroupWise", "PrintPathologyBillByReport", new { ID = l.Bill, Status = "V", GroupID = l.Group })).GetString();
        var pdf = await l.PdfAsync(url);
        Assert.Contains("Glucose", pdf);
        Assert.Contains("142", pdf);
        Assert.Equal("P", l.Status());
        Assert.NotNull(Db.Scalar("select ResultPrintDate from View_WorkloadAccordingGroup where BillID = @b", ("b", l.Bill)));
    }

    [Fact]
    public async Task ValidationNeedsTheReportingDoctorOrTheGroupRight()
    {
        var l = await Lab.MakeAsync("path.right");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Workload By Group");
        await l.EnterResultAsync("WorkloadByGroupWise", new { BillID = l.Bill, GroupID = l.Group }, "99");

        // A second reporting doctor, who is not the one linked to the lab user, gets a user on the
        // same centre.
        var other = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName, IsReporting) values ('path.other', 'path.other', true) returning DoctorID");
        var (_, site) = await Lab.UserAsync("path.other", l.Centre, other);
        using (site)
        {
            var validate = new { BillID = l.Bill, GroupID = l.Group, Status = true };
            // Without a group right this call still returns "", but the status stays C.
            Assert.Equal("", (await site.CallAsync(Dir + "WorkloadByGroupWise.aspx", "ReportValidate", validate)).GetString());
            Assert.Equal("C", l.Status());
            // Granting this doctor the group right makes the same call validate.
            Db.Scalar("insert into Doctor_GroupPermission (DoctorID, GroupID, Status) values (@d, @g, true)", ("d", other), ("g", l.Group));
            await site.CallAsync(Dir + "WorkloadByGroupWise.aspx", "ReportValidate", validate);
            Assert.Equal("V", l.Status());
        }
        // The lab user's call with Status false turns V back into C.
        Assert.Equal("", (await l.Call("WorkloadByGroupWise", "ReportValidate", new { BillID = l.Bill, GroupID = l.Group, Status = false })).GetString());
        Assert.Equal("C", l.Status());
    }

    [Fact]
    public async Task PatientWorkloadAndWorksheetPrintTheBill()
    {
        // SSMSP is granted, and the patient gets a mobile and an SMS template of type 3. After the
        // report is printed, one SMS row with a message is expected for that mobile.
        var l = await Lab.MakeAsync("path.patient", setting: "SSMSP");
        Db.Scalar("update Patient_PatientDetail set Mobile = '9000014007' where PatientID = @p", ("p", l.Patient));
        Db.Scalar("insert into Master_MessageTemplate (MessageType, ToMessage, TypeID, TemplateDetail) values ('SMS', 'Patient', 3, 'Your report is ready')");
        var number = await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Patient Wise Worksheet");
        Assert.Equal("path.patient", Row(await l.Call("PatientWiseWorksheet", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.patient" }), l.Bill).GetProperty("BillNo").GetString());
        // The worksheet PDF for the bill contains the sample number. Bill ID 0 returns the text
        // "Error".
        Assert.Contains(number, await l.PdfAsync((await l.Call("PatientWiseWorksheet", "PrintWorkSheet", new { ID = l.Bill, Type = "B" })).GetString()));
        Assert.Equal("Error", (await l.Call("PatientWiseWorksheet", "PrintWorkSheet", new { ID = 0, Type = "B" })).GetString());

        await l.Site.OpenAsync("Workload By Patient");
        Row(await l.Call("WorkloadByPatientWise", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.patient" }), l.Bill);
        // On the patient workload, ShowDetail needs only the bill ID.
        await l.EnterResultAsync("WorkloadByPatientWise", new { BillID = l.Bill }, "77");
        Assert.Equal("", (await l.Call("WorkloadByPatientWise", "ReportValidate", new { BillID = l.Bill, Status = true })).GetString());
        Assert.Contains("77", await l.PdfAsync((await l.Call("WorkloadByPatientWise", "PrintPathologyBillByReport", new { ID = l.Bill, Status = "V" })).GetString()));
        Assert.Equal("P", l.Status());
        Assert.Equal(1L, Db.Scalar("select count(*) from SMS_SendMessageDetail where Mobile = '9000014007' and Message <> ''"));
    }

    [Fact]
    public async Task OutsourcedBillTakesItsReportFileAndValidates()
    {
        // outsource true lists the bill on the outsource workload. Before an upload, OutsourceID
        // is 0.
        var l = await Lab.MakeAsync("path.out", outsource: true);
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Workload By Outsource");
        var list = new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.out" };
        var row = Row(await l.Call("WorkloadByOutsource", "GetWorkloadDetail", list), l.Bill);
        Assert.Equal((0, "path.out-T"), (row.GetProperty("OutsourceID").GetInt32(), row.GetProperty("TestList").GetString()));

        // Uploads the report through the handler into OutsourceReport. The returned file name is
        // what UploadOutsourceReport stores.
        var file = await MainHelperTests.Upload("OutsourceReport", "path-out-" + l.Bill, "report.pdf", "%PDF outsourced");
        // outsouceID 0 creates the record. Passing its ID back updates the same record and returns
        // the same ID.
        var first = (await l.Call("WorkloadByOutsource", "UploadOutsourceReport", new { reportfile = file, BillID = l.Bill, outsouceID = 0 })).GetProperty("MessageID").GetInt32();
        Assert.Equal(first, (await l.Call("WorkloadByOutsource", "UploadOutsourceReport", new { reportfile = file, BillID = l.Bill, outsouceID = first })).GetProperty("MessageID").GetInt32());
        row = Row(await l.Call("WorkloadByOutsource", "GetWorkloadDetail", list), l.Bill);
        Assert.Equal((first, file), (row.GetProperty("OutsourceID").GetInt32(), row.GetProperty("OutsourceReport").GetString()));
        // The stored file is served with the uploaded content.
        Assert.Equal("%PDF outsourced", await l.Site.GetTextAsync("OutsourceReport/" + file));

        await l.EnterResultAsync("WorkloadByOutsource", new { BillID = l.Bill }, "5");
        Assert.Equal("", (await l.Call("WorkloadByOutsource", "ReportValidate", new { BillID = l.Bill, Status = true })).GetString());
        // The outsource print is called without a Status argument.
        Assert.Contains("Glucose", await l.PdfAsync((await l.Call("WorkloadByOutsource", "PrintPathologyBillByReport", new { ID = l.Bill })).GetString()));
        Assert.Equal("P", l.Status());
    }

    [Fact]
    public async Task RejectedSampleLeavesTheWorkload()
    {
        var l = await Lab.MakeAsync("path.reject");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Workload By Patient");
        var list = new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.reject" };
        // The bill must be on the workload before the rejection for the final check to mean
        // anything.
        Row(await l.Call("WorkloadByPatientWise", "GetWorkloadDetail", list), l.Bill);

        await l.Site.OpenAsync("Collect Sample");
        var row = (await l.Call("CollectSample", "GetSampleReceivedDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.reject" })).EnumerateArray().Single();
        await l.Call("CollectSample", "BindSampleDetail", new { BillID = l.Bill, SampleID = l.Sample });
        // Action "R" with Rejected true and a reason rejects the collected sample.
        Assert.Equal(1, (await l.Call("CollectSample", "SaveSampleCollect", new { obj = new { BillID = l.Bill, SampleID = l.Sample, SCID = row.GetProperty("SCID").GetInt32(), SampleNo = row.GetProperty("SampleNo").GetString(), Received = false, Rejected = true, RejectedDetail = "haemolysed", ReceivedDate = Today, ReceivedTime = "09:30", CollectionDate = Today, CollectionTime = "09:00" }, Action = "R" })).GetProperty("MessageID").GetInt32());

        row = (await l.Call("CollectSample", "GetSampleReceivedDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "path.reject" })).EnumerateArray().Single();
        // RejectedAt equals "path.reject". That is the name of both the user and the centre, so
        // this check does not show which of the two is stored.
        Assert.Equal((true, false, "haemolysed", "path.reject"), (row.GetProperty("Rejected").GetBoolean(), row.GetProperty("Received").GetBoolean(), row.GetProperty("RejectedDetail").GetString(), row.GetProperty("RejectedAt").GetString()));
        await l.Site.OpenAsync("Workload By Patient");
        // After the rejection, the bill no longer appears on the patient workload.
        Assert.DoesNotContain((await l.Call("WorkloadByPatientWise", "GetWorkloadDetail", list)).EnumerateArray(), r => r.GetProperty("BillID").GetInt32() == l.Bill);
    }
}
