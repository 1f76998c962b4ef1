/*
 * Drives the pathology result-entry page from start to finish. It uses a database seeded directly
 * through Db.Scalar and a Site signed in as a user of the tested centre. The bill is first put
 * into the server session through the workload page's ShowDetail. After that, GetStructure,
 * FillResult, SaveResult and DeleteResultDetail act on that session state and are checked through
 * the flattened text that Rows builds. Each call depends on what earlier calls left on the server,
 * so the steps cannot be reordered.
 */
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Result entry of a bill (PathologyResulting.aspx, no main master).</summary>
public class ResultEntryTests
{
    /// <summary>
    /// Path of the result page, given relative to the site root; every call after ShowDetail
    /// targets it.
    /// </summary>
    private const string Page = "Navigation/PathologyWorking/PathologyResulting.aspx";

    /// <summary>Puts the bill in the session through the patient workload's ShowDetail and opens the page it names.</summary>
    private static async Task ShowDetail(Site site, int bill)
    {
        // ShowDetail answers with a URL relative to the PathologyWorking folder, so it is prefixed
        // with that folder before the page is fetched. The fetched text must contain the script
        // call for GetStructure, which shows the page opened for the bill.
        var url = (await site.CallAsync("Navigation/PathologyWorking/WorkloadByPatientWise.aspx", "ShowDetail", new { BillID = bill })).GetString();
        Assert.StartsWith("PathologyResulting.aspx?", url);
        Assert.Contains("call(\"GetStructure\"", await site.GetTextAsync("Navigation/PathologyWorking/" + url));
    }

    /// <summary>
    /// Flattens each row to ItemName=DefaultResultFlag and joins the rows with spaces. For example,
    /// "Haemoglobin=18H" is result 18 with flag H, and an item with no result and no flag shows as
    /// "Haemoglobin=".
    /// </summary>
    private static string Rows(JsonElement list) => string.Join(" ", list.EnumerateArray().Select(r =>
        $"{r.GetProperty("ItemName").GetString()}={r.GetProperty("DefaultResult").GetString()}{r.GetProperty("Flag").GetString()}"));

