/*
 * Drives the payroll pages end to end through Site calls. Pay heads (earnings and deductions) are
 * created first. An employee then gets a salary record and pay-head rows, attendance is recorded
 * against a month period, and slips are generated, searched and printed as PDF. Save and its two
 * wrappers only create new records and assert "Save Done", so edits are posted with CallAsync
 * directly because they answer "Modify Done". A period id must be looked up with Period before
 * attendance or slip generation can use it, and each test works only with the ids its own calls
 * return.
 */
using System.Net;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Pay heads, salary records, employee pay heads, attendance, slip generation, slip search and print.</summary>
public class PayrollTests
{
    /// <summary>
    /// Page paths passed to CallAsync. A method name can mean different lookups on different pages:
    /// GetPayrollHeadDetail filters by type id on Head but by employee id on Working.
    /// </summary>
    private const string Head = "Navigation/Payroll/PayrollHead.aspx", Salary = "Navigation/Payroll/PayrollEmployeeDetail.aspx",
        Working = "Navigation/Payroll/PayrollEmployeeWorking.aspx", Leave = "Navigation/Payroll/PayrollEmployeeLeave.aspx",
        Generation = "Navigation/Payroll/PayrollEmployeeWorkingGeneration.aspx", Slip = "Navigation/Payroll/PayrollEmployeeSlipReport.aspx";
    /// <summary>
    /// Type ids of the two pay-head kinds. The Head combo lists them as Earning then Deduction, and
    /// the same values filter GetPayrollHeadDetail on the Head page.
    /// </summary>
    private const int Earning = 600, Deduction = 601;

    /// <summary>
    /// GetProperty throws when the property is absent, so a missing field fails the test at once
    /// instead of comparing against null.
    /// </summary>
    private static string Text(JsonElement e, string name) => e.GetProperty(name).GetString();
    private static string Message(JsonElement e) => e.GetProperty("MessageName").GetString();

    /// <summary>
    /// Posts the record under the argument name "obj", asserts a fresh save and returns MessageID,
    /// the new record's id. A record whose id is already set answers "Modify Done" and would fail
    /// here.
    /// </summary>
    private static async Task<int> Save(Site site, string page, object obj)
    {
        var saved = await site.CallAsync(page, "Save", new { obj });
        Assert.Equal("Save Done", Message(saved));
        return saved.GetProperty("MessageID").GetInt32();
    }

    /// <summary>
    /// Creates an active head whose detail text is code + " head", e.g. "PS-ALW head", the text the
    /// slip test reads back. Amount and percentage go as strings and come back with two decimals,
    /// so "5.5" returns as "5.50".
    /// </summary>
    private static Task<int> SaveHead(Site site, string code, int type, string amount, string percentage) =>
        Save(site, Head, new { WHDID = 0, TypeID = type, WorkHeadCode = code, WorkHeadDetail = code + " head", Amount = amount, Percentage = percentage, Active = true });

    /// <summary>
    /// Only Present varies. The fixed counts (4 weekly off, 1 holiday, 1 sick leave, 3 absent) feed
    /// the paid-day sum the slip test expects.
    /// </summary>
    private static Task<int> SaveAttendance(Site site, int employee, int period, string present) =>
        Save(site, Leave, new { WDID = 0, EmployeeID = employee, SlipID = period, Present = present, WeeklyOff = "4", Holidays = "1", SickLeave = "1", Absent = "3", Active = true });

    /// <summary>
    /// Finds a month's HeadDetailID in the PMONTH list by its display name, month name plus the
    /// current year. Single throws if that name appears zero times or more than once.
    /// </summary>
    private static async Task<int> Period(Site site, string name)
    {
        var months = await site.CallAsync(Leave, "BindComboBox", new { BindFor = "ddlhead", Code = "PMONTH" });
        return months.EnumerateArray().Single(m => Text(m, "HeadDetailName") == name).GetProperty("HeadDetailID").GetInt32();
    }

