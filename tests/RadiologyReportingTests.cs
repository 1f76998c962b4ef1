using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Radiology arrival, reporting, validation and print; validated pathology bills queued as
/// e-mail / SMS; the queues sent to the local mail server and the SMS gateway stand-in (./start.sh).</summary>
public class RadiologyReportingTests
{
    /// <summary>
    /// Today in the dd/MM/yyyy form the pages take.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");
    /// <summary>
    /// Page paths relative to the site root, used with CallAsync and CallRawAsync.
    /// </summary>
    private const string Arrive = "Navigation/RadiologyWorking/RadiologyModilityArrive.aspx", Workload = "Navigation/RadiologyWorking/RadiologyWorkload.aspx",
        Reporting = "Navigation/RadiologyWorking/RadiologyReporting.aspx", Pathology = "Navigation/Reporting/PathologyReporting.aspx",
        Email = "Navigation/Reporting/EmailReporting.aspx", Sms = "Navigation/Reporting/SMSReporting.aspx";

    /// <summary>A user on a centre of its own (settings on for it by user, when given) with a patient and a bill.</summary>
    private static async Task<(Site Site, int Bill)> DeskAsync(string name, params string[] settings)
    {
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
        // Without settings the user is type 0. With settings it is type 1, and
        // Db.GrantPagesAndSettings grants it pages and those settings.
        var user = Db.CreateUser(name, centre, userType: settings.Length == 0 ? 0 : 1);
        if (settings.Length > 0)
            Db.GrantPagesAndSettings(user, settings);
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", centre));
        // The mobile number is "9" followed by nine digits from the name's hash; a remainder of
        // 123 gives "9000000123". string.GetHashCode varies between .NET processes, so tests read
        // the number back with Mobile rather than computing it.
        var patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, Mobile, EmailID) values (@n, @p, @m, @e) returning PatientID",
            ("n", name), ("p", name + " patient"), ("m", "9" + Math.Abs(name.GetHashCode() % 1000000000).ToString("D9")), ("e", name + "@patients.example"));
        Db.Scalar("insert into Patient_PatientRecord (PID, CentreID, AgeYear) values (@p, @c, 40)", ("p", patient), ("c", centre));
        // The bill is opened today for 500, which the receipt tests pay in full.
        var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillOpenDate, NetAmount, BillAmount, CentreID) values (@p, @no, @d, 500, 500, @c) returning BillID",
            ("p", patient), ("d", DateTime.Today), ("no", name + "-1"), ("c", centre));
        return (await Site.SignedInAsync(name), bill);
    }

    /// <summary>A test line of the bill with its received sample and a result in the given status.</summary>
    private static void Result(int bill, string value, string status)
    {
        // The test code "RR-" plus the bill ID keeps each bill's test distinct. A status of "V"
        // makes the bill show on pathology reporting, and "C" keeps it off.
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName) values (@c, @c) returning TestID", ("c", "RR-" + bill));
        var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, ItemID) values (@b, @t) returning OrderID", ("b", bill), ("t", test));
        Db.Scalar("insert into Labourtary_SampleCollection (OrderID, BillID, Received) values (@o, @b, true)", ("o", order), ("b", bill));
        Db.Scalar("insert into Labourtary_PathologyReporting (BillID, OrderID, TestResult, ResultStatus) values (@b, @o, @v, @s)", ("b", bill), ("o", order), ("v", value), ("s", status));
    }

    /// <summary>
    /// Reads the patient's mobile through the bill's RefID.
    /// </summary>
    private static string Mobile(int bill) => (string)Db.Scalar("select p.Mobile from Patient_PatientDetail p join Bill_BillDetail b on b.RefID = p.PatientID where b.BillID = @b", ("b", bill));

    internal static string RunDir
    {
        // Walks up from the test binaries until it finds the folder holding start.sh, and returns
        // ".run" beside that file.
        get
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "start.sh"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, ".run");
        }
    }

    [Fact]
    public async Task RadiologyOrderArrivesIsReportedValidatedAndPrinted()
    {
        var (site, bill) = await DeskAsync("radio.report");
        // The test's ReportType is RADIO and its help text gives one report template.
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, ReportType) values ('XR16', 'X-Ray Chest', 'RADIO') returning TestID");
        var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, ItemID, OrderNo) values (@b, @t, 1) returning OrderID", ("b", bill), ("t", test));
        Db.Scalar("insert into LabMaster_TestItemHelp (TestID, HelpText, Helphtml) values (@t, 'Normal chest', '<p>Lungs clear.</p>')", ("t", test));
        await site.OpenAsync("Modality Arrive");
        // Before arrival, the order's row has RRID 0 and Arrived false.
        var waiting = (await site.CallAsync(Arrive, "GetModilityReceivedDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "radio.report" }))[0];
        Assert.Equal((0, order, false), (waiting.GetProperty("RRID").GetInt32(), waiting.GetProperty("OrderID").GetInt32(), waiting.GetProperty("Arrived").GetBoolean()));
        var number = (await site.CallAsync(Arrive, "GetModilityDetail", new { ID = "0", OrderID = order.ToString() })).GetProperty("ModilityNo").GetString();
        Assert.StartsWith("MOD-", number);
        // Each call with ID "0" generates a new number, so the second one differs from the first.
        Assert.NotEqual(number, (await site.CallAsync(Arrive, "GetModilityDetail", new { ID = "0", OrderID = order.ToString() })).GetProperty("ModilityNo").GetString());
        var arrival = new { BillID = bill, RRID = 0, OrderID = order, ModilityNo = number, Arrived = true, Rejected = false, RejectedDetail = "", RejectedBy = 0 };
        // Saving with RRID 0 creates the reporting row that the workload lists.
        await site.CallAsync(Arrive, "SaveModilityCollect", new { obj = arrival, Action = "", DID = 0, DID1 = 0, DID2 = 0, DID3 = 0 });

        await site.OpenAsync("Radiology Workload");
        var row = (await site.CallAsync(Workload, "GetWorkloadDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "radio.report" }))[0];
        var rrid = row.GetProperty("RRID").GetInt32();
        // Before reporting, the result status is "B".
        Assert.Equal((number, "B"), (row.GetProperty("ModilityNo").GetString(), row.GetProperty("ResultStatus").GetString()));
        var link = (await site.CallAsync(Workload, "ShowDetail", new { OrderID = order, RRID = rrid })).GetString();
        Assert.StartsWith("RadiologyReporting.aspx?Navigation=", link);
        // The reporting page is fetched before GetStructure, which is called without arguments.
        Assert.Contains("Radiology Reporting", await site.GetTextAsync("Navigation/RadiologyWorking/" + link));

        Assert.Equal("X-Ray Chest", (await site.CallAsync(Reporting, "GetStructure")).GetProperty("TestName").GetString());
        // The template combo lists the test's help entries. HeadDetailID is passed to
        // GetHelpDetail, which returns the HTML in MessageName.
        var template = (await site.CallAsync(Reporting, "BindComboBox", new { BindFor = "ddltemplate", Code = test.ToString() }))[0];
        Assert.Equal("Normal chest", template.GetProperty("HeadDetailName").GetString());
        var html = (await site.CallAsync(Reporting, "GetHelpDetail", new { HelpID = template.GetProperty("HeadDetailID").GetInt32() })).GetProperty("MessageName").GetString();
        // The result status codes of head RRS are B, C and D; they are sorted before comparing.
        Assert.Equal(["B", "C", "D"], (await site.CallAsync(Reporting, "BindComboBox", new { BindFor = "ddlresultstatus", Code = "RRS" })).EnumerateArray().Select(h => h.GetProperty("HeadDetailCode").GetString()).Order());
        // The report is saved with status C, and GetStructure then returns the same HTML.
        await site.CallAsync(Reporting, "SaveReporting", new { OrderID = order.ToString(), ID = rrid.ToString(), ReportResult = html, Code = "S", Status = "C" });
        var saved = await site.CallAsync(Reporting, "GetStructure");
        Assert.Equal((html, "C"), (saved.GetProperty("Result").GetString(), saved.GetProperty("ResultStatus").GetString()));

        // Validation sets the status to V and VerifiedStatus to true.
        await site.CallAsync(Workload, "validateOrder", new { ID = order, Validate = true });
        row = (await site.CallAsync(Workload, "GetWorkloadDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "radio.report" }))[0];
        Assert.Equal(("V", true), (row.GetProperty("ResultStatus").GetString(), row.GetProperty("VerifiedStatus").GetBoolean()));
        // The print returns HTML text containing the report and the patient's name.
        var print = (await site.CallAsync(Workload, "PrintRadiologyBillByReport", new { ID = order })).GetString();
        Assert.Contains("<p>Lungs clear.</p>", print);
        Assert.Contains("radio.report patient", print);

        // Deleting the result empties Result and returns the status to "B". After that the print
        // returns "".
        await site.CallAsync(Reporting, "DeleteResult", new { ID = rrid, OrderID = order });
        Assert.Equal(("", "B"), ((string)Db.Scalar("select Result from Labourtary_RadiologyReporting where RRID = @r", ("r", rrid)),
            (string)Db.Scalar("select ResultStatus from Labourtary_RadiologyReporting where RRID = @r", ("r", rrid))));
        Assert.Equal("", (await site.CallAsync(Workload, "PrintRadiologyBillByReport", new { ID = order })).GetString());
    }

    [Fact]
    public async Task RejectedArrivalStaysOffTheWorklistAndPagesNeedASession()
    {
        var (site, bill) = await DeskAsync("radio.reject");
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName, ReportType) values ('US16', 'Ultrasound', 'Radiology') returning TestID");
        var order = (int)Db.Scalar("insert into Bill_OrderDetail (BillID, ItemID, OrderNo) values (@b, @t, 1) returning OrderID", ("b", bill), ("t", test));
        await site.OpenAsync("Modality Arrive");
        // A dictionary is used so that RRID and the reason can be changed between the two saves.
        var arrival = new Dictionary<string, object> { ["BillID"] = bill, ["RRID"] = 0, ["OrderID"] = order, ["ModilityNo"] = "MOD-X", ["Arrived"] = true, ["Rejected"] = false, ["RejectedDetail"] = "" };
        await site.CallAsync(Arrive, "SaveModilityCollect", new { obj = arrival, Action = "", DID = 0, DID1 = 0, DID2 = 0, DID3 = 0 });
        // The rejecting save must carry the RRID that the first save created, read from the
        // database.
        arrival["RRID"] = (int)Db.Scalar("select RRID from Labourtary_RadiologyReporting where OrderID = @o", ("o", order));
        arrival["RejectedDetail"] = "Patient left";
        await site.CallAsync(Arrive, "SaveModilityCollect", new { obj = arrival, Action = "R", DID = 0, DID1 = 0, DID2 = 0, DID3 = 0 });
        var listed = (await site.CallAsync(Arrive, "GetModilityReceivedDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "radio.reject" }))[0];
        // RejectedAt equals "radio.reject", the name of both the user and the centre. The rejected
        // order is not on the workload.
        Assert.Equal((true, "Patient left", "radio.reject"), (listed.GetProperty("Rejected").GetBoolean(), listed.GetProperty("RejectedDetail").GetString(), listed.GetProperty("RejectedAt").GetString()));
        Assert.Equal(0, (await site.CallAsync(Workload, "GetWorkloadDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "radio.reject" })).GetArrayLength());

        // A new Site without a session must get 403 from each method. Pairing the method name with
        // the status shows which one failed.
        using var anonymous = new Site();
        var dates = new { FromDate = Today, ToDate = Today, PatientFilter = "" };
        foreach (var (page, method, args) in new (string, string, object)[] { (Arrive, "GetModilityReceivedDetail", dates), (Workload, "GetWorkloadDetail", dates),
                     (Pathology, "GetPathologyDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "", CentreID = 0 }), (Sms, "GetSMSDetail", null) })
            Assert.Equal((method, 403), (method, (int)(await anonymous.CallRawAsync(page, method, args)).StatusCode));
    }

    [Fact]
    public async Task ValidatedBillPdfIsQueuedAndMailedWithTheAttachment()
    {
        var (site, bill) = await DeskAsync("report.mail", "EMAIL");
        Db.Scalar("update Email_EmailSetting set SMTP = @h, Port = 587 where IsDefault and Active and not Deleted", ("h", "127.0.0.1"));
        Result(bill, "5.4", "V");
        var other = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, EmailID) values ('report.other', 'report.other patient', 'report.other@patients.example') returning PatientID");
        // A second bill for another patient, on the same centre and date, also gets a validated
        // result.
        var second = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillOpenDate, CentreID) select @p, 'report.other-1', BillOpenDate, CentreID from Bill_BillDetail where BillID = @b returning BillID", ("p", other), ("b", bill));
        Result(second, "6.1", "V");
        // This user sees no bill: its only bill has status C, and the other bills are on centres
        // it has no permission for.
        var pending = await DeskAsync("report.pending");
        Result(pending.Bill, "1.0", "C");
        Assert.Equal(0, (await pending.Site.CallAsync(Pathology, "GetPathologyDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "", CentreID = 0 })).GetArrayLength());

        await site.OpenAsync("Report Dispatch");
        Assert.Equal(bill, (await site.CallAsync("Navigation/Reporting/ReportDispath.aspx", "GetPathologyDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "report.mail", CentreID = 0 }))[0].GetProperty("BillID").GetInt32());
        // The centre combo gives "choose" followed by the user's one centre.
        Assert.Equal(["choose", "report.mail"], (await site.CallAsync("Navigation/Reporting/ReportDispath.aspx", "BindComboBox", new { BindFor = "ddlcentre", Code = "" })).EnumerateArray().Select(c => c.GetProperty("CentreName").GetString()));
        await site.OpenAsync("Pathology Reporting");
        var bills = await site.CallAsync(Pathology, "GetPathologyDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "", CentreID = 0 });
        // Both validated bills on the centre are listed.
        Assert.Equal([bill, second], bills.EnumerateArray().Select(b => b.GetProperty("BillID").GetInt32()).Order());
        Assert.Contains("Report_PathologyReporting", await site.GetTextAsync((await site.CallAsync(Pathology, "PrintPathologyBillByReport", new { ID = bill })).GetString().TrimStart('/')));
        // Ticks each bill. The list that comes back marks that bill's ReportingStatus true.
        foreach (var ticked in new[] { bill, second })
            Assert.True((await site.CallAsync(Pathology, "PathologyReportingStatus", new { Status = true, ID = ticked })).EnumerateArray().Single(b => b.GetProperty("BillID").GetInt32() == ticked).GetProperty("ReportingStatus").GetBoolean());
        // EmailSent queues mail for the ticked bills. Each row's Attatchment is a file path, read
        // as Latin1 and searched for the patient's name.
        Assert.Equal("", (await site.CallAsync(Pathology, "EmailSent", new { status = true })).GetString());
        var esid = (int)Db.Scalar("select ESID from Email_SendMailDetail where EmailID = 'report.mail@patients.example'");
        foreach (var (to, patient) in new[] { ("report.mail", "report.mail patient"), ("report.other", "report.other patient") })
            Assert.Contains("| " + patient + " |", File.ReadAllText((string)Db.Scalar("select Attatchment from Email_SendMailDetail where EmailID = @e", ("e", to + "@patients.example")), System.Text.Encoding.Latin1));

        await site.OpenAsync("Email Reporting");
        Assert.Contains(esid, (await site.CallAsync(Email, "GetEmailDetail")).EnumerateArray().Select(e => e.GetProperty("ESID").GetInt32()));
        // Sends queued mail until this row's EmailStatus is true or the method returns "". The
        // loop has no body.
        while (!(bool)Db.Scalar("select EmailStatus from Email_SendMailDetail where ESID = @e", ("e", esid)) && (await site.CallAsync(Email, "SendMaildetail")).GetString() != "") { }
        Assert.True((bool)Db.Scalar("select EmailStatus from Email_SendMailDetail where ESID = @e", ("e", esid)));
        // Exactly one delivered file must contain this address.
        var mail = Directory.GetFiles(Path.Combine(RunDir, "mail", "box", "new")).Select(File.ReadAllText).Single(m => m.Contains("report.mail@patients.example"));
        Assert.Contains("Subject: Pathology Report", mail);
        // The attachment is named with the bill ID, an underscore and digits, and ".pdf"; the
        // header is matched without regard to case.
        Assert.Matches("(?i)content-type: application/pdf; name=" + bill + "_\\d+\\.pdf", mail);
        Assert.Contains("JVBERi0", mail);
    }

    [Fact]
    public async Task QueuedMailWithoutAttachmentIsSent()
    {
        // The mail setting is changed before the desk is made and the receipt queues its mail.
        Db.Scalar("update Email_EmailSetting set SMTP = @h, Port = 587 where IsDefault and Active and not Deleted", ("h", "127.0.0.1"));
        var (site, bill) = await DeskAsync("receipt.mail", "SMAILP", "EMAIL");
        await site.OpenAsync("Receipt");
        var receipt = new { BillID = bill, PayableAmount = 500, PaidAmount = 500, CashAmount = 500, ReceiptType = "Receipt", ReceiptNo = "receipt.mail", ReceiptDate = Today,
            Paymode = 5000, IsCash = true, CardDate = Today, ChequeDate = Today, EwalletDate = Today, Remark = "" };
        // Saving a receipt with SMAILP on queues a mail with an empty Attatchment.
        await site.CallAsync("Navigation/Billing/LabourtaryReceipt.aspx", "SaveReceipt", new { robj = receipt });
        var esid = (int)Db.Scalar("select ESID from Email_SendMailDetail where EmailID = 'receipt.mail@patients.example' and Attatchment = ''");
        await site.OpenAsync("Email Reporting");
        while (!(bool)Db.Scalar("select EmailStatus from Email_SendMailDetail where ESID = @e", ("e", esid)) && (await site.CallAsync(Email, "SendMaildetail")).GetString() != "") { }
        // The mail must be sent with EmailFailCount still 0.
        Assert.Equal((true, 0), ((bool)Db.Scalar("select EmailStatus from Email_SendMailDetail where ESID = @e", ("e", esid)), (int)Db.Scalar("select EmailFailCount from Email_SendMailDetail where ESID = @e", ("e", esid))));
        Assert.Contains(Directory.GetFiles(Path.Combine(RunDir, "mail", "box", "new")).Select(File.ReadAllText), m => m.Contains("To: receipt.mail@patients.example"));
    }

    [Fact]
    public async Task ReceiptSmsIsSentWithTheTemplateTextOnlyWhenSmsIsOn()
    {
        // The template's @PatientName and @BillNo are filled in: for the desk "sms.on" they become
        // "sms.on patient" and "sms.on-1".
        Db.Scalar("insert into Master_MessageTemplate (MessageType, ToMessage, TemplateHead, TemplateDetail) values ('SMS', 'Patient', 'Receipt', 'Dear @PatientName, payment received for bill @BillNo.')");
        // Points the default SMS setting at the local endpoint. "ACCEPTED" is the success code.
        Db.Scalar("update SMS_SMSSetting set URL = @u, SuccessCode = 'ACCEPTED' where IsDefault and Active and not Deleted", ("u", "http://127.0.0.1:8091/send?"));
        // Makes a desk with the given settings and saves a receipt. It finds the queued SMS by the
        // patient's mobile and checks its text, then sends until SuccessCount plus FailCount is
        // above 0 or the method returns "".
        async Task<(Site Site, int Ssid, string Mobile)> QueuedAsync(string name, params string[] settings)
        {
            var (site, bill) = await DeskAsync(name, settings);
            await site.OpenAsync("Receipt");
            var receipt = new { BillID = bill, PayableAmount = 500, PaidAmount = 500, CashAmount = 500, ReceiptType = "Receipt", ReceiptNo = name, ReceiptDate = Today,
                Paymode = 5000, IsCash = true, CardDate = Today, ChequeDate = Today, EwalletDate = Today, Remark = "" };
            await site.CallAsync("Navigation/Billing/LabourtaryReceipt.aspx", "SaveReceipt", new { robj = receipt });
            var mobile = Mobile(bill);
            var ssid = (int)Db.Scalar("select SSID from SMS_SendMessageDetail where Mobile = @m", ("m", mobile));
            Assert.Equal($"Dear {name} patient, payment received for bill {name}-1.", (string)Db.Scalar("select Message from SMS_SendMessageDetail where SSID = @s", ("s", ssid)));
            await site.OpenAsync("SMS Reporting");
            while ((int)Db.Scalar("select SuccessCount + FailCount from SMS_SendMessageDetail where SSID = @s", ("s", ssid)) == 0
                   && (await site.CallAsync(Sms, "SendSMSdetail")).GetString() != "") { }
            return (site, ssid, mobile);
        }
        using var http = new HttpClient();
        // Reads every message the endpoint received and keeps those sent to the given number.
        async Task<List<JsonElement>> SentAsync(string to) => JsonDocument.Parse(await http.GetStringAsync("http://127.0.0.1:8091/messages")).RootElement
            .EnumerateArray().Where(m => m.GetProperty("to").GetString() == to).ToList();

        // With SMS granted, the row is marked sent and exactly one message with the template text
        // reaches the endpoint.
        var on = await QueuedAsync("sms.on", "SSMSP", "SMS");
        Assert.True((bool)Db.Scalar("select SMSStatus from SMS_SendMessageDetail where SSID = @s", ("s", on.Ssid)));
        Assert.Equal("Dear sms.on patient, payment received for bill sms.on-1.", Assert.Single(await SentAsync(on.Mobile)).GetProperty("text").GetString());
        Assert.Contains(on.Ssid, (await on.Site.CallAsync(Sms, "GetSMSDetail")).EnumerateArray().Select(s => s.GetProperty("SSID").GetInt32()));

        // Without SMS, the row stays unsent with FailCount 1, and nothing reaches the endpoint.
        var off = await QueuedAsync("sms.off", "SSMSP");
        Assert.Equal((false, 1), ((bool)Db.Scalar("select SMSStatus from SMS_SendMessageDetail where SSID = @s", ("s", off.Ssid)),
            (int)Db.Scalar("select FailCount from SMS_SendMessageDetail where SSID = @s", ("s", off.Ssid))));
        Assert.Empty(await SentAsync(off.Mobile));
    }
}