    [Fact]
    public async Task ResultsAreFlaggedComputedSavedAndShownAgain()
    {
        // Seeds a second centre with mobile 9300000002 and its own bill. The SMS assertion below
        // expects only the tested centre's 9300000001 among numbers with this prefix.
        Db.Scalar("with c as (insert into Company_CentreDetail (Code, CentreName, Mobile) values ('res.o', 'res.o', '9300000002') returning CentreID) insert into Bill_BillDetail (BillNo, CentreID) select 'res.other', CentreID from c");
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName, Mobile) values ('res.c', 'res.c', '9300000001') returning CentreID");
        var patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, GenderID) values ('res.p', 'res patient', 'Male') returning PatientID");
        // An age of 40 and the Male gender from the patient row fall inside the 18-60 year Male
        // range below. The item then uses 13-17 instead of its default 10-20.
        Db.Scalar("insert into Patient_PatientRecord (PID, CentreID, AgeYear) values (@p, @c, 40)", ("p", patient), ("c", centre));
        var test = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName) values ('RES-CBC', 'res blood count') returning TestID");
        Db.Scalar("insert into LabMaster_TestItem (TestID, ItemID, OrderNo, ISN, ItemName, NormalRange) values (@t, 880001, 1, 'HB', 'Haemoglobin', '10-20')", ("t", test));
        // Haematocrit is computed from the HB short name as HB*3 and formatted with one decimal,
        // so Haemoglobin 18 gives 54.0.
        Db.Scalar("insert into LabMaster_TestItem (TestID, ItemID, OrderNo, ISN, ItemName, NormalRange, Formula, FormatResult) values (@t, 880002, 2, 'HCT', 'Haematocrit', '40-60', 'HB*3', '0.0')", ("t", test));
        Db.Scalar("insert into LabMaster_Range (TestID, ItemID, FromAge, FromAgeType, ToAge, ToAgeType, Gender, NormalRange) values (@t, 880001, '18', 'Year', '60', 'Year', 'Male', '13-17'), (@t, 880001, '18', 'Year', '60', 'Year', 'Female', '12-19')", ("t", test));
        var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, CentreID) values (@p, 'res.bill', @c) returning BillID", ("p", patient), ("c", centre));
        Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID) values (@b, 1, @t)", ("b", bill), ("t", test));

        var user = Db.CreateUser("res.entry", centre, userType: 1);
        // Turns on the two settings with these codes for this user alone, through RoleID 0.
        Db.Scalar("insert into Setting_settingPermission (SettingID, RoleID, UserID, IsActive) select SettingID, 0, @u, true from Setting_SettingDetail where SettingCode in ('AVRM', 'SSMSC')", ("u", user));
        using var site = await Site.SignedInAsync("res.entry");
        await ShowDetail(site, bill);

        Assert.Equal("res patient", (await site.CallAsync(Page, "GetPatientDetail")).GetProperty("PatientName").GetString());
        Assert.Equal("Haemoglobin= Haematocrit=", Rows(await site.CallAsync(Page, "GetStructure")));
        // 18 is above the 13-17 range, so Haemoglobin gets flag H. Haematocrit stays empty until
        // its own row is filled.
        Assert.Equal("Haemoglobin=18H Haematocrit=", Rows(await site.CallAsync(Page, "FillResult", new { index = 0, result = "18" })));
        // Filling the formula row with an empty result computes it: 18*3 = 54, formatted as 54.0.
        Assert.Equal("Haemoglobin=18H Haematocrit=54.0", Rows(await site.CallAsync(Page, "FillResult", new { index = 1, result = "" })));
        // 15 falls within 13-17, so the flag clears. Haematocrit keeps 54.0 because refilling
        // Haemoglobin does not re-evaluate the formula in this call.
        Assert.Equal("Haemoglobin=15 Haematocrit=54.0", Rows(await site.CallAsync(Page, "FillResult", new { index = 0, result = "15" })));
        // Puts 18 back so the saved state carries the H flag.
        await site.CallAsync(Page, "FillResult", new { index = 0, result = "18" });

        // A successful save answers with a JSON object.
        Assert.Equal(JsonValueKind.Object, (await site.CallAsync(Page, "SaveResult", new { IsValid = "0", RStatus = "C", RDoctorID = "0", ResultRemark = "" })).ValueKind);
        Assert.Equal("Haemoglobin=18H Haematocrit=54.0", Rows(await site.CallAsync(Page, "GetStructure")));
        // The stored normal range is the age- and gender-specific one, not the item default.
        Assert.Equal("13-17", Db.Scalar("select NormalRange from Labourtary_PathologyReporting where BillID = @b and ItemID = 880001", ("b", bill)));
        // A result of 501 characters makes the next SaveResult answer null. The check after it
        // shows the stored result is still 18.
        await site.CallAsync(Page, "FillResult", new { index = 0, result = new string('x', 501) });
        Assert.Equal(JsonValueKind.Null, (await site.CallAsync(Page, "SaveResult", new { IsValid = "0", RStatus = "C", RDoctorID = "0", ResultRemark = "" })).ValueKind);
        Assert.Equal("18", Db.Scalar("select TestResult from Labourtary_PathologyReporting where BillID = @b and ItemID = 880001", ("b", bill)));
        // Only the tested centre's mobile appears among messages whose number matches the 93000000
        // prefix pattern.
        Assert.Equal("9300000001", Db.Scalar("select string_agg(Mobile, ' ') from SMS_SendMessageDetail where Mobile like '93000000__'"));

        // DeleteResultDetail answers "1" and removes every reporting row of the bill.
        Assert.Equal("1", (await site.CallAsync(Page, "DeleteResultDetail")).GetString());
        Assert.Equal(0L, Db.Scalar("select count(*) from Labourtary_PathologyReporting where BillID = @b", ("b", bill)));

        Db.Scalar("update LabMaster_TestItem set Formula = 'HB/2=9' where TestID = @t and ItemID = 880002", ("t", test));
        // Reloads the structure after the delete so the changed formula is in the rows that
        // FillResult works on.
        await site.CallAsync(Page, "GetStructure");
        await site.CallAsync(Page, "FillResult", new { index = 0, result = "15" });
        // With this formula and Haemoglobin 15, FillResult answers a message string instead of
        // rows, and the computed 15/2 = 7.5 appears in it.
        Assert.Equal("Your Input 7.5 < 100", (await site.CallAsync(Page, "FillResult", new { index = 1, result = "" })).GetString());
    }
}
