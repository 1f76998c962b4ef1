/*
 * Walks a pathology bill through the lab working pages: the three sample receiving copies and the
 * order-line one, the workloads by group, patient, sample and test, report sending and label
 * printing. Bills come from the pathology tests' Lab helper, aliased PLab; MakeAsync adds full
 * permission rows on a range of navigation IDs for its user, and Call prefixes the working folder
 * and ".aspx" to a page name. A result is entered by calling a workload's ShowDetail, then
 * GetStructure, FillResult and SaveResult on the resulting page in the same session, because
 * ShowDetail picks which items the resulting page serves. The bill status read through Status()
 * moves to C after a result, V after validation and P after printing.
 */
using System.Text;
using System.Text.Json;
using PLab = SelriNo.Tests.PathologyTests.Lab;

namespace SelriNo.Tests;

/// <summary>The sample receiving copies, the workloads by group, bill, sample and test, report sending
/// and label print, on a bill made as the pathology tests make it.</summary>
public class LabWorkingTests
{
    private const string Dir = "Navigation/LabourtaryWorking/";
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy"), Tomorrow = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");

    private static async Task<PLab> MakeAsync(string name, string setting = "")
    {
        var l = await PLab.MakeAsync(name, setting: setting);
        // Gives the bill's user one Menu_Permission row with every flag true for each navigation
        // ID from 1000 to 1099, with RoleID 0.
        Db.Scalar("insert into Menu_Permission (NavigationID, RoleID, UserID, P_Access, P_Save, P_Update, P_Delete, P_Print) select NavigationID, 0, @u, true, true, true, true, true from Menu_Navigation where NavigationID between 1000 and 1099", ("u", l.User));
        return l;
    }

    private static Task<JsonElement> Call(PLab l, string page, string method, object args = null) => l.Site.CallAsync(Dir + page + ".aspx", method, args);

    /// <summary>
    /// Returns the single element whose key property equals the ID; Single throws if there is none
    /// or more than one.
    /// </summary>
    private static JsonElement Row(JsonElement list, string key, int id) => list.EnumerateArray().Single(r => r.GetProperty(key).GetInt32() == id);

    private static string Number(PLab l) => (string)Db.Scalar("select SampleNo from Labourtary_SampleCollection where BillID = @b", ("b", l.Bill));

    /// <summary>Opens result entry through the workload's ShowDetail and saves the glucose result.</summary>
    private static async Task ResultAsync(PLab l, string page, object showDetail, string result)
    {
        // ShowDetail replies with a relative URL to the resulting page, whose script is checked to
        // call GetStructure before the test makes the same calls itself.
        var url = (await Call(l, page, "ShowDetail", showDetail)).GetString();
        Assert.StartsWith("../PathologyWorking/PathologyResulting.aspx?", url);
        Assert.Contains("call(\"GetStructure\"", await l.Site.GetTextAsync(Dir + url));
        await l.Call("PathologyResulting", "GetStructure");
        await l.Call("PathologyResulting", "FillResult", new { index = 0, result });
        // Saving with RStatus "C" leaves the bill's status at C.
        await l.Call("PathologyResulting", "SaveResult", new { IsValid = "0", RStatus = "C", RDoctorID = l.Doctor.ToString(), ResultRemark = "" });
        Assert.Equal("C", l.Status());
    }

    [Theory]
    [InlineData("PathologySampleCollection", "Pathology Sample Collection")]
    [InlineData("ReceiveSample", "Receive Sample")]
    [InlineData("pathologySampleReceiving", "Pathology Sample Receiving")]
    public async Task ReceivingCopySavesTheSampleWithTheOfferedNumberAndLabelsIt(string page, string menu)
    {
        var l = await MakeAsync("lw." + page);
        await l.Site.OpenAsync(menu);
        // ID "0" asks for a new sample number for the bill and sample, which starts with "P".
        var number = (await Call(l, page, "GetSampleDetail", new { ID = "0", BillID = l.Bill.ToString(), SampleID = l.Sample.ToString() })).GetProperty("SampleNo").GetString();
        Assert.StartsWith("P", number);
        Assert.Single((await Call(l, page, "BindSampleDetail", new { BillID = l.Bill, SampleID = l.Sample })).EnumerateArray());
        // Saving with the offered number replies MessageID 1 and stores exactly that number, and
        // the order line takes the doctor as CondDoctorID.
        Assert.Equal(1, (await Call(l, page, "SaveSampleCollect", new { obj = l.Collection(JsonDocument.Parse("{\"SCID\":0}").RootElement, true, number), Action = "" })).GetProperty("MessageID").GetInt32());
        Assert.Equal(number, Number(l));
        Assert.Equal($"{l.Doctor}", Db.Scalar("select CondDoctorID::text from Bill_OrderDetail where BillID = @b", ("b", l.Bill)));

        // PathologySampleCollection filters by sample number and takes a CentreID, "0" here; the
        // other two copies filter by the patient name given to MakeAsync.
        var row = (await Call(l, page, "GetSampleReceivedDetail", page == "PathologySampleCollection" ? new { FromDate = Today, ToDate = Tomorrow, PatientFilter = number, CentreID = "0" } : new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw." + page })).EnumerateArray().Single();
        Assert.Equal((number, true), (row.GetProperty("SampleNo").GetString(), row.GetProperty("Received").GetBoolean()));
        Assert.Equal(number, (await Call(l, page, "GetSampleDetail", new { ID = row.GetProperty("SCID").GetInt32().ToString(), BillID = l.Bill.ToString(), SampleID = l.Sample.ToString() })).GetProperty("SampleNo").GetString());
        // A fresh request after saving offers a number that sorts ordinally after the saved one;
        // the failure message shows that number.
        var next = (await Call(l, page, "GetSampleDetail", new { ID = "0", BillID = "0", SampleID = l.Sample.ToString() })).GetProperty("SampleNo").GetString();
        Assert.True(string.CompareOrdinal(next, number) > 0, next);

        // pathologySampleReceiving's Barcode also takes the sample and bill IDs, and its reply may
        // be an object whose MessageName holds the image, which the next line handles.
        var label = await Call(l, page, "Barcode", page == "pathologySampleReceiving" ? new { Number = 1, type = "B", barcode = number, SID = l.Sample.ToString(), BID = l.Bill.ToString() } : new { Number = 1, type = "B", barcode = number });
        var image = label.ValueKind == JsonValueKind.String ? label.GetString() : label.GetProperty("MessageName").GetString();
        Assert.StartsWith("data:image/png;base64,", image);
        // Type "Q" also gives a PNG data URL.
        Assert.StartsWith("data:image/png;base64,", (await Call(l, "PathologySampleCollection", "Barcode", new { Number = 1, type = "Q", barcode = number })).GetString());
    }

    [Fact]
    public async Task OrderLineReceivingOffersANumberAndSavesTheLine()
    {
        var l = await MakeAsync("lw.line");
        var order = (int)Db.Scalar("select OrderID from Bill_OrderDetail where BillID = @b", ("b", l.Bill));
        await l.Site.OpenAsync("Sample Receiving");
        // This copy keys the sample by the order line, not the bill.
        var offer = await Call(l, "SampleReceiving", "GetSampleDetail", new { ID = "0", OrderID = order.ToString(), SampleID = l.Sample.ToString() });
        var number = offer.GetProperty("SampleNo").GetString();
        Assert.StartsWith("P", number);
        await Call(l, "SampleReceiving", "SaveSampleCollect", new { obj = new { OrderID = order, BillID = l.Bill, SampleID = l.Sample, SCID = 0, SampleNo = number, Received = true, Rejected = false, RejectedDetail = "", ReceivedDate = Today, ReceivedTime = "10:00", CollectionDate = Today, CollectionTime = "09:00", DID1 = l.Doctor }, Action = "" });
        Assert.Equal(number, Number(l));
        var row = Row(await Call(l, "SampleReceiving", "GetSampleReceivedDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw.line" }), "OrderID", order);
        Assert.True(row.GetProperty("Received").GetBoolean());
        // The doctor combo's first entry is "choose".
        Assert.Equal("choose", (await Call(l, "SampleReceiving", "BindComboBox", new { BindFor = "ddldoctor", Code = "" }))[0].GetProperty("DoctorName").GetString());
    }

    [Fact]
    public async Task GroupWorkloadOpensResultsValidatesAndPrints()
    {
        var l = await MakeAsync("lw.group");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Pathology Workload By Group");
        // groupid "0" lists every group; the row for the bill carries the test's group.
        var row = Row(await Call(l, "PathologyWorkloadByGroup", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw.group", groupid = "0" }), "BillID", l.Bill);
        Assert.Equal(l.Group, row.GetProperty("GroupID").GetInt32());
        // TATTimer reads as hours, minutes and seconds, for example "0H:5M:12S".
        Assert.Matches(@"^\d+H:\d+M:\d+S$", row.GetProperty("TATTimer").GetString());
        await ResultAsync(l, "PathologyWorkloadByGroup", new { BillID = l.Bill, GroupID = l.Group }, "131");
        // ReportValidate replies "" when validation goes through.
        Assert.Equal("", (await Call(l, "PathologyWorkloadByGroup", "ReportValidate", new { BillID = l.Bill, GroupID = l.Group, Status = true })).GetString());
        Assert.Equal("V", l.Status());
        // The print reply is a path to the PDF, whose text must hold the entered result.
        Assert.Contains("131", await l.PdfAsync((await Call(l, "PathologyWorkloadByGroup", "PrintPathologyBillByReport", new { ID = l.Bill })).GetString()));
        Assert.Equal("P", l.Status());
    }

    [Fact]
    public async Task PatientAndTestWorkloadsOpenResultsValidateAndPrint()
    {
        var l = await MakeAsync("lw.patient");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Pathology Workload By Patient");
        Row(await Call(l, "PathologyWorkloadByPatient", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw.patient" }), "BillID", l.Bill);
        await ResultAsync(l, "PathologyWorkloadByPatient", new { BillID = l.Bill }, "88");
        Assert.Equal("", (await Call(l, "PathologyWorkloadByPatient", "ReportValidate", new { BillID = l.Bill, Status = true })).GetString());
        Assert.Contains("88", await l.PdfAsync((await Call(l, "PathologyWorkloadByPatient", "PrintPathologyBillByReport", new { ID = l.Bill })).GetString()));
        Assert.Equal("P", l.Status());

        var t = await MakeAsync("lw.test");
        await t.CollectAndReceiveAsync();
        await t.Site.OpenAsync("Pathology Workload");
        // Test workload rows are per order line, keyed here by the test's ItemID.
        var row = Row(await Call(t, "PathologyWorkload", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw.test" }), "ItemID", t.Test);
        var order = row.GetProperty("OrderID").GetInt32();
        Assert.Equal((Number(t), "lw.test-T", "B"), (row.GetProperty("SampleNo").GetString(), row.GetProperty("TestCode").GetString(), row.GetProperty("BookingStatus").GetString()));
        await ResultAsync(t, "PathologyWorkload", new { OrderID = order, ItemID = t.Test }, "63");
        // A second result for the same order replaces the first, so the stored results for the
        // order read only "64".
        await ResultAsync(t, "PathologyWorkload", new { OrderID = order, ItemID = t.Test }, "64");
        Assert.Equal("64", Db.Scalar("select string_agg(TestResult, ',') from Labourtary_PathologyReporting where OrderID = @o", ("o", order)));
        Assert.Equal("", (await Call(t, "PathologyWorkload", "ReportValidate", new { OrderID = order, Status = true })).GetString());
        Assert.Contains("64", await t.PdfAsync((await Call(t, "PathologyWorkload", "PrintPathologyBillByReport", new { ID = order })).GetString()));
        Assert.Equal("P", t.Status());
    }

    [Fact]
    public async Task EachWorkloadOpensItsOwnItemsAfterAnotherInOneSignIn()
    {
        var l = await MakeAsync("lw.switch");
        var group = (int)Db.Scalar("insert into Master_GroupDetail (GroupCode, GroupName) values ('lw.switch U', 'lw.switch U') returning GroupID");
        var sample = (int)Db.Scalar("insert into LabMaster_SampleDetail (SampleName, Prefix) values ('lw.switch U', 'P') returning SampleID");
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, GroupID, SampleID) values ('lw.switch-U', 'lw.switch-U', @g, @s) returning TestID", ("g", group), ("s", sample));
        // The second test gets one item row and its own order line on the same bill, in a second
        // group and a second sample type.
        Db.Scalar("insert into LabMaster_TestItem (TestID, ItemID, OrderNo, ISN, ItemName, NormalRange) select @t, 990000 + @t, 1, 'UREA', 'Urea', '15-40'", ("t", test));
        var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, GroupID) values (@b, 2, @t, @g) returning OrderID", ("b", l.Bill), ("t", test), ("g", group));
        // Every order line of the bill gets a received sample row numbered "lw.switch-" plus its
        // OrderID.
        Db.Scalar("insert into Labourtary_SampleCollection (SampleID, SampleNo, OrderID, BillID, Received) select i.SampleID, 'lw.switch-' || o.OrderID, o.OrderID, o.BillID, true from Bill_OrderDetail o join LabMaster_Test i on i.TestID = o.ItemID where o.BillID = @b", ("b", l.Bill));

        // The order matters: the group workload after the sample one shows that each ShowDetail
        // replaces the session's selection; the patient workload shows both tests' items.
        foreach (var (page, showDetail, items) in new (string, object, string)[] {
            ("PathologyWorkloadByGroup", new { BillID = l.Bill, GroupID = l.Group }, "Glucose"),
            ("PathologyWorkloadBySampleWise", new { BillID = l.Bill, SampleID = sample.ToString() }, "Urea"),
            ("PathologyWorkloadByGroup", new { BillID = l.Bill, GroupID = l.Group }, "Glucose"),
            ("PathologyWorkloadByPatient", new { BillID = l.Bill }, "Glucose Urea"),
            ("PathologyWorkload", new { OrderID = order, ItemID = test }, "Urea") })
        {
            await Call(l, page, "ShowDetail", showDetail);
            Assert.Equal(items, string.Join(" ", (await l.Call("PathologyResulting", "GetStructure")).EnumerateArray().Select(r => r.GetProperty("ItemName").GetString())));
            await l.Call("PathologyResulting", "FillResult", new { index = 0, result = "20" });
            await l.Call("PathologyResulting", "SaveResult", new { IsValid = "0", RStatus = "C", RDoctorID = l.Doctor.ToString(), ResultRemark = "" });
        }
        // Only two distinct items end with status C, because the repeated runs save over the same
        // items.
        Assert.Equal(2L, Db.Scalar("select count(distinct ItemID) from Labourtary_PathologyReporting where BillID = @b and ResultStatus = 'C'", ("b", l.Bill)));
    }

    [Fact]
    public async Task SampleWorkloadRefusesABillWithABalanceUnlessBpr()
    {
        var l = await MakeAsync("lw.sample");
        // Net 100 against 40 paid leaves a balance of 60, which the sample workload's validation
        // checks.
        Db.Scalar("update Bill_BillDetail set NetAmount = 100 where BillID = @b", ("b", l.Bill));
        Db.Scalar("insert into Bill_ReceiptDetail (BillID, ReceiptType, PaidAmount) values (@b, 'Receipt', 40)", ("b", l.Bill));
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Pathology Workload By Sample");
        var row = Row(await Call(l, "PathologyWorkloadBySampleWise", "GetWorkloadDetail", new { FromDate = Today, ToDate = Tomorrow, PatientFilter = "lw.sample" }), "BillID", l.Bill);
        Assert.Equal((l.Sample, Number(l), "lw.sample-T"), (row.GetProperty("SampleID").GetInt32(), row.GetProperty("SampleNo").GetString(), row.GetProperty("TestList").GetString()));
        await ResultAsync(l, "PathologyWorkloadBySampleWise", new { BillID = l.Bill, SampleID = l.Sample.ToString() }, "55");
        var validate = new { BillID = l.Bill, Status = true, SampleID = l.Sample.ToString() };
        // With a balance the reply is "Setting" and the status stays C.
        Assert.Equal("Setting", (await Call(l, "PathologyWorkloadBySampleWise", "ReportValidate", validate)).GetString());
        Assert.Equal("C", l.Status());

        // A second user is made with the setting "BPR" and given the same permission rows; for
        // that user the same validation replies "".
        var (_, site) = await PLab.UserAsync("lw.sample.bpr", l.Centre, l.Doctor, "BPR");
        using (site)
        {
            Db.Scalar("insert into Menu_Permission (NavigationID, RoleID, UserID, P_Access, P_Save, P_Update, P_Delete, P_Print) select NavigationID, 0, (select UserID from User_UserDetail where LoginName = 'lw.sample.bpr'), true, true, true, true, true from Menu_Navigation where NavigationID between 1000 and 1099");
            Assert.Equal("", (await site.CallAsync(Dir + "PathologyWorkloadBySampleWise.aspx", "ReportValidate", validate)).GetString());
            // The print flag on navigation 1007 is turned off for that user before
            // ReportPrintValidate, which gets the bill ID as OrderID.
            Db.Scalar("update Menu_Permission set P_Print = false where NavigationID = 1007 and UserID = (select UserID from User_UserDetail where LoginName = 'lw.sample.bpr')");
            await site.CallAsync(Dir + "PathologyWorkloadBySampleWise.aspx", "ReportPrintValidate", new { OrderID = l.Bill, Status = true, SampleID = l.Sample.ToString() });
        }
        Assert.Equal("V", l.Status());
        Assert.Contains("55", await l.PdfAsync((await Call(l, "PathologyWorkloadBySampleWise", "PrintPathologyBillByReport", new { ID = l.Bill, SampleID = l.Sample.ToString() })).GetString()));
        Assert.Equal("P", l.Status());
    }

    [Fact]
    public async Task ReportSendingListsPrintsAndWritesTheMailedPdf()
    {
        var l = await MakeAsync("lw.send");
        await l.CollectAndReceiveAsync();
        await l.Site.OpenAsync("Pathology Workload By Patient");
        await ResultAsync(l, "PathologyWorkloadByPatient", new { BillID = l.Bill }, "101");

        await l.Site.OpenAsync("Report Sending");
        var list = await Call(l, "LabourtaryReportingSending", "GetPathologyDetail");
        Assert.Equal("lw.send", Row(list, "BillID", l.Bill).GetProperty("BillNo").GetString());
        // ReportingUpdate replies with a list as long as the one listed before.
        Assert.Equal(list.GetArrayLength(), (await Call(l, "LabourtaryReportingSending", "ReportingUpdate", new { Status = true, ID = l.Bill })).GetArrayLength());
        Assert.Contains("101", await l.PdfAsync((await Call(l, "LabourtaryReportingSending", "PrintPathologyBillByReport", new { ID = l.Bill })).GetString()));
        // EmailSent replies "" and writes the PDF to Report/temp, which is fetched next.
        Assert.Equal("", (await Call(l, "LabourtaryReportingSending", "EmailSent", new { i = l.Bill, FormID = 1 })).GetString());
        // Latin1 maps each byte to one character, so the PDF header and the result text can be
        // searched as a string.
        var pdf = Encoding.Latin1.GetString(await (await l.Site.GetAsync("Report/temp/PurchaseOrder.pdf")).Content.ReadAsByteArrayAsync());
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("101", pdf);
        // Exactly one message in the mail folder under RadiologyReportingTests.RunDir has the
        // sending subject; it must name the recipient and carry the PDF as an attachment.
        var mail = Assert.Single(Directory.GetFiles(Path.Combine(RadiologyReportingTests.RunDir, "mail", "box", "new")).Select(File.ReadAllText), m => m.Contains("Subject: Reporting Sending"));
        Assert.Contains("To: reports@lab.example", mail);
        Assert.Matches("(?i)content-type: application/pdf; name=PurchaseOrder\\.pdf", mail);
    }

    [Fact]
    public async Task LabelPrintGivesBarcodeAndQrImages()
    {
        // The admin account is used as it is, with no bill, to print seven labels as a barcode and
        // as a QR code.
        using var site = await Site.SignedInAsync("admin");
        await site.OpenAsync("Barcode Print");
        foreach (var type in new[] { "B", "Q" })
            Assert.StartsWith("data:image/png;base64,", (await site.CallAsync("Navigation/BarcodePrint/BarcodePrint.aspx", "Barcode", new { Number = 7, type })).GetString());
    }
}