    [Fact]
    public async Task PayHeadsAreSavedListedAndTheirCodesChecked()
    {
        var employee = Db.CreateUser("payroll.heads");
        using var site = await Site.SignedInAsync("payroll.heads");
        var types = await site.CallAsync(Head, "BindComboBox", new { BindFor = "ddlhead" });
        Assert.Equal("Earning|Deduction", string.Join("|", types.EnumerateArray().Select(t => Text(t, "HeadName"))));
        // CodeExist answers "" for a free code and "OK" for a taken one.
        Assert.Equal("", (await site.CallAsync(Head, "CodeExist", new { Code = "PH-HRA" })).GetString());

        var hra = await SaveHead(site, "PH-HRA", Earning, "2000", "0");
        var tax = await SaveHead(site, "PH-TAX", Deduction, "0", "5.5");
        Assert.Equal("OK", (await site.CallAsync(Head, "CodeExist", new { Code = "PH-HRA" })).GetString());
        Assert.Contains((await site.CallAsync(Head, "GetPayrollHeadDetail", new { ID = Earning })).EnumerateArray(), h => h.GetProperty("WHDID").GetInt32() == hra);
        var one = await site.CallAsync(Head, "GetPayrollHeadDetailByID", new { ID = tax });
        // Amount "0" and percentage "5.5" come back as "0.00" and "5.50".
        Assert.Equal(("PH-TAX", Deduction, "0.00", "5.50"), (Text(one, "WorkHeadCode"), one.GetProperty("TypeID").GetInt32(), Text(one, "Amount"), Text(one, "Percentage")));

        // Re-posting with the existing WHDID modifies in place and returns the same id, so this
        // goes through CallAsync rather than Save.
        var modified = await site.CallAsync(Head, "Save", new { obj = new { WHDID = tax, TypeID = Deduction, WorkHeadCode = "PH-TAX", WorkHeadDetail = "Income tax", Amount = "0", Percentage = "6", Active = true } });
        Assert.Equal(("Modify Done", tax), (Message(modified), modified.GetProperty("MessageID").GetInt32()));
        Assert.Equal("6.00", Text(await site.CallAsync(Head, "GetPayrollHeadDetailByID", new { ID = tax }), "Percentage"));

        // This employee pay-head row references the HRA head, which is what makes the delete below
        // refuse it.
        await Save(site, Working, new { EDID = 0, EmployeeID = employee, WDID = hra, Amount = "2000", Percentage = "0", Active = true });
        Assert.Equal("Head Used In Payroll Detail", Message(await site.CallAsync(Head, "DeletePayrollHeadByID", new { ID = hra })));
        // The tax head has no referencing row, so it is deleted, drops out of the Deduction
        // listing, and its code reads as free again.
        Assert.Equal("Work Done", Message(await site.CallAsync(Head, "DeletePayrollHeadByID", new { ID = tax })));
        Assert.DoesNotContain((await site.CallAsync(Head, "GetPayrollHeadDetail", new { ID = Deduction })).EnumerateArray(), h => h.GetProperty("WHDID").GetInt32() == tax);
        Assert.Equal("", (await site.CallAsync(Head, "CodeExist", new { Code = "PH-TAX" })).GetString());
    }

