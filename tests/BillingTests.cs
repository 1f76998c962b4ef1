/*
 * Drives the billing, wallet and MIS pages of the running site through their page methods and
 * checks both the JSON they return and the text of the PDFs their print URLs lead to. Each test
 * opens a Desk, which seeds a centre, a user allowed on it and a patient with one visit there,
 * then signs that user in; bills are then seeded straight into the database with Desk.Bill or raw
 * inserts. Page methods are reached through Desk.Call, and the request bodies for receipts,
 * refunds, vouchers and wallet entries come from Payment, which lays the test's fields over a
 * shared set of defaults. Desk.Pdf follows a print URL and turns the PDF bytes into text that can
 * be searched, and Names flattens one field of a returned list so a whole list can be compared as
 * a single string.
 */
using System.Text;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Bills, receipts, refunds, vouchers, the patient wallet, MIS, and their prints through
/// OutputDisplay.aspx (the Crystal stand-in's PDF).</summary>
public class BillingTests
{
    /// <summary>
    /// Dates go to the page methods in dd/MM/yyyy form, and lists and PDFs are expected to print
    /// them back the same way, so every date assertion in this class compares against this string.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

    /// <summary>A user on a centre of its own with a patient (one visit there), signed in.</summary>
    private sealed class Desk : IDisposable
    {
        /// <summary>
        /// Name is used as the centre code and name, the user name and the patient UHID, which is
        /// why PDF rows below show it in several columns; Centre and Patient hold the ids returned
        /// by the seeding inserts.
        /// </summary>
        public Site Site;
        public int Centre, Patient;
        public string Name;

        /// <param name="settings">settings turned on for the user (rights by user: userType 1, every page)</param>
        public static async Task<Desk> OpenAsync(string name, params string[] settings)
        {
            var desk = new Desk { Name = name };
            desk.Centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
            // When no setting is asked for, the user gets userType 0 and no grants, so only tests
            // that pass settings, such as PBP or the two wallet message settings, go through the
            // per-user rights.
            var user = Db.CreateUser(name, desk.Centre, userType: settings.Length == 0 ? 0 : 1);
            if (settings.Length > 0)
                Db.GrantPagesAndSettings(user, settings);
            // Links the user to the new centre; the centre combo boxes in the voucher and MIS
            // tests are expected to list this centre by its name.
            Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", desk.Centre));
            // The patient's name is the desk name plus " patient", so a PatientFilter such as
            // "print" and the PDF rows expect both the UHID form and the name form.
            desk.Patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, Mobile) values (@n, @p, '9000000011') returning PatientID", ("n", name), ("p", name + " patient"));
            // One visit record places the patient at the desk's centre, and the wallet test
            // expects this centre back as the patient's CentreID.
            Db.Scalar("insert into Patient_PatientRecord (PID, CentreID) values (@p, @c)", ("p", desk.Patient), ("c", desk.Centre));
            // Signing in comes last, once the centre, permission and patient rows exist.
            desk.Site = await Site.SignedInAsync(name);
            return desk;
        }

