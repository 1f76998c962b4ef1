/*
 * Exercises the registration, patient, doctor, centre-account and waste pages through Site calls.
 * Each test runs on a centre and login of its own made by SignedInOnCentre. Records the test is
 * about are created through page Save calls, while data that only has to exist (bills, receipts,
 * vouchers, groups, lab tests) is added with direct SQL inserts. Replies that are edited and
 * posted back pass through Node to become mutable JSON. Bills are dated three days back to match
 * Day, and some pages keep selections between calls, so their methods must be called in the order
 * the tests use.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SelriNo.Tests;

/// <summary>Centres, doctors and their commission, patients, centre accounts, biomedical waste.
/// Each test signs in as its own user, permitted on a centre of its own.</summary>
public class RegistrationTests
{
    private const string Centres = "Navigation/RegistrationDetail/Centreregistration.aspx";
    private const string Doctors = "Navigation/RegistrationDetail/ConsultationRegistration.aspx";
    private const string Patients = "Navigation/RegistrationDetail/DirectPatientregistration.aspx";
    private const string PatientMaster = "Navigation/RegistrationDetail/PatientRegistration.aspx";
    private const string History = "Navigation/PatientInformation/PatientInfoDetail.aspx";
    private const string FlatCut = "Navigation/DoctorInformation/DoctorFlatCut.aspx";
    /// <summary>
    /// Three days back, matching current_date - 3 in Bill, so a Day-to-Day range covers exactly the
    /// test's bills. Pages take and return dates as dd/MM/yyyy.
    /// </summary>
    private static readonly string Day = DateTime.Today.AddDays(-3).ToString("dd/MM/yyyy");
    private static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

    /// <summary>A user permitted on a new centre of the given code, signed in.</summary>
    private static async Task<(Site Site, int Centre)> SignedInOnCentre(string name)
    {
        // Code and CentreName are both the given name. That is why listings later show
        // "reg.patient | reg.patient" and the centre combo shows "reg.doctor".
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
        var user = Db.CreateUser(name, centre);
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", centre));
        // The caller owns the returned Site. A deconstructed tuple cannot be used in a using
        // declaration, so tests follow with a separate using var for the Site.
        return (await Site.SignedInAsync(name), centre);
    }

    /// <summary>
    /// The name is 'Dr ' plus the code, e.g. REG-CUT gives "Dr REG-CUT", which the flat-cut combo
    /// test looks for.
    /// </summary>
    private static int Doctor(string code) =>
        (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName) values (@c, 'Dr ' || @c) returning DoctorID", ("c", code));

    /// <summary>A bill of the patient on the centre, three days ago, with its receipts.</summary>
    private static int Bill(int patient, int centre, string no, decimal net, int doctor = 0, decimal doctorAmount = 0, params decimal[] paid)
    {
        // BillAmount and NetAmount are both net, the date is three days back, and doctor and
        // doctorAmount default to 0. Since paid is a params array after optional parameters,
        // callers passing receipts must spell out the doctor values too.
        var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillOpenDate, BillAmount, NetAmount, CentreID, RefDoctorID, DoctorAmount, TestList) " +
            "values (@p, @no, current_date - 3, @net, @net, @c, @d, @da, 'CBC') returning BillID",
            ("p", patient), ("no", no), ("net", net), ("c", centre), ("d", doctor), ("da", doctorAmount));
        // Each amount becomes one receipt stored as its absolute value, typed "Refund" when
        // negative. For bill "REG-H-1" with 700 and -100 this inserts "REG-H-1/700" as a Receipt
        // of 700 and "REG-H-1/-100" as a Refund of 100.
        foreach (var amount in paid)
            Db.Scalar("insert into Bill_ReceiptDetail (BillID, PaidAmount, CashAmount, ReceiptNo, ReceiptType, ReceiptDate) values (@b, abs(@a), abs(@a), @no, @t, current_date - 3)",
                ("b", bill), ("a", amount), ("no", no + "/" + amount), ("t", amount < 0 ? "Refund" : "Receipt"));
        return bill;
    }

    /// <summary>
    /// Posts the patient (obj) and its first visit (objr) in one call. saved lets a failure test
    /// expect "" instead of "Save Done".
    /// </summary>
    private static async Task<int> RegisterPatient(Site site, int centre, string name, string visitNo = "V1", string saved = "Save Done")
    {
        var obj = new { PatientID = 0, PatientName = name, Mobile = "9811111111", GenderID = "F", CentreID = centre, RegistrationDate = Today, Active = true };
        var objr = new { RecordID = 0, Type = 1, VisitNo = visitNo, AgeYear = 30, DOB = "01/02/1996", ConsultationDate = Today, Active = true };
        Assert.Equal(saved, (await site.CallAsync(Patients, "Save", new { obj, objr })).GetProperty("MessageName").GetString());
        // Returns the newest PatientID with that name, or 0 through coalesce when no row was kept.
        return (int)Db.Scalar("select coalesce(max(PatientID), 0) from Patient_PatientDetail where PatientName = @n", ("n", name));
    }

    /// <summary>
    /// ToString prints non-string values as raw JSON text, and an empty array joins to "".
    /// </summary>
    private static string Names(JsonElement list, string property) =>
        string.Join("|", list.EnumerateArray().Select(e => e.GetProperty(property).ToString()));

    /// <summary>
    /// JsonElement is read-only, so the reply is reparsed into a JsonNode that can be edited. Its
    /// "__type" member is removed before the node is posted back.
    /// </summary>
    private static JsonNode Node(JsonElement e)
    {
        var node = JsonNode.Parse(e.GetRawText());
        node.AsObject().Remove("__type");
        return node;
    }

    [Fact]
    public async Task CentreIsSavedOpenedCheckedAndDeleted()
    {
        var (site, _) = await SignedInOnCentre("reg.centre");
        using var _s = site;
        await site.OpenAsync("Centre Registration");
        // The state list starts with a "Choose" placeholder followed by Delhi.
        Assert.StartsWith("Choose|Delhi", Names(await site.CallAsync(Centres, "BindComboBox", new { BindFor = "ddlstate" }), "StateName"));
        Assert.Equal("", (await site.CallAsync(Centres, "CodeExist", new { Code = "REG-C1" })).GetString());
        var obj = new { CentreID = 0, Code = "REG-C1", CentreName = "Branch One", StateID = 1, CreditLimit = 5000, IsCreditLimit = true, Active = true, EstablishmentDate = "02/03/2020" };
        var saved = await site.CallAsync(Centres, "Save", new { obj });
        var id = saved.GetProperty("MessageID").GetInt32();
        Assert.Equal("Save Done", saved.GetProperty("MessageName").GetString());
        Assert.Equal("OK", (await site.CallAsync(Centres, "CodeExist", new { Code = "REG-C1" })).GetString());

        var centre = Node(await site.CallAsync(Centres, "GetCentreByID", new { ID = id }));
        // EstablishmentDate comes back in the form it was sent, and CreditLimit as a number.
        Assert.Equal(("Branch One", "02/03/2020", 5000m), ((string)centre["CentreName"], (string)centre["EstablishmentDate"], (decimal)centre["CreditLimit"]));
        centre["CentreName"] = "Branch One East";
        // The edited node, still holding the saved CentreID, is posted back and answers "Modify
        // Done".
        Assert.Equal("Modify Done", (await site.CallAsync(Centres, "Save", new { obj = centre })).GetProperty("MessageName").GetString());
        Assert.Contains("Branch One East", Names(await site.CallAsync(Centres, "GetCentreDetail"), "CentreName"));

        Assert.Equal("Work Done", (await site.CallAsync(Centres, "DeleteCentreByID", new { ID = id })).GetProperty("MessageName").GetString());
        // "Branch One" is a substring of "Branch One East", so this also proves the renamed centre
        // is gone.
        Assert.DoesNotContain("Branch One", Names(await site.CallAsync(Centres, "GetCentreDetail"), "CentreName"));
        Assert.Equal("", (await site.CallAsync(Centres, "CodeExist", new { Code = "REG-C1" })).GetString());
    }

    [Fact]
    public async Task DoctorIsSavedWithItsSignatureAndCommissionPerGroup()
    {
        var (site, centre) = await SignedInOnCentre("reg.doctor");
        using var _s = site;
        await site.OpenAsync("Doctor Registration");
        Assert.Contains("Consultant", Names(await site.CallAsync(Doctors, "BindComboBox", new { BindFor = "ddlconsultanttype" }), "HeadDetailName"));
        // Only the centre this login is permitted on is offered, after the "Choose" placeholder.
        Assert.Equal("Choose|reg.doctor", Names(await site.CallAsync(Doctors, "BindComboBox", new { BindFor = "ddlcentre" }), "CentreName"));
        var obj = new { DoctorID = 0, DoctorCode = "REG-D1", DoctorName = "Dr Mehta", CentreID = centre, IsAllowSign = true, AccountPost = true, Active = true };
        var id = (await site.CallAsync(Doctors, "Save", new { obj })).GetProperty("MessageID").GetInt32();
        Assert.Equal("OK", (await site.CallAsync(Doctors, "CodeExist", new { Code = "REG-D1" })).GetString());
        // UpdateDoctorSign answers MessageName "1", and the path then reads back as SignPhoto.
        Assert.Equal("1", (await site.CallAsync(Doctors, "UpdateDoctorSign", new { logopath = "sign/mehta.png", DoctorID = id.ToString() })).GetProperty("MessageName").GetString());
        var doctor = await site.CallAsync(Doctors, "GetConsultantByID", new { ID = id });
        Assert.Equal(("Dr Mehta", "sign/mehta.png", centre), (doctor.GetProperty("DoctorName").GetString(), doctor.GetProperty("SignPhoto").GetString(), doctor.GetProperty("CentreID").GetInt32()));

        var group = (int)Db.Scalar("insert into Master_GroupDetail (GroupCode, GroupName) values ('REG-G', 'Reg group') returning GroupID");
        // Two rounds of the same edit: the first finds the group's percentage at 0, the second
        // finds the 12.5 saved by the first.
        for (var round = 0; round < 2; round++)
        {
            var groups = (await site.CallAsync(Doctors, "GetDoctorComplimentDetail", new { DoctorID = id })).EnumerateArray().ToList();
            // The row index is sent with each ChangeCode call. If the group is missing, FindIndex
            // gives -1 and groups[index] throws.
            var index = groups.FindIndex(g => g.GetProperty("GroupID").GetInt32() == group);
            Assert.Equal(round == 0 ? 0m : 12.5m, groups[index].GetProperty("Percentage").GetDecimal());
            // The reply to the IsPercentage change is not checked; only the Percentage change must
            // answer "OK".
            await site.CallAsync(Doctors, "ChangeCode", new { Type = "IsPercentage", DoctorID = id, GroupID = group, Value = "true", index });
            Assert.Equal("OK", (await site.CallAsync(Doctors, "ChangeCode", new { Type = "Percentage", DoctorID = id, GroupID = group, Value = "12.5", index })).GetString());
            // SaveCompliment takes no arguments, so it saves the edits the ChangeCode calls left
            // on the server for this session.
            Assert.Equal("Work Done", (await site.CallAsync(Doctors, "SaveCompliment")).GetProperty("MessageName").GetString());
        }
        // Saving the same group twice leaves one active percentage row, not two.
        Assert.Equal(1L, Db.Scalar("select count(*) from Compliment_ComplimentDetail where TypeID = @d and GroupID = @g and IsPercentage and IsActive", ("d", id), ("g", group)));

        Assert.Equal("Work Done", (await site.CallAsync(Doctors, "DeleteConsultant", new { ID = id })).GetProperty("MessageName").GetString());
        Assert.Equal("", (await site.CallAsync(Doctors, "CodeExist", new { Code = "REG-D1" })).GetString());
        Assert.DoesNotContain("Dr Mehta", Names(await site.CallAsync(Doctors, "GetConsultantDetail"), "DoctorName"));
    }

    [Fact]
    public async Task PatientSavedWithAVisitIsFoundAndOpensAgainWithIt()
    {
        var (site, centre) = await SignedInOnCentre("reg.patient");
        using var _s = site;
        await site.OpenAsync("Patient Registration");
        var id = await RegisterPatient(site, centre, "Asha Varma");
        var list = (await site.CallAsync(Patients, "GetPatientDetail")).EnumerateArray().ToList();
        var row = Assert.Single(list);
        // The centre shows as code and name joined by " | ". UHID is "UH" plus the id padded to
        // six digits, e.g. 42 gives "UH000042".
        Assert.Equal(("Asha Varma", "reg.patient | reg.patient", $"UH{id:000000}"), (row.GetProperty("PatientName").GetString(), row.GetProperty("CentreName").GetString(), row.GetProperty("UHID").GetString()));
        // Registered today with today's dates: a today range filtered by mobile finds the patient,
        // and the three-days-ago range finds nobody.
        Assert.Equal("Asha Varma", Names(await site.CallAsync(Patients, "GetAdvancePatientDetail", new { FromDate = Today, ToDate = Today, PatientFilter = "9811111111" }), "PatientName"));
        Assert.Equal("", Names(await site.CallAsync(Patients, "GetAdvancePatientDetail", new { FromDate = Day, ToDate = Day, PatientFilter = "" }), "PatientName"));
        // Both search types match the inner substring "sha Var" and return "name-id" strings.
        foreach (var type in new[] { "0", "1" })
            Assert.Equal($"Asha Varma-{id}", Assert.Single((await site.CallAsync(Patients, "SearchPatient", new { PatientDetail = "sha Var", Type = type })).EnumerateArray()).GetString());
        Assert.Equal($"Asha Varma-{id}", Assert.Single((await site.CallAsync(History, "SearchPatient", new { PatientDetail = "Asha", Type = "1" })).EnumerateArray()).GetString());

        var patient = Node(await site.CallAsync(Patients, "GetPatientByID", new { ID = id }));
        // The visit comes nested under Patientdetail and is posted back separately as objr.
        var visit = patient["Patientdetail"].AsObject();
        var record = (int)Db.Scalar("select RecordID from Patient_PatientRecord where PID = @p", ("p", id));
        Assert.Equal((centre, "01/02/1996", record, "V1", 30), ((int)patient["CentreID"], (string)patient["DOB"], (int)visit["RecordID"], (string)visit["VisitNo"], (int)visit["AgeYear"]));
        // The nested visit is moved out of the patient node, and the visit's own "__type" is
        // removed.
        patient.AsObject().Remove("Patientdetail");
        visit.Remove("__type");
        patient["PatientName"] = "Asha V Varma";
        // The date fields are set again in dd/MM/yyyy form, and VisitNo is changed to check the
        // visit is updated.
        visit["DOB"] = "01/02/1996";
        visit["ConsultationDate"] = Today;
        visit["InitiateDischargeDate"] = Today;
        visit["VisitNo"] = "V2";
        Assert.Equal("Modify Done", (await site.CallAsync(Patients, "Save", new { obj = patient, objr = visit })).GetProperty("MessageName").GetString());
        var again = await site.CallAsync(Patients, "GetPatientByID", new { ID = id });
        // The RecordID is unchanged and only one record row exists, so the modification edits the
        // visit in place rather than adding one.
        Assert.Equal(("Asha V Varma", "V2", record), (again.GetProperty("PatientName").GetString(), again.GetProperty("Patientdetail").GetProperty("VisitNo").GetString(),
            again.GetProperty("Patientdetail").GetProperty("RecordID").GetInt32()));
        Assert.Equal(1L, Db.Scalar("select count(*) from Patient_PatientRecord where PID = @p", ("p", id)));

        var title = (int)Db.Scalar("insert into Master_HeadListdetail (HeadDetailName, Option1, Option2) values ('Mrs', 'F', 'Female') returning HeadDetailID");
        // The reply joins the title row's Option1 and Option2 with '*'.
        Assert.Equal("F*Female", (await site.CallAsync(Patients, "GetGenderDetail", new { ID = title })).GetString());
    }

    [Fact]
    public async Task PatientAndVisitAreSavedTogetherOrNotAtAll()
    {
        var (site, centre) = await SignedInOnCentre("reg.transaction");
        using var _s = site;
        // A 60-digit visit number makes the save fail with an empty message. The test expects no
        // patient id and an empty listing, so the patient row must not outlive the failed visit.
        Assert.Equal(0, await RegisterPatient(site, centre, "Too Long Visit", new string('9', 60), ""));
        Assert.Empty((await site.CallAsync(Patients, "GetPatientDetail")).EnumerateArray());
    }

    [Fact]
    public async Task BilledPatientIsNotDeletedOthersAre()
    {
        var (site, centre) = await SignedInOnCentre("reg.delete");
        using var _s = site;
        var billed = await RegisterPatient(site, centre, "Billed Patient");
        var plain = await RegisterPatient(site, centre, "Plain Patient");
        var other = await RegisterPatient(site, centre, "Other Patient");
        Bill(billed, centre, "REG-DEL-1", 100m);
        var refused = await site.CallAsync(Patients, "DeletePatient", new { ID = billed });
        // A patient with a bill is refused with MessageID 0.
        Assert.Equal((0, "Patient use in Booking"), (refused.GetProperty("MessageID").GetInt32(), refused.GetProperty("MessageName").GetString()));
        Assert.Equal("Delete Done", (await site.CallAsync(Patients, "DeletePatient", new { ID = plain })).GetProperty("MessageName").GetString());
        // bool_and is true only when every visit record of the deleted patient is flagged Deleted.
        Assert.Equal(true, Db.Scalar("select bool_and(Deleted) from Patient_PatientRecord where PID = @p", ("p", plain)));
        // This page's DeleteCentreByID deletes a patient too, leaving only the billed patient
        // listed.
        Assert.Equal("Delete Done", (await site.CallAsync(Patients, "DeleteCentreByID", new { ID = other })).GetProperty("MessageName").GetString());
        Assert.Equal("Billed Patient", Names(await site.CallAsync(Patients, "GetPatientDetail"), "PatientName"));
    }

    [Fact]
    public async Task PatientsOfCentresNotPermittedAreNotListed()
    {
        var (owner, centre) = await SignedInOnCentre("reg.own");
        var (stranger, _) = await SignedInOnCentre("reg.stranger");
        using var _o = owner;
        using var _st = stranger;
        await RegisterPatient(owner, centre, "Kept Apart");
        // The stranger is permitted only on its own centre and sees none of the owner's patients,
        // in the listing or in search.
        Assert.Empty((await stranger.CallAsync(Patients, "GetPatientDetail")).EnumerateArray());
        Assert.Empty((await stranger.CallAsync(Patients, "SearchPatient", new { PatientDetail = "Kept Apart", Type = "1" })).EnumerateArray());
    }

    [Fact]
    public async Task PatientMasterSavesOpensAndDeletesThePatientRow()
    {
        var (site, _) = await SignedInOnCentre("reg.master");
        using var _s = site;
        await site.OpenAsync("Patient Master");
        var obj = new { PatientID = 0, PatientName = "Master Only", RegistrationDate = Day, Active = true };
        // The patient master saves with an empty visit object.
        Assert.Equal("Save Done", (await site.CallAsync(PatientMaster, "Save", new { obj, objr = new { } })).GetProperty("MessageName").GetString());
        var id = (int)Db.Scalar("select max(PatientID) from Patient_PatientDetail where PatientName = 'Master Only'");
        Assert.Equal("1", (await site.CallAsync(PatientMaster, "UpdatePatientPic", new { logopath = "patient/p.png", PatientID = id.ToString() })).GetProperty("MessageName").GetString());
        var patient = Node(await site.CallAsync(PatientMaster, "GetPatientByID", new { ID = id }));
        Assert.Equal((Day, "patient/p.png"), ((string)patient["RegistrationDate"], (string)patient["PatientPhoto"]));
        patient["PatientName"] = "Master Renamed";
        Assert.Equal("Modify Done", (await site.CallAsync(PatientMaster, "Save", new { obj = patient, objr = new { } })).GetProperty("MessageName").GetString());
        Assert.Equal("Master Renamed", (await site.CallAsync(PatientMaster, "GetPatientByID", new { ID = id })).GetProperty("PatientName").GetString());
        Assert.Equal("Delete Done", (await site.CallAsync(PatientMaster, "DeleteCentreByID", new { ID = id })).GetProperty("MessageName").GetString());
        // After deletion the lookup returns an object with PatientID 0.
        Assert.Equal(0, (await site.CallAsync(PatientMaster, "GetPatientByID", new { ID = id })).GetProperty("PatientID").GetInt32());
    }

    [Fact]
    public async Task PatientHistoryShowsBookingsAndTheirReceiptsAndRefunds()
    {
        var (site, centre) = await SignedInOnCentre("reg.history");
        using var _s = site;
        await site.OpenAsync("Patient Information");
        var patient = await RegisterPatient(site, centre, "History Patient");
        // Bill one: net 1000, receipt 700, refund 100. Bill two: net 400, paid in full.
        var first = Bill(patient, centre, "REG-H-1", 1000m, 0, 0, 700m, -100m);
        Bill(patient, centre, "REG-H-2", 400m, 0, 0, 400m);
        var bookings = await site.CallAsync(History, "FillPatientBookingDetail", new { PatientID = patient });
        // Paid totals subtract refunds: 700 - 100 = 600. The fully paid bill shows status C and
        // the part-paid one B, with REG-H-2 listed first.
        Assert.Equal("REG-H-2 C 400.00|REG-H-1 B 600.00", string.Join("|", bookings.EnumerateArray().Select(b =>
            $"{b.GetProperty("BillNo").GetString()} {b.GetProperty("Status").GetString()} {b.GetProperty("TotalPaidAmount").GetString()}")));
        var payments = await site.CallAsync(History, "GetPaymentDetail", new { BillID = first });
        // Refunds come back as positive amounts, since Bill stores the absolute value.
        Assert.Equal("Refund 100|Receipt 700", string.Join("|", payments.EnumerateArray().Select(p => $"{p.GetProperty("ReceiptType").GetString()} {p.GetProperty("PaidAmount").GetDecimal():0}")));
    }

    [Fact]
    public async Task CentreAccountsShowVouchersBalancesAndTestCounts()
    {
        var (site, centre) = await SignedInOnCentre("reg.account");
        using var _s = site;
        await site.OpenAsync("Centre Account Dashboard");
        // A credit limit of 1000 on the centre, then a credit voucher of 5000 and a debit voucher
        // of 600.
        Db.Scalar("update Company_CentreDetail set IsCreditLimit = true, CreditLimit = 1000 where CentreID = @c", ("c", centre));
        foreach (var (type, amount) in new[] { ("Credit", 5000m), ("Debit", 600m) })
            Db.Scalar("insert into Bill_VoucherDetail (Type, CentreID, PayableAmount, PaidAmount, Narration) values (@t, @c, @a, @a, @t)", ("t", type), ("c", centre), ("a", amount));
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode) values ('REG-T') returning TestID");
        var patient = await RegisterPatient(site, centre, "Account Patient");
        // Two bills, each with one order line for the REG-T test, give that test a count of 2.
        foreach (var no in new[] { "REG-A-1", "REG-A-2" })
            Db.Scalar("insert into Bill_OrderDetail (BillID, ItemID) values (@b, @t)", ("b", Bill(patient, centre, no, 100m)), ("t", test));

        // Both pages must report the same account figures and vouchers.
        foreach (var (page, method) in new[] { ("CentreAccountDashboard", "GetValuesCentreDetail"), ("CentreAccountInformation", "CentreAccountDetail") })
        {
            var account = Assert.Single((await site.CallAsync($"Navigation/CentreInformation/{page}.aspx", method)).EnumerateArray());
            // Balance is 5000 - 600 = 4400, and CreditLimit1 is balance plus the limit: 4400 +
            // 1000 = 5400. The two unpaid 100 bills do not change these figures.
            Assert.Equal(("5000.00", "4400.00", "Postpaid", "5400.00"), (account.GetProperty("TotalAmount").GetString(), account.GetProperty("BalanceAmount").GetString(),
                account.GetProperty("AccountType").GetString(), account.GetProperty("CreditLimit1").GetString()));
            var vouchers = await site.CallAsync($"Navigation/CentreInformation/{page}.aspx", "CentretransactionDetail", new { CentreID = centre });
            // Sorted by the test, so the pages' own voucher order does not matter.
            Assert.Equal("Credit 5000.00|Debit 600.00", string.Join("|", vouchers.EnumerateArray().Select(v => $"{v.GetProperty("Type").GetString()} {v.GetProperty("PaidAmount").GetString()}").Order()));
        }
        // Asking for centre 1 returns no vouchers for this login.
        Assert.Empty((await site.CallAsync("Navigation/CentreInformation/CentreAccountDashboard.aspx", "CentretransactionDetail", new { CentreID = 1 })).EnumerateArray());
        var chart = Assert.Single((await site.CallAsync("Navigation/CentreInformation/CentreAccountDashboard.aspx", "GetValues", new { CentreID = centre })).EnumerateArray());
        Assert.Equal(("REG-T", 2), (chart.GetProperty("TestCode").GetString(), chart.GetProperty("DataNooftest").GetInt32()));
        using var visitor = new Site();
        // Without signing in, the all-centres chart is refused with 403.
        Assert.Equal(HttpStatusCode.Forbidden, (await visitor.CallRawAsync("Navigation/CentreInformation/CentreInformation.aspx", "GetValues")).StatusCode);
        var all = await site.CallAsync("Navigation/CentreInformation/CentreInformation.aspx", "GetValues");
        Assert.Contains(all.EnumerateArray(), c => c.GetProperty("CentreName").GetString() == "reg.account" && c.GetProperty("DataNooftest").GetInt32() == 2);
    }

    [Fact]
    public async Task CentreDashboardCountsOnlyTheChosenCentre()
    {
        var (site, centre) = await SignedInOnCentre("reg.dashboard");
        using var _s = site;
        var second = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values ('REG-DB2', 'REG-DB2') returning CentreID");
        // The same login is also permitted on a second centre, found by LoginName.
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values ((select UserID from User_UserDetail where LoginName = 'reg.dashboard'), @c, true)", ("c", second));
        var patient = await RegisterPatient(site, centre, "Dashboard Patient");
        Bill(patient, centre, "REG-DB-1", 500m, 0, 0, 200m);
        Bill(patient, second, "REG-DB-2", 300m, 0, 0, 300m);
        const string page = "Navigation/CentreInformation/CentreDetailDashboard.aspx";
        var args = new { Type = "D", FromDate = Day, ToDate = Day, CentreID = centre };
        var figures = await site.CallAsync(page, "GetInformationDetail", args);
        // Only the chosen centre's bill counts. Its balance is 500 - 200 paid = 300, while the
        // second centre's 300 bill is excluded.
        Assert.Equal(("1", "500.00", "300.00"), (figures.GetProperty("TotalBooking").GetString(), figures.GetProperty("TotalBookingAmount").GetString(), figures.GetProperty("TotalBalance").GetString()));
        Assert.Equal("1", (await site.CallAsync(page, "GetPieDetail", args))[0].GetProperty("TotalBooking").GetString());
        Assert.Equal("REG-DB-1", Names(await site.CallAsync(page, "GetBillDetail", args), "BillNo"));
    }

    [Fact]
    public async Task SavedCommissionTakesItsBillsOutOfTheDoctorsUnsettledList()
    {
        var (site, centre) = await SignedInOnCentre("reg.cut");
        using var _s = site;
        await site.OpenAsync("Doctor Flat Cut");
        var doctor = Doctor("REG-CUT");
        Db.Scalar("update Doctor_DoctorDetail set CentreID = @c where DoctorID = @d", ("c", centre), ("d", doctor));
        // The doctor entry is the code, " |", then the name, so Names contains "REG-CUT |Dr
        // REG-CUT".
        Assert.Contains("REG-CUT |Dr REG-CUT", Names(await site.CallAsync(FlatCut, "BindComboBox", new { BindFor = "ddldoctor", Code = centre.ToString() }), "DoctorName"));
        var patient = await RegisterPatient(site, centre, "Cut Patient");
        // Bill one: net 1000, doctor amount 100, paid 600. Bill two: net 400, doctor amount 40,
        // paid 400.
        Bill(patient, centre, "REG-CUT-1", 1000m, doctor, 100m, 600m);
        Bill(patient, centre, "REG-CUT-2", 400m, doctor, 40m, 400m);
        var args = new { FromDate = Day, ToDate = Day, PatientFilter = "", DoctorID = doctor, CentreID = 0 };
        // With CentreID 0 the list holds both bills, REG-CUT-2 first.
        Assert.Equal("REG-CUT-2|REG-CUT-1", Names(await site.CallAsync(FlatCut, "GetWorkloadDetail", args), "BillNo"));
        // The selection is held on the server; index 1 marks the second listed row, REG-CUT-1.
        await site.CallAsync(FlatCut, "savecutstatusDetail", new { index = 1, Status = true });
        var cut = await site.CallAsync(FlatCut, "CalculateAmount", new { Type = "1", Percentage = "10" });
        // Only the selected row gets a cut: 10 percent of its paid 600 is 60. The unselected row
        // stays 0 0.
        Assert.Equal("0 0|10 60", string.Join("|", cut.EnumerateArray().Select(c => $"{c.GetProperty("DoctorCutPer")} {c.GetProperty("DoctorCutAmount")}")));
        // A successful save answers the plain string "0", and the stored cut amount is 60.
        Assert.Equal("0", (await site.CallAsync(FlatCut, "SaveDoctorCut", new { DoctorID = doctor, Type = "1" })).GetString());
        Assert.Equal(60m, Db.Scalar("select CutAmount from Doctor_AccountCutDetail where DoctorID = @d", ("d", doctor)));
        // With clearing done, only REG-CUT-2 remains unsettled. The with expression copies the
        // anonymous args with only CentreID changed.
        Assert.Equal("REG-CUT-2", Names(await site.CallAsync(FlatCut, "GetWorkloadDetail", args with { CentreID = centre }), "BillNo"));
        var multi = await site.CallAsync("Navigation/DoctorInformation/DoctorMultiCut.aspx", "GetWorkloadDetail", args);
        // The multi-cut page lists the remaining bill with PaidAmount 40.
        Assert.Equal("REG-CUT-2 40", string.Join("|", multi.EnumerateArray().Select(c => $"{c.GetProperty("BillNo").GetString()} {c.GetProperty("PaidAmount")}")));

        // Index -1 selects no row, so the following save answers an object whose MessageName is
        // "Software Error", not a plain string.
        await site.CallAsync(FlatCut, "savecutstatusDetail", new { index = -1, Status = false });
        Assert.Equal("Software Error", (await site.CallAsync(FlatCut, "SaveDoctorCut", new { DoctorID = doctor, Type = "1" })).GetProperty("MessageName").GetString());
    }

    [Fact]
    public async Task WasteEntriesKeepAllFourColours()
    {
        var (site, _) = await SignedInOnCentre("reg.waste");
        using var _s = site;
        await site.OpenAsync("Biomedical Waste");
        const string page = "Navigation/BioChemicalWaste/BioChemicalWaste.aspx";
        // The two type names are sorted by the test, so the combo's order does not matter.
        Assert.Equal("Consultant|Referring Doctor", string.Join("|", Names(await site.CallAsync(page, "BindComboBox", new { BindFor = "ddlwastetype", Code = "CT" }), "HeadDetailName").Split('|').Order()));
        var obj = new { WasteID = 0, WasteTypeID = 4000, GreenWaste = 1.5m, RedWaste = 2.5m, YellowWaste = 3.5m, BlueWaste = 4.5m, Active = true };
        var id = (await site.CallAsync(page, "Save", new { obj })).GetProperty("MessageID").GetInt32();
        var waste = await site.CallAsync(page, "GetWasteByID", new { ID = id });
        // The type id is read back as the name "Consultant", and all four colour amounts
        // round-trip as decimals.
        Assert.Equal(("Consultant", 1.5m, 2.5m, 3.5m, 4.5m), (waste.GetProperty("WasteType").GetString(), waste.GetProperty("GreenWaste").GetDecimal(),
            waste.GetProperty("RedWaste").GetDecimal(), waste.GetProperty("YellowWaste").GetDecimal(), waste.GetProperty("BlueWaste").GetDecimal()));
        // The with expression keeps the other colours and changes only the id and the red amount.
        Assert.Equal("Modify Done", (await site.CallAsync(page, "Save", new { obj = obj with { WasteID = id, RedWaste = 9m } })).GetProperty("MessageName").GetString());
        Assert.Contains((await site.CallAsync(page, "GetwasteDetail")).EnumerateArray(), w => w.GetProperty("WasteID").GetInt32() == id && w.GetProperty("RedWaste").GetDecimal() == 9m);
        Assert.Equal("Work Done", (await site.CallAsync(page, "DeleteBioChemical", new { ID = id })).GetProperty("MessageName").GetString());
        Assert.DoesNotContain((await site.CallAsync(page, "GetwasteDetail")).EnumerateArray(), w => w.GetProperty("WasteID").GetInt32() == id);
    }
}