    [Fact]
    public async Task SalaryRecordIsSavedModifiedAndDeleted()
    {
        var employee = Db.CreateUser("payroll.salary");
        using var site = await Site.SignedInAsync("payroll.salary");
        var modes = await site.CallAsync(Salary, "BindComboBox", new { BindFor = "ddlhead" });
        Assert.Equal("choose|Cash|Bank Transfer|Cheque", string.Join("|", modes.EnumerateArray().Select(m => Text(m, "HeadDetailName"))));
        Assert.Contains((await site.CallAsync(Salary, "BindComboBox", new { BindFor = "ddlemployee" })).EnumerateArray(), u => u.GetProperty("UserID").GetInt32() == employee);

        // A dictionary rather than an anonymous object, so EDID and BasicSalary can be changed and
        // the same payload posted again as a modification.
        var record = new Dictionary<string, object> { ["EDID"] = 0, ["EmployeeID"] = employee, ["BasicSalary"] = "25000", ["PaymentModeID"] = 6001, ["PaymentMode"] = "Bank Transfer", ["BankName"] = "State Bank", ["AccountNo"] = "0042", ["Active"] = true };
        var edid = await Save(site, Salary, record);
        var listed = (await site.CallAsync(Salary, "GetEmployeeHeadDetail")).EnumerateArray().Single(e => e.GetProperty("EDID").GetInt32() == edid);
        // EmployeeName carries the login name, and the salary comes back with two decimals.
        Assert.Equal(("payroll.salary", "25000.00", "State Bank"), (Text(listed, "EmployeeName"), Text(listed, "BasicSalary"), Text(listed, "BankName")));

        record["EDID"] = edid; record["BasicSalary"] = "27000";
        Assert.Equal("Modify Done", Message(await site.CallAsync(Salary, "Save", new { obj = record })));
        // GetEmployeeDetailListByID is keyed by employee id, while GetEmployeeHeadByID is keyed by
        // the record id (EDID).
        Assert.Equal("27000.00", Text(await site.CallAsync(Salary, "GetEmployeeDetailListByID", new { ID = employee }), "BasicSalary"));
        Assert.Equal("0042", Text(await site.CallAsync(Salary, "GetEmployeeHeadByID", new { ID = edid }), "AccountNo"));

        Assert.Equal("Work Done", Message(await site.CallAsync(Salary, "DeleteEmployee", new { ID = edid })));
        // After deletion the lookup still returns an object, but with EDID 0 rather than an error.
        Assert.Equal(0, (await site.CallAsync(Salary, "GetEmployeeHeadByID", new { ID = edid })).GetProperty("EDID").GetInt32());
        Assert.DoesNotContain((await site.CallAsync(Salary, "GetEmployeeHeadDetail")).EnumerateArray(), e => e.GetProperty("EDID").GetInt32() == edid);
    }