        /// <summary>
        /// Seeds a bill dated today with NetAmount and BillAmount both set to net, so
        /// Today-to-Today filters find it; a receipt is added only when paid is above zero. For
        /// example, Bill("x", 500, 700) stores a 500 bill with a 700 receipt, leaving 200 paid
        /// over.
        /// </summary>
        public int Bill(string no, decimal net, decimal paid = 0)
        {
            var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillOpenDate, NetAmount, BillAmount, CentreID) values (@p, @no, @d, @net, @net, @c) returning BillID",
                ("p", Patient), ("d", DateTime.Today), ("no", no), ("net", net), ("c", Centre));
            // The receipt's number is the bill number with "-R" added and its payable amount is
            // the full net; the MIS receipt register row below expects that "-R" number.
            if (paid > 0)
                Db.Scalar("insert into Bill_ReceiptDetail (BillID, PayableAmount, PaidAmount, ReceiptNo, ReceiptDate) values (@b, @net, @paid, @no, @d)", ("b", bill), ("d", DateTime.Today), ("net", net), ("paid", paid), ("no", no + "-R"));
            return bill;
        }

        /// <summary>
        /// Page paths are given relative to Navigation/, so "Billing/LabourtaryBill.aspx" is posted
        /// as Navigation/Billing/LabourtaryBill.aspx.
        /// </summary>
        public Task<JsonElement> Call(string page, string method, object args = null) => Site.CallAsync("Navigation/" + page, method, args);

        /// <summary>Opens the print's OutputDisplay URL and gives back the PDF's text.</summary>
        public async Task<string> Pdf(JsonElement url)
        {
            // A print page method is expected to return a root-relative OutputDisplay URL that
            // carries a NavigationID; the leading slash is dropped before the request because the
            // client resolves paths against its own root.
            Assert.StartsWith("/Navigation/Output/OutputDisplay.aspx?@NavigationID=", url.GetString());
            var response = await Site.GetAsync(url.GetString().TrimStart('/'));
            Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
            // Latin1 maps each byte to exactly one character, so the binary parts of the PDF
            // cannot break decoding and plain text shown with the Tj operator can be found with
            // Contains.
            return Encoding.Latin1.GetString(await response.Content.ReadAsByteArrayAsync());
        }

        public void Dispose() => Site.Dispose();
    }

    /// <summary>
    /// Builds a payment body: the defaults cover paymode, cash flag, card, cheque and e-wallet
    /// dates and an empty remark, and each public property of the anonymous object is then copied
    /// in.
    /// </summary>
    private static object Payment(object fields)
    {
        var payment = new Dictionary<string, object>
        {
            ["Paymode"] = 5000, ["IsCash"] = true, ["CardDate"] = Today, ["ChequeDate"] = Today, ["EwalletDate"] = Today, ["Remark"] = ""
        };
        // Copied properties are written after the defaults, so a field given by the test replaces
        // a default of the same name, such as ReceiptDate, while any other property is simply
        // added.
        foreach (var p in fields.GetType().GetProperties()) payment[p.Name] = p.GetValue(fields);
        return payment;
    }

    /// <summary>
    /// Joins one field of every list element with single spaces; an empty array gives "", which is
    /// how the tests assert that nothing was listed, and Assert.Contains on the result is a
    /// substring check.
    /// </summary>
    private static string Names(JsonElement list, string field) => string.Join(" ", list.EnumerateArray().Select(e => e.GetProperty(field).ToString()));

    [Fact]
    public async Task BillListAndPrintShowTheBillWithItsLines()
    {
        using var desk = await Desk.OpenAsync("bill.print");
        var bill = desk.Bill("bill.print-1", 750);
        // An order line for item 77 is added so the print is expected to carry a detail row after
        // the bill header.
        Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, ItemRate, ItemNetAmount) values (@b, 1, 77, 750, 750)", ("b", bill));
        await desk.Site.OpenAsync("Laboratory Bill");
        // The PatientFilter "print" is part of this desk's UHID and patient name, so the list is
        // expected to return only this desk's bill.
        var list = await desk.Call("Billing/LabourtaryBill.aspx", "GetBillDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "print" });
        Assert.Equal(("bill.print-1", "B", "750.00"), (Names(list, "BillNo"), list[0].GetProperty("Status").GetString(), list[0].GetProperty("NetAmount").GetString()));

        // An ID of 0 matches no bill, and the page method is expected to answer the plain string
        // "Error" instead of a print URL.
        Assert.Equal("Error", (await desk.Call("Billing/LabourtaryBill.aspx", "PrintPathologyBill", new { ID = 0 })).GetString());
        var pdf = await desk.Pdf(await desk.Call("Billing/LabourtaryBill.aspx", "PrintPathologyBill", new { ID = bill }));
        Assert.StartsWith("%PDF-", pdf);
        // The expected texts are the report file name, the bill number with its date, the patient
        // name, then a header row and an order row in the column order the print lays out.
        foreach (var text in new[] { "(SUBRPT_Bill.rpt) Tj", "bill.print-1 | " + Today, "bill.print patient", "9000000011 | bill.print |  | 750.00 | 0.00 | 750.00", "1 | 77 | 750.00 | 1.00 | 0.00 | 750.00" })
            Assert.Contains(text, pdf);
    }

    [Fact]
    public async Task BillListLeavesOutBillsWithABalanceWhenSettingPBPIsOn()
    {
        using var desk = await Desk.OpenAsync("bill.pbp", "PBP");
        // The due bill is 300 with 100 paid, so 200 is still owed, while the other is paid in
        // full; with PBP granted, only the fully paid bill is expected in the list.
        desk.Bill("bill.pbp-due", 300, 100);
        desk.Bill("bill.pbp-paid", 300, 300);
        var list = await desk.Call("Billing/LabourtaryBill.aspx", "GetBillDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "" });
        Assert.Equal("bill.pbp-paid", Names(list, "BillNo"));
    }

    [Fact]
    public async Task ReceiptLowersTheBalanceAndIsListedAndPrinted()
    {
        using var desk = await Desk.OpenAsync("bill.receipt");
        var bill = desk.Bill("bill.receipt-1", 500);
        await desk.Site.OpenAsync("Receipt");
        Assert.Equal("bill.receipt-1", Names(await desk.Call("Billing/LabourtaryReceipt.aspx", "GetBillDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "" }), "BillNo"));
        // With no receipt yet, GetPaymentDetail is expected to give the whole 500 as NetAmount,
        // which here means the amount still owed.
        Assert.Equal("500.00", (await desk.Call("Billing/LabourtaryReceipt.aspx", "GetPaymentDetail", new { ID = bill })).GetProperty("NetAmount").GetString());

        // Paying 200 of the 500 should leave 300 owed, which the next GetPaymentDetail call
        // checks.
        var receipt = Payment(new { BillID = bill, PayableAmount = 500, PaidAmount = 200, CashAmount = 200, ReceiptType = "Receipt", ReceiptNo = "RC-501", ReceiptDate = Today });
        Assert.Equal("Save Done", (await desk.Call("Billing/LabourtaryReceipt.aspx", "SaveReceipt", new { robj = receipt })).GetProperty("MessageName").GetString());
        Assert.Equal("300.00", (await desk.Call("Billing/LabourtaryReceipt.aspx", "GetPaymentDetail", new { ID = bill })).GetProperty("NetAmount").GetString());
        var receipts = await desk.Call("Billing/LabourtaryReceipt.aspx", "BindReceiptDetail", new { BillID = bill });
        Assert.Equal(("RC-501", 200m), (Names(receipts, "ReceiptNo"), receipts[0].GetProperty("PaidAmount").GetDecimal()));

        // ReceiptDate is sent in yyyy-MM-dd form instead of dd/MM/yyyy; the save is expected to
        // come back with MessageID 0 and an empty message, and the balance must stay at 300,
        // showing nothing was stored.
        var badDate = Payment(new { BillID = bill, PaidAmount = 100, ReceiptType = "Receipt", ReceiptDate = "2026-12-14" });
        var refused = await desk.Call("Billing/LabourtaryReceipt.aspx", "SaveReceipt", new { robj = badDate });
        Assert.Equal((0, ""), (refused.GetProperty("MessageID").GetInt32(), refused.GetProperty("MessageName").GetString()));
        Assert.Equal("300.00", (await desk.Call("Billing/LabourtaryReceipt.aspx", "GetPaymentDetail", new { ID = bill })).GetProperty("NetAmount").GetString());

        var receiptId = receipts[0].GetProperty("ReceiptID").GetInt32();
        var pdf = await desk.Pdf(await desk.Call("Billing/LabourtaryReceipt.aspx", "PrintPathologyReceipt", new { ID = receiptId }));
        Assert.Contains("(Report_Receipt.rpt) Tj", pdf);
        Assert.Contains("RC-501 | " + Today + " | Receipt | bill.receipt-1", pdf);

        await desk.Site.OpenAsync("Payment Detail");
        // The register is queried with PaymentType "0", "Receipt" and "Refund"; the first two are
        // expected to show RC-501 and the refund filter nothing, and each tuple carries its type
        // so a failure shows which filter went wrong.
        foreach (var (type, expected) in new[] { ("0", "RC-501"), ("Receipt", "RC-501"), ("Refund", "") })
        {
            var register = await desk.Call("Billing/LabourtaryPaymentDetail.aspx", "GetPaymentDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "", PaymentType = type });
            Assert.Equal((type, expected), (type, Names(register, "ReceiptNo")));
        }
        Assert.Contains("RC-501", await desk.Pdf(await desk.Call("Billing/LabourtaryPaymentDetail.aspx", "PrintPathologyReceipt", new { ID = receiptId })));
    }

    [Fact]
    public async Task RefundPaysBackWhatWasPaidOver()
    {
        using var desk = await Desk.OpenAsync("bill.refund");
        // Bill 1 holds 700 paid against 500, which is 200 over; bill 2 holds 100 paid against 500,
        // which is not over, so only bill 1 is expected on the refund list.
        var bill = desk.Bill("bill.refund-1", 500, 700);
        desk.Bill("bill.refund-2", 500, 100);
        await desk.Site.OpenAsync("Refund");
        Assert.Equal("bill.refund-1", Names(await desk.Call("Billing/LabourtaryRefund.aspx", "GetBillDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "" }), "BillNo"));
        Assert.Equal("200.00", (await desk.Call("Billing/LabourtaryRefund.aspx", "GetPaymentDetail", new { ID = bill })).GetProperty("NetAmount").GetString());

        var refund = Payment(new { BillID = bill, PaidAmount = 200, CashAmount = 200, ReceiptType = "Refund", ReceiptNo = "RF-1", ReceiptDate = Today });
        Assert.Equal("Save Done", (await desk.Call("Billing/LabourtaryRefund.aspx", "SaveReceipt", new { robj = refund })).GetProperty("MessageName").GetString());
        // Refunding the 200 brings the overpaid amount to 0.00, and the bill is then expected to
        // drop off the refund list.
        Assert.Equal("0.00", (await desk.Call("Billing/LabourtaryRefund.aspx", "GetPaymentDetail", new { ID = bill })).GetProperty("NetAmount").GetString());
        Assert.Equal("", Names(await desk.Call("Billing/LabourtaryRefund.aspx", "GetBillDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "" }), "BillNo"));
        var refunds = await desk.Call("Billing/LabourtaryRefund.aspx", "BindRefundDetail", new { BillID = bill });
        Assert.Equal("RF-1", Names(refunds, "ReceiptNo"));

        var pdf = await desk.Pdf(await desk.Call("Billing/LabourtaryRefund.aspx", "PrintPathologyRefund", new { ID = refunds[0].GetProperty("ReceiptID").GetInt32() }));
        Assert.Contains("(Report_Refund.rpt) Tj", pdf);
        Assert.Contains("RF-1 | " + Today + " | Refund | bill.refund-1", pdf);
    }

    [Theory]
    [InlineData("Voucher", "Billing/VoucherDetail.aspx", "Credit", "Report_VoucherDetail.rpt")]
    [InlineData("Voucher Return", "Billing/VoucherReturnDetail.aspx", "Debit", "Report_VoucherReturnDetail.rpt")]
    public async Task VoucherIsSavedListedAndPrinted(string menu, string page, string type, string report)
    {
        // The centre name includes the voucher type, so each theory case gets its own centre, and
        // the saved voucher's CentreName can be asserted against desk.Name.
        using var desk = await Desk.OpenAsync("bill.voucher." + type);
        await desk.Site.OpenAsync(menu);
        var types = await desk.Call(page, "BindComboBox", new { BindFor = "ddlvouchertype", Code = "VOUCHERTYPE" });
        // The first entry of the voucher-type combo is expected to differ between the two pages,
        // while both must offer "Advance".
        Assert.Equal(type == "Credit" ? "Franchise Billing" : "choose", types[0].GetProperty("HeadDetailName").GetString());
        Assert.Contains("Advance", Names(types, "HeadDetailName"));
        Assert.Contains(desk.Name, Names(await desk.Call(page, "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName"));

        var voucherNo = "V-" + type;
        var voucher = Payment(new { CentreID = desk.Centre, RefCentreID = 1, VoucherDate = Today, VoucherTime = "10:30", VoucherTypeID = 5010, ApprovedBy = 1,
            VoucherNo = voucherNo, Narration = "centre " + type, PayableAmount = "900", PaidAmount = "900", CashAmount = "900", Active = true });
        Assert.Equal("Save Done", (await desk.Call(page, "SaveVoucher", new { robj = voucher })).GetProperty("MessageName").GetString());
        // Single fails when no voucher or more than one voucher carries this number, so the number
        // holds the type to keep the two cases apart.
        var saved = (await desk.Call(page, "GetVoucherDetail")).EnumerateArray().Single(v => v.GetProperty("VoucherNo").GetString() == voucherNo);
        Assert.Equal((desk.Name, "Advance", "900.00", Today, "10:30"), (saved.GetProperty("CentreName").GetString(), saved.GetProperty("VoucherType").GetString(),
            saved.GetProperty("PaidAmount").GetString(), saved.GetProperty("VoucherDate").GetString(), saved.GetProperty("VoucherTime").GetString()));

        var pdf = await desk.Pdf(await desk.Call(page, "PrintVoucherDetail", new { ID = saved.GetProperty("VoucherID").GetInt32() }));
        Assert.Contains("(" + report + ") Tj", pdf);
        // The print row is expected to show number, date, time, the Credit or Debit type, centre,
        // voucher type, narration and amount in that order.
        Assert.Contains(voucherNo + " | " + Today + " | 10:30 | " + type + " | " + desk.Name + " | Advance | centre " + type + " | 900.00", pdf);
    }

    [Fact]
    public async Task VoucherListsKeepCreditAndDebitApart()
    {
        using var desk = await Desk.OpenAsync("bill.voucherlists");
        // Rows are inserted directly: a Credit with RefID 0 and a Credit and a Debit with RefID 9,
        // to check how each list filters on type and RefID.
        foreach (var (type, refId, no) in new[] { ("Credit", 0, "VL-credit"), ("Credit", 9, "VL-booking-credit"), ("Debit", 9, "VL-booking-debit") })
            Db.Scalar("insert into Bill_VoucherDetail (Type, RefID, CentreID, VoucherNo) values (@t, @r, @c, @n)", ("t", type), ("r", refId), ("c", desk.Centre), ("n", no));
        await desk.Site.OpenAsync("Voucher");
        Assert.Contains("VL-credit", Names(await desk.Call("Billing/VoucherDetail.aspx", "GetVoucherDetail"), "VoucherNo"));
        // "VL-booking" is a substring of both RefID 9 numbers, so this single check covers the
        // booking credit and the booking debit.
        Assert.DoesNotContain("VL-booking", Names(await desk.Call("Billing/VoucherDetail.aspx", "GetVoucherDetail"), "VoucherNo"));
        var returns = Names(await desk.Call("Billing/VoucherReturnDetail.aspx", "GetVoucherDetail"), "VoucherNo");
        Assert.Contains("VL-booking-debit", returns);
        Assert.DoesNotContain("VL-credit", returns);
    }

    [Fact]
    public async Task WalletTopUpAndRefundMoveItsBalance()
    {
        // SMS and email templates are seeded for both wallet heads before the desk opens; each
        // template text is its head, its type and the @PatientName and @UHID placeholders, so each
        // sent message can be traced to one head and channel.
        foreach (var head in new[] { "DigitalCard", "DigitalCardReturn" })
            foreach (var type in new[] { "SMS", "Email" })
                Db.Scalar("insert into Master_MessageTemplate (MessageType, ToMessage, TemplateHead, TemplateDetail) values (@t, 'Patient', @h, @h || ' ' || @t || ' @PatientName @UHID')", ("t", type), ("h", head));
        // The desk grants the two message settings, and the patient gets an email address right
        // after, so both an SMS and an email are expected for every wallet entry.
        using var desk = await Desk.OpenAsync("bill.wallet", "SSMSP", "SMAILP");
        Db.Scalar("update Patient_PatientDetail set EmailID = 'bill.wallet@patients.example' where PatientID = @p", ("p", desk.Patient));
        await desk.Site.OpenAsync("Digital Card");
        var found = await desk.Call("DigitalCard/DigitalCardDetail.aspx", "SearchPatient", new { PatientDetail = "bill.wallet", Type = "1" });
        Assert.Contains("bill.wallet patient", found.ToString());
        var patient = await desk.Call("DigitalCard/DigitalCardDetail.aspx", "GetPatientByID", new { ID = desk.Patient });
        Assert.Equal(("bill.wallet", desk.Centre), (patient.GetProperty("UHID").GetString(), patient.GetProperty("CentreID").GetInt32()));

        var topUp = Payment(new { DCBID = 0, RefID = desk.Patient, BillID = 0, PaidType = "Credit", AdvanceNo = "ADV-1", PaidAmount = "1000", CashAmount = "1000",
            Narration = "top-up", DigitalDate = Today, DigitalTime = "09:15" });
        Assert.Equal("Save Done", (await desk.Call("DigitalCard/DigitalCardDetail.aspx", "SaveDigitalCard", new { dobj = topUp })).GetProperty("MessageName").GetString());
        var credits = await desk.Call("DigitalCard/DigitalCardDetail.aspx", "GetDigitalCardDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "bill.wallet" });
        Assert.Equal(("ADV-1", "1000.00"), (Names(credits, "AdvanceNo"), credits[0].GetProperty("PaidAmount").GetString()));
        // The 1000 top-up is expected to show as the wallet balance when it is read through the
        // receipt page as well.
        Assert.Equal("1000.00", (await desk.Call("Billing/LabourtaryReceipt.aspx", "GetDigitalCardBalance", new { ID = desk.Patient })).GetString());
        var pdf = await desk.Pdf(await desk.Call("DigitalCard/DigitalCardDetail.aspx", "PrintDigitalDetail", new { ID = credits[0].GetProperty("DCBID").GetInt32() }));
        Assert.Contains("(Report_DigitalCard.rpt) Tj", pdf);
        Assert.Contains("ADV-1 | " + Today + " | 09:15 | Credit | bill.wallet | bill.wallet patient | 9000000011 | 1000.00 | top-up | 1000.00", pdf);

        await desk.Site.OpenAsync("Digital Card Refund");
        var back = Payment(new { DCBID = 0, RefID = desk.Patient, BillID = 0, PaidType = "Debit", AdvanceNo = "RET-1", PaidAmount = "300", CashAmount = "300",
            Narration = "paid back", DigitalDate = Today, DigitalTime = "11:00" });
        Assert.Equal("Save Done", (await desk.Call("DigitalCard/DigitalCardRefund.aspx", "SaveDigitalCard", new { dobj = back })).GetProperty("MessageName").GetString());
        // The 300 paid back from the 1000 credit is expected to leave 700.00, and the refund print
        // is expected to end its row with that balance.
        Assert.Equal("700.00", (await desk.Call("DigitalCard/DigitalCardRefund.aspx", "GetPatientBalance", new { ID = desk.Patient })).GetString());
        var debits = await desk.Call("DigitalCard/DigitalCardRefund.aspx", "GetDigitalCardDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "" });
        Assert.Equal("RET-1", Names(debits, "AdvanceNo"));
        pdf = await desk.Pdf(await desk.Call("DigitalCard/DigitalCardRefund.aspx", "PrintDigitalDetail", new { ID = debits[0].GetProperty("DCBID").GetInt32() }));
        Assert.Contains("(Report_DigitalCardRefund.rpt) Tj", pdf);
        Assert.Contains("| 300.00 | paid back | 700.00", pdf);
        // Ordering by SSID and ESID puts the messages in insertion order, so the top-up message
        // comes before the return message, each with the placeholders filled from the patient's
        // name and UHID.
        Assert.Equal("9000000011 DigitalCard SMS bill.wallet patient bill.wallet|9000000011 DigitalCardReturn SMS bill.wallet patient bill.wallet",
            Db.Scalar("select string_agg(Mobile || ' ' || Message, '|' order by SSID) from SMS_SendMessageDetail where Message like 'DigitalCard%'"));
        Assert.Equal("bill.wallet@patients.example DigitalCard Email bill.wallet patient bill.wallet|bill.wallet@patients.example DigitalCardReturn Email bill.wallet patient bill.wallet",
            Db.Scalar("select string_agg(EmailID || ' ' || Subject, '|' order by ESID) from Email_SendMailDetail where Subject like 'DigitalCard%'"));
    }

    [Fact]
    public async Task MisReportRunsForTheChosenCentreAndOpensAsPdf()
    {
        using var desk = await Desk.OpenAsync("bill.mis");
        // The bill is 400 with 150 paid, so the bill register row below ends 400.00, 150.00 and
        // 250.00 still owed.
        desk.Bill("bill.mis-1", 400, 150);
        await desk.Site.OpenAsync("MIS Reporting");
        var reports = await desk.Call("MIS/MISReporting.aspx", "GetReportingDetail");
        Assert.Equal("Bill Register Receipt Register", Names(reports, "ButtonName"));
        Assert.Equal("choose " + desk.Name, Names(await desk.Call("MIS/MISReporting.aspx", "BindComboBox", new { BindFor = "ddlcentre", Code = "" }), "CentreName"));

        // Each button id is paired with the report file and row expected in its PDF; the receipt
        // row shows the "-R" number Desk.Bill gave the receipt.
        foreach (var (button, report, row) in new[] { (500, "Report_MISBillRegister.rpt", "bill.mis-1 | " + Today + " | bill.mis | bill.mis patient | bill.mis | 400.00 | 150.00 | 250.00"),
                                                      (501, "Report_MISReceiptRegister.rpt", "bill.mis-1-R | " + Today + " | Receipt | bill.mis-1") })
        {
            var url = await desk.Call("MIS/MISReporting.aspx", "MISReportingDetail", new { ID = button, CentreID = desk.Centre, UserID = 0, PatientCategoryID = 0, DoctorID = 0, FromDate = "", ToDate = "", ReceiptType = "Receipt" });
            // Unlike the other prints, the returned URL has no query string, so the GET that
            // follows must go through the same signed-in client to get this report, and Desk.Pdf
            // cannot be used because it asserts a NavigationID.
            Assert.Equal("/Navigation/Output/OutputDisplay.aspx", url.GetString());
            var response = await desk.Site.GetAsync("Navigation/Output/OutputDisplay.aspx");
            var pdf = Encoding.Latin1.GetString(await response.Content.ReadAsByteArrayAsync());
            Assert.Contains("(" + report + ") Tj", pdf);
            Assert.Contains(row, pdf);
        }
    }

    [Fact]
    public async Task ReportOutputNeedsAStaffSessionAndItsReportFile()
    {
        using var desk = await Desk.OpenAsync("bill.output");
        var bill = desk.Bill("bill.output-1", 100);
        await desk.Site.OpenAsync("Laboratory Bill");
        var url = (await desk.Call("Billing/LabourtaryBill.aspx", "PrintPathologyBill", new { ID = bill })).GetString().TrimStart('/');

        // A new client has no session, and redirects are off so the Location header can be read
        // instead of the page it points to.
        using var stranger = new Site(followRedirects: false);
        var away = await stranger.GetAsync(url);
        Assert.Equal("/Default.aspx", away.Headers.Location?.OriginalString);

        // Keeps the URL up to ProcedureName and puts in a different value, dropping anything that
        // followed it; if ProcedureName were missing, IndexOf would return -1 and the range would
        // throw.
        var tampered = await desk.Site.GetAsync(url[..url.IndexOf("&ProcedureName=")] + "&ProcedureName=AAAA");
        Assert.Equal("text/html", tampered.Content.Headers.ContentType?.MediaType);
        // With that value, OutputDisplay is expected to answer with an HTML page that shows the
        // error text in lblErrorMessage instead of a PDF.
        Assert.Contains("id=\"lblErrorMessage\">Object reference not set", await tampered.Content.ReadAsStringAsync());
    }
}