    [Fact]
    public async Task GeneratedSlipFollowsTheDaysAndHeadsAndIsFoundAndPrinted()
    {
        var employee = Db.CreateUser("payroll.slip");
        using var site = await Site.SignedInAsync("payroll.slip");
        var allowance = await SaveHead(site, "PS-ALW", Earning, "3100", "0");
        var fund = await SaveHead(site, "PS-PF", Deduction, "0", "12");
        // Basic salary 30000 is the base the 12 percent deduction head is taken from.
        await Save(site, Salary, new { EDID = 0, EmployeeID = employee, BasicSalary = "30000", PaymentModeID = 6000, PaymentMode = "Cash", BankName = "", AccountNo = "", Active = true });
        var allowanceRow = await Save(site, Working, new { EDID = 0, EmployeeID = employee, WDID = allowance, Amount = "3100", Percentage = "0", Active = true });
        await site.OpenAsync("Pay Slip Generation");
        // The deduction row is saved through the Generation page after it is opened, and the
        // earning row through Working. Both come back from Working's listing below, earnings
        // first.
        var fundRow = await Save(site, Generation, new { EDID = 0, EmployeeID = employee, WDID = fund, Amount = "0", Percentage = "12", Active = true });
        var heads = await site.CallAsync(Working, "GetPayrollHeadDetail", new { ID = employee });
        Assert.Equal("PS-ALW head 3100.00 0.00 Earning|PS-PF head 0.00 12.00 Deduction", string.Join("|", heads.EnumerateArray()
            .Select(h => $"{Text(h, "WorkHeadDetail")} {Text(h, "Amount")} {Text(h, "Percentage")} {Text(h, "HeadName")}")));
        // Working looks a row up by employee and head (returning its EDID) or by row id (returning
        // its head id as WDID).
        Assert.Equal(fundRow, (await site.CallAsync(Working, "GetEmployeeDetailListByID", new { EMPID = employee, ID = fund })).GetProperty("EDID").GetInt32());
        Assert.Equal(allowance, (await site.CallAsync(Working, "GetPayrollHeadDetailByID", new { ID = allowanceRow })).GetProperty("WDID").GetInt32());

        var period = await Period(site, "February " + DateTime.Today.Year);
        var leave = await SaveAttendance(site, employee, period, "20");
        // The reply is a JSON array; attendance[0] uses JsonElement's array indexer, and counts
        // come back with two decimals.
        var attendance = await site.CallAsync(Leave, "GetEmployeeLeaveDetailByEmployeeHeadID", new { ID = employee, SlipID = period });
        Assert.Equal(("February " + DateTime.Today.Year, "20.00", "3.00"), (Text(attendance[0], "MonthDetail"), Text(attendance[0], "Present"), Text(attendance[0], "Absent")));
        Assert.Equal(leave, (await site.CallAsync(Leave, "GetEmployeeLeaveDetailByID", new { EmpID = employee, SlipID = period })).GetProperty("WDID").GetInt32());

        var listed = (await site.CallAsync(Generation, "GetPayrollEmployeeDetail", new { ID = period })).EnumerateArray().Single(e => e.GetProperty("UserID").GetInt32() == employee);
        // The employee starts unmarked. UpdateEmployeeSlipDetail marks it, and generation then
        // runs twice; the amount check below expects exactly two slip rows, so a second run must
        // not add rows.
        Assert.False(listed.GetProperty("GenerateSlip").GetBoolean());
        Assert.Equal("OK", (await site.CallAsync(Generation, "UpdateEmployeeSlipDetail", new { ID = employee, Status = true })).GetString());
        Assert.Equal("Success", (await site.CallAsync(Generation, "GeneratePaySlipForEmployee", new { SlipID = period })).GetString());
        Assert.Equal("Success", (await site.CallAsync(Generation, "GeneratePaySlipForEmployee", new { SlipID = period })).GetString());

        // Paid days are present plus weekly off, holidays and sick leave: 20+4+1+1 = 26, with the
        // 3 absent days left out. In a 28-day February the allowance is 3100/28*26 = 2878.57 and
        // the fund is 30000*12/100 = 3600, giving 3600/28*26 = 3342.86. In a 29-day February they
        // are 2779.31 and 3227.59.
        var days = DateTime.DaysInMonth(DateTime.Today.Year, 2);
        const decimal paidDays = 20 + 4 + 1 + 1;
        var expected = $"{Math.Round(3100m / days * paidDays, 2):0.00} {Math.Round(30000m * 12 / 100 / days * paidDays, 2):0.00}";
        // string_agg joins the employee's slip amounts for the period in ESID order. The expected
        // string is therefore exactly the allowance amount followed by the fund amount.
        Assert.Equal(expected, (string)Db.Scalar("select string_agg(Amount::text, ' ' order by ESID) from Payroll_EmployeeSlip where EmployeeID = @e and SlipID = @s", ("e", employee), ("s", period)));
        Assert.True((await site.CallAsync(Generation, "GetPayrollEmployeeDetail", new { ID = period })).EnumerateArray().Single(e => e.GetProperty("UserID").GetInt32() == employee).GetProperty("GenerateSlip").GetBoolean());

        // Once a slip exists, both the attendance row and the pay-head row are refused with the
        // same message.
        Assert.Equal("Leave Used In Payslip", Message(await site.CallAsync(Leave, "DeleteEmployeeleaveDetail", new { ID = leave })));
        Assert.Equal("Leave Used In Payslip", Message(await site.CallAsync(Working, "DeleteEmployeeworkingDetail", new { ID = allowanceRow })));

        await site.OpenAsync("Pay Slip Print");
        // The search text is the login name, and exactly one slip must match. Paydetail carries
        // the period's display name.
        var found = Assert.Single((await site.CallAsync(Slip, "GetEmployeeSlipDetail", new { Search = "payroll.slip" })).EnumerateArray());
        Assert.Equal((period, employee, "February " + DateTime.Today.Year, "30000.00"), (found.GetProperty("SlipID").GetInt32(), found.GetProperty("UserID").GetInt32(), Text(found, "Paydetail"), Text(found, "BasicSalary")));
        var print = (await site.CallAsync(Slip, "PrintPayrollEmployeeSlip", new { EmpID = employee, ID = period })).GetString();
        // The reply is a relative link to the output page carrying four non-empty query values.
        Assert.Matches(@"^/Navigation/Output/OutputDisplay\.aspx\?@NavigationID=[^&]+&@ID=[^&]+&@EmpID=[^&]+&ProcedureName=[^&]+$", print);
        // The leading slash is stripped so the link has the same form as the page paths passed
        // everywhere else.
        var pdf = await site.GetAsync(print.TrimStart('/'));
        Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);
        // Latin1 maps every byte to one character, so the PDF bytes survive as text for plain
        // substring checks.
        var text = System.Text.Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync());
        // The report name must appear as a PDF text-show operand, and each expected slip amount
        // must appear in the PDF text.
        Assert.Contains("(Report_PayrollSlip.rpt) Tj", text);
        Assert.All(expected.Split(' '), amount => Assert.Contains(amount, text));
        // A period id of 0 answers the plain string "Error" instead of a link.
        Assert.Equal("Error", (await site.CallAsync(Slip, "PrintPayrollEmployeeSlip", new { EmpID = employee, ID = 0 })).GetString());
    }

    [Fact]
    public async Task AttendanceAndPayHeadOutsideASlipAreModifiedAndDeleted()
    {
        var employee = Db.CreateUser("payroll.leave");
        using var site = await Site.SignedInAsync("payroll.leave");
        var period = await Period(site, "April " + DateTime.Today.Year);
        var leave = await SaveAttendance(site, employee, period, "18");
        // The modification sends only Present among the day counts and returns the same WDID.
        var modified = await site.CallAsync(Leave, "Save", new { obj = new { WDID = leave, EmployeeID = employee, SlipID = period, Present = "19", Active = true } });
        Assert.Equal(("Modify Done", leave), (Message(modified), modified.GetProperty("MessageID").GetInt32()));
        // The Leave page reads the record back through GetPayrollWorkingDetailByID, where Present
        // "19" shows as "19.00".
        Assert.Equal("19.00", Text(await site.CallAsync(Leave, "GetPayrollWorkingDetailByID", new { ID = leave }), "Present"));
        Assert.Contains((await site.CallAsync(Leave, "GetEmployeeLeaveDetail")).EnumerateArray(), l => l.GetProperty("WDID").GetInt32() == leave);

        // No slip has been generated for this employee, so the deletions refused in the slip test
        // succeed here.
        Assert.Equal("Work Done", Message(await site.CallAsync(Leave, "DeleteEmployeeleaveDetail", new { ID = leave })));
        Assert.Empty((await site.CallAsync(Leave, "GetEmployeeLeaveDetailByEmployeeID", new { ID = employee })).EnumerateArray());

        var head = await SaveHead(site, "PL-BON", Earning, "500", "0");
        var row = await Save(site, Working, new { EDID = 0, EmployeeID = employee, WDID = head, Amount = "500", Percentage = "0", Active = true });
        Assert.Equal("Work Done", Message(await site.CallAsync(Working, "DeleteEmployeeworkingDetail", new { ID = row })));
        // The bonus row was this employee's only pay-head row, so the employee's listing is empty
        // afterwards.
        Assert.Empty((await site.CallAsync(Working, "GetPayrollHeadDetail", new { ID = employee })).EnumerateArray());
    }

    [Fact]
    public async Task SignedOutCallsAreRefused()
    {
        // A Site built with new and never passed through SignedInAsync.
        using var site = new Site();
        // CallRawAsync returns the HTTP response itself, so its status code can be checked instead
        // of a parsed body.
        var response = await site.CallRawAsync(Head, "Save", new { obj = new { WHDID = 0, TypeID = Earning, WorkHeadCode = "PX-OUT", Active = true } });
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        // count(*) yields a 64-bit value, hence 0L. No head with the code may have been written.
        Assert.Equal(0L, Db.Scalar("select count(*) from Payroll_WorkingHeadDetail where WorkHeadCode = 'PX-OUT'"));
    }
}
