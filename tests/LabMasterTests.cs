/*
 * Drives the lab master pages through their page-method calls as a signed-in user and checks both
 * the JSON replies and the database rows those calls leave. The static Lab helper creates a user,
 * signs in and opens a menu, seeds department and group rows straight into the database, and
 * builds a test by replaying the grid's cell edits before Save. The grid lives in the site's
 * session, so ItemClear, AddRow and GetInvestigationItemDetail calls must go to the same Site, in
 * order, before Save or GetInvestigationByID reads them back. Replies are mostly compared as
 * strings built by joining one property of each array element with "|".
 */
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>Lab master helpers: a signed-in administrator on a page, the page's result-item grid.</summary>
public static class Lab
{
    /// <summary>
    /// Page paths relative to the site root that CallAsync posts page-method calls to; the package
    /// test also posts to Profile to make a profile for its search check.
    /// </summary>
    public const string Test = "Navigation/Labourtary/InvestigationDetail.aspx";
    public const string Profile = "Navigation/Labourtary/InvestigationProfile.aspx";
    public const string Package = "Navigation/Labourtary/InvestigationPackage_.aspx";

    /// <summary>
    /// The user row is created before SignedInAsync so the sign-in has an account to use; the
    /// returned site is owned by the caller, and every test here disposes it with using.
    /// </summary>
    public static async Task<Site> OnPageAsync(string user, string menu)
    {
        Db.CreateUser(user);
        var site = await Site.SignedInAsync(user);
        await site.OpenAsync(menu);
        return site;
    }

    /// <summary>
    /// One statement inserts a department named after the group plus " dept" and then the group
    /// pointing at it, returning the new GroupID; for example Group("lab.test group") yields the
    /// department "lab.test group dept", which the first test reads back from the search.
    /// </summary>
    public static int Group(string name, bool sampleRequired = false) => (int)Db.Scalar(
        "with d as (insert into Master_DepartmentDetail (DepartmentName) values (@n || ' dept') returning DepartmentID) " +
        "insert into Master_GroupDetail (Groupname, DepartmentID, SampleRequired) select @n, DepartmentID, @s from d returning GroupID",
        ("n", name), ("s", sampleRequired));

    /// <summary>Fills the session grid with rows of (item name, unit) as the grid's cell edits do, and saves the test.</summary>
    public static async Task<JsonElement> SaveTestAsync(Site site, string code, int groupId, params (string Name, string Unit)[] items)
    {
        // Clearing first keeps rows from an earlier save on the same site out of this test, which
        // matters when several tests are saved in a row, as ThreeTestsAsync does.
        await site.CallAsync(Test, "ItemClear");
        for (int i = 0; i < items.Length; i++)
        {
            // AddRow takes the index of the row the new one goes after, so -1 puts the first row
            // at 0 and, for i = 2, RowIndex 1 puts the new row at 2, where the two edits below
            // write.
            await site.CallAsync(Test, "AddRow", new { RowIndex = i - 1 });
            // Each cell edit is its own call keyed by column name and row index, so a row needs
            // one call per filled column.
            await site.CallAsync(Test, "GetInvestigationItemDetail", new { ColName = "ItemName", ColValue = items[i].Name, RowIndex = i });
            await site.CallAsync(Test, "GetInvestigationItemDetail", new { ColName = "Unit", ColValue = items[i].Unit, RowIndex = i });
        }
        // TestID 0 asks for a new test; on success the reply's MessageID is the new TestID and
        // MessageName is "Save Done", while a failed save replies MessageID 0. The name is the
        // code plus " test", which the searches below rely on.
        return await site.CallAsync(Test, "Save", new { obj = new { TestID = 0, TestCode = code, TestName = code + " test", GroupID = groupId, Active = true } });
    }

    /// <summary>
    /// Joins one property of every element with "|"; an empty array gives "", and an element whose
    /// value is empty leaves a trailing bar, as in "ESR|". GetProperty throws if an element lacks
    /// the property.
    /// </summary>
    public static string Names(JsonElement list, string property) =>
        string.Join("|", list.EnumerateArray().Select(e => e.GetProperty(property).ToString()));

    /// <summary>
    /// Pairs MessageID and MessageName so a reply can be compared with one expected tuple.
    /// </summary>
    public static (int, string) Message(JsonElement m) => (m.GetProperty("MessageID").GetInt32(), m.GetProperty("MessageName").GetString());
}

/// <summary>Tests with their result items, help texts, ranges, worksheet, insert and comment blocks.</summary>
public class LabTestTests
{
    [Fact]
    public async Task TestSavedWithThreeItemsOpensAgainWithItemsRangesAndHelp()
    {
        using var site = await Lab.OnPageAsync("lab.test", "Investigation");
        var group = Lab.Group("lab.test group");
        var saved = await Lab.SaveTestAsync(site, "LT1", group, ("Bilirubin", "mg/dl"), ("SGOT", "U/L"), ("SGPT", "U/L"));
        var id = saved.GetProperty("MessageID").GetInt32();
        Assert.Equal("Save Done", saved.GetProperty("MessageName").GetString());

        // Detail "C" searches by test name; the first row carries the test code with its group and
        // that group's department names.
        var listed = await site.CallAsync(Lab.Test, "GetInvestigationInfoDetail", new { InvestigationDetail = "LT1 test", Detail = "C" });
        Assert.Equal("LT1|lab.test group|lab.test group dept", $"{listed[0].GetProperty("TestCode")}|{listed[0].GetProperty("GroupName")}|{listed[0].GetProperty("DepartmentName")}");

        // Items come back in grid order, so index 1 is SGOT, the item that gets a range and a help
        // text below.
        var opened = await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id });
        var items = opened.GetProperty("TestItemList");
        Assert.Equal("Bilirubin mg/dl|SGOT U/L|SGPT U/L", string.Join("|", items.EnumerateArray().Select(i => $"{i.GetProperty("ItemName")} {i.GetProperty("Unit")}")));
        var item = items[1].GetProperty("TestItemID").GetInt32();
        // RangeID 0 adds a new range; ages travel as strings with their unit types next to them.
        var range = new { RangeID = 0, TestID = id, ItemID = item, FromAge = "0", FromAgeType = "Year", ToAge = "12", ToAgeType = "Year", Gender = "Male", NormalRange = "5-35" };
        Assert.Equal("Save Done", (await site.CallAsync(Lab.Test, "SaveRangeDetail", new { Objrange = range })).GetProperty("MessageName").GetString());
        // The reply's MessageID is the new HelpID, which the delete further down uses.
        var help = await site.CallAsync(Lab.Test, "SaveHelpDetail", new { HelpID = 0, TestID = id, ItemID = item, Help = "Raised in hepatitis", Helphtml = "<b>Raised</b>" });
        Assert.Equal("Save Done", help.GetProperty("MessageName").GetString());

        // Reopening after the range and help saves checks that neither changed the item list.
        var reopened = await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id });
        Assert.Equal("Bilirubin|SGOT|SGPT", Lab.Names(reopened.GetProperty("TestItemList"), "ItemName"));
        var ranges = await site.CallAsync(Lab.Test, "GetItemRangeDetail", new { ID = item });
        Assert.Equal("0 Year 12 Year Male 5-35", $"{ranges[0].GetProperty("FromAge")} {ranges[0].GetProperty("FromAgeType")} {ranges[0].GetProperty("ToAge")} {ranges[0].GetProperty("ToAgeType")} {ranges[0].GetProperty("Gender")} {ranges[0].GetProperty("NormalRange")}");
        var helps = await site.CallAsync(Lab.Test, "GetItemHelpDetail", new { ID = item });
        Assert.Equal("Raised in hepatitis <b>Raised</b>", $"{helps[0].GetProperty("HelpDetail")} {helps[0].GetProperty("Helphtml")}");

        // Ranges and helps are deleted by their own IDs, after which both lists for the item are
        // empty.
        await site.CallAsync(Lab.Test, "DeleteRangeDetail", new { RangeID = ranges[0].GetProperty("RangeID").GetInt32() });
        await site.CallAsync(Lab.Test, "DeleteHelpDetail", new { HelpID = help.GetProperty("MessageID").GetInt32() });
        Assert.Equal(0, (await site.CallAsync(Lab.Test, "GetItemRangeDetail", new { ID = item })).GetArrayLength());
        Assert.Equal(0, (await site.CallAsync(Lab.Test, "GetItemHelpDetail", new { ID = item })).GetArrayLength());
    }

    [Fact]
    public async Task ModifiedTestKeepsItsItemsAndTakesTheEditedOnes()
    {
        using var site = await Lab.OnPageAsync("lab.modify", "Investigation");
        var id = (await Lab.SaveTestAsync(site, "LT2", Lab.Group("lab.modify"), ("Urea", "mg/dl"), ("Creatinine", "mg/dl"))).GetProperty("MessageID").GetInt32();
        // Opening the test loads its stored items into the session grid, so the edits that follow
        // change those rows instead of a blank grid.
        await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id });
        await site.CallAsync(Lab.Test, "GetInvestigationItemDetail", new { ColName = "NormalRange", ColValue = "15-40", RowIndex = 0 });
        // RowIndex 1 adds a row after the second item, at index 2, which the next edit names.
        await site.CallAsync(Lab.Test, "AddRow", new { RowIndex = 1 });
        await site.CallAsync(Lab.Test, "GetInvestigationItemDetail", new { ColName = "ItemName", ColValue = "Uric acid", RowIndex = 2 });
        // A nonzero TestID modifies the test; the reply echoes that ID with "Modify Done". No
        // GroupID is sent here.
        var modified = await site.CallAsync(Lab.Test, "Save", new { obj = new { TestID = id, TestCode = "LT2", TestName = "Kidney", Active = true } });
        Assert.Equal((id, "Modify Done"), Lab.Message(modified));

        var opened = await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id });
        Assert.Equal("Kidney", opened.GetProperty("TestName").GetString());
        // Only Urea got a normal range, so the other two entries end in a space from the
        // interpolation.
        Assert.Equal("Urea 15-40|Creatinine |Uric acid ", string.Join("|", opened.GetProperty("TestItemList").EnumerateArray().Select(i => $"{i.GetProperty("ItemName")} {i.GetProperty("NormalRange")}")));
        var last = opened.GetProperty("TestItemList")[2].GetProperty("TestItemID").GetInt32();
        // DeleteRow takes the grid index and the stored item ID and replies "1"; the removal
        // reaches the database, since reopening gives two items.
        Assert.Equal("1", (await site.CallAsync(Lab.Test, "DeleteRow", new { RowIndex = 2, ItemID = last })).GetString());
        Assert.Equal(2, (await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList").GetArrayLength());
    }

    [Fact]
    public async Task FailedSaveLeavesNoHalfSavedTest()
    {
        using var site = await Lab.OnPageAsync("lab.failed", "Investigation");
        // The second item's unit is 60 "x" characters, which makes the save fail with MessageID 0;
        // the counts below show that neither the test nor the first item's row was left behind.
        var saved = await Lab.SaveTestAsync(site, "LT3", Lab.Group("lab.failed"), ("Sodium", "mmol/L"), ("Potassium", new string('x', 60)));
        Assert.Equal(0, saved.GetProperty("MessageID").GetInt32());
        Assert.Equal(0L, Db.Scalar("select count(*) from LabMaster_Test where TestCode = 'LT3'"));
        Assert.Equal(0L, Db.Scalar("select count(*) from LabMaster_TestItem where ItemName in ('Sodium', 'Potassium')"));
        // CodeExist replies "" when no test has the code and the TestID as a string when one does.
        Assert.Equal("", (await site.CallAsync(Lab.Test, "CodeExist", new { Code = "LT3" })).GetString());
    }

    [Fact]
    public async Task DuplicateCodeIsFoundAndABookedTestIsNotDeleted()
    {
        using var site = await Lab.OnPageAsync("lab.delete", "Investigation");
        var group = Lab.Group("lab.delete");
        var booked = (await Lab.SaveTestAsync(site, "LT4", group, ("Glucose", "mg/dl"))).GetProperty("MessageID").GetInt32();
        var free = (await Lab.SaveTestAsync(site, "LT5", group, ("HbA1c", "%"))).GetProperty("MessageID").GetInt32();
        Assert.Equal(booked.ToString(), (await site.CallAsync(Lab.Test, "CodeExist", new { Code = "LT4" })).GetString());
        // An order line pointing at the test marks it as booked, which is what blocks its
        // deletion.
        Db.Scalar("insert into Bill_OrderDetail (ItemID) values (@t)", ("t", booked));

        // A booked test is refused with MessageID 0; the free one is deleted with (1, "Work
        // Done").
        Assert.Equal((0, "Investigation Use in Booking"), Lab.Message(await site.CallAsync(Lab.Test, "DeleteInvestigationByID", new { ID = booked })));
        Assert.Equal((1, "Work Done"), Lab.Message(await site.CallAsync(Lab.Test, "DeleteInvestigationByID", new { ID = free })));
        // Detail "A" lists every test matching "test"; of the two codes only LT4 must still be
        // there, and Single throws if both or neither are.
        Assert.Equal("LT4", Lab.Names(await site.CallAsync(Lab.Test, "GetInvestigationInfoDetail", new { InvestigationDetail = "test", Detail = "A" }), "TestCode").Split('|').Single(c => c is "LT4" or "LT5"));
        Assert.Equal("", (await site.CallAsync(Lab.Test, "CodeExist", new { Code = "LT5" })).GetString());

        // A site that never signed in gets status 403 for the delete; CallRawAsync hands back the
        // raw response so the status can be read.
        using var signedOut = new Site();
        Assert.Equal(403, (int)(await signedOut.CallRawAsync(Lab.Test, "DeleteInvestigationByID", new { ID = booked })).StatusCode);
    }

    [Fact]
    public async Task ItemsOfAnotherTestAreCopiedInByCodeAndRemovedAgain()
    {
        using var site = await Lab.OnPageAsync("lab.copy", "Investigation");
        var group = Lab.Group("lab.copy");
        await Lab.SaveTestAsync(site, "LT6", group, ("Hb", "g/dl"), ("PCV", "%"));
        await site.CallAsync(Lab.Test, "ItemClear");
        // Two rows are built by hand: ESR at row 0, then a new row at 1 whose item name is a code
        // reference.
        await site.CallAsync(Lab.Test, "AddRow", new { RowIndex = -1 });
        await site.CallAsync(Lab.Test, "GetInvestigationItemDetail", new { ColName = "ItemName", ColValue = "ESR", RowIndex = 0 });
        await site.CallAsync(Lab.Test, "AddRow", new { RowIndex = 0 });
        // An item name of "$" plus a test code copies that test's items into the grid, giving ESR,
        // Hb, PCV and an empty last row.
        var grid = await site.CallAsync(Lab.Test, "GetInvestigationItemDetail", new { ColName = "ItemName", ColValue = "$LT6", RowIndex = 1 });
        Assert.Equal("ESR|Hb|PCV|", Lab.Names(grid, "ItemName"));
        var id = (await site.CallAsync(Lab.Test, "Save", new { obj = new { TestID = 0, TestCode = "LT7", TestName = "Blood", GroupID = group, Active = true } })).GetProperty("MessageID").GetInt32();

        await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id });
        // "#" plus the same code removes the copied items again; reopening without another Save
        // gives the same ESR list as the grid.
        Assert.Equal("ESR|", Lab.Names(await site.CallAsync(Lab.Test, "GetInvestigationItemDetail", new { ColName = "ItemName", ColValue = "#LT6", RowIndex = 1 }), "ItemName"));
        Assert.Equal("ESR|", Lab.Names((await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList"), "ItemName"));
    }

    [Fact]
    public async Task WorksheetInsertBlockAndClosingCommentAreKept()
    {
        using var site = await Lab.OnPageAsync("lab.texts", "Investigation");
        // Both items have empty units; the first one is the target of the insert block below.
        var id = (await Lab.SaveTestAsync(site, "LT8", Lab.Group("lab.texts"), ("Culture", ""), ("Remarks", ""))).GetProperty("MessageID").GetInt32();
        var items = (await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList");
        var first = items[0].GetProperty("TestItemID").GetInt32();

        // SaveworksheetDetail replies "1", and the worksheet comes back as plain text and HTML
        // joined by "~".
        Assert.Equal("1", (await site.CallAsync(Lab.Test, "SaveworksheetDetail", new { ID = id, worksheet = "Plate it", worksheethtml = "<p>Plate it</p>" })).GetString());
        Assert.Equal("Plate it~<p>Plate it</p>", (await site.CallAsync(Lab.Test, "GetWorksheetDetail", new { ID = id })).GetString());
        // Before any insert is saved the item's insert block reads back as "".
        Assert.Equal("", (await site.CallAsync(Lab.Test, "GetInsertDetail", new { ID = first })).GetString());
        await site.CallAsync(Lab.Test, "SaveInsertDetail", new { ID = first, Inserthtml = "<i>organism</i>" });
        Assert.Equal("<i>organism</i>", (await site.CallAsync(Lab.Test, "GetInsertDetail", new { ID = first })).GetString());
        // The closing comment is stored against the test, not an item.
        await site.CallAsync(Lab.Test, "SaveResultDetail", new { ID = id, Commenthtml = "<p>Closing</p>" });
        Assert.Equal("<p>Closing</p>", (await site.CallAsync(Lab.Test, "GetCommentDetail", new { ID = id })).GetString());
        var reopened = (await site.CallAsync(Lab.Test, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList");
        // After the saves the first item's Result reads "{I}" and the last one's "{C}".
        Assert.Equal("{I}|{C}", Lab.Names(reopened, "Result"));
    }

    [Fact]
    public async Task CombosOfferTheLiveRowsAndTellWhetherAGroupNeedsASample()
    {
        using var site = await Lab.OnPageAsync("lab.combos", "Investigation");
        var withSample = Lab.Group("lab.combos sample", true);
        var without = Lab.Group("lab.combos none");
        // Both inserts run in one Scalar call: a method row for the method combo and a comment
        // head flagged Deleted.
        Db.Scalar("insert into Method_MethodDetail (Name) values ('lab.combos method'); insert into LabMaster_CommentDetail (CommentHead, Deleted) values ('lab.combos gone', true)");
        // The bars around the name match it as a whole entry; the leading bar also needs some
        // entry listed before it.
        Assert.Contains("|lab.combos sample|", Lab.Names(await site.CallAsync(Lab.Test, "BindComboBox", new { BindFor = "ddlgroup", status = "" }), "Groupname") + "|");
        Assert.Contains("lab.combos method", Lab.Names(await site.CallAsync(Lab.Test, "BindComboBox", new { BindFor = "ddlmethod", status = "" }), "MethodName"));
        // A comment head flagged Deleted is not offered.
        Assert.DoesNotContain("lab.combos gone", Lab.Names(await site.CallAsync(Lab.Test, "BindComboBox", new { BindFor = "ddlcommentHead", status = "" }), "CommentHead"));
        // Status "RT" picks the report types; the first entry stays in place and the rest are
        // sorted, so only their set is checked, not their order.
        var reportTypes = Lab.Names(await site.CallAsync(Lab.Test, "BindComboBox", new { BindFor = "ddlreporttype", status = "RT" }), "HeadDetailName").Split('|');
        Assert.Equal("Choose|Pathology|Radiology", reportTypes[0] + "|" + string.Join("|", reportTypes.Skip(1).Order()));
        // GetSampleDetail answers with MessageID 1 and the group's SampleRequired flag as "True"
        // or "False".
        Assert.Equal((1, "True"), Lab.Message(await site.CallAsync(Lab.Test, "GetSampleDetail", new { ID = withSample })));
        Assert.Equal((1, "False"), Lab.Message(await site.CallAsync(Lab.Test, "GetSampleDetail", new { ID = without })));
    }
}

/// <summary>Profiles and packages with their member tests, sample types, canned comments.</summary>
public class LabPanelTests
{
    /// <summary>
    /// Saves three single-item tests, prefix plus A, B and C, in one new group and returns their
    /// TestIDs in that order; their names are the codes plus " test".
    /// </summary>
    private static async Task<(int, int, int)> ThreeTestsAsync(Site site, string prefix)
    {
        var group = Lab.Group(prefix);
        var ids = new List<int>();
        foreach (var code in new[] { "A", "B", "C" })
            ids.Add((await Lab.SaveTestAsync(site, prefix + code, group, ("Item " + code, ""))).GetProperty("MessageID").GetInt32());
        return (ids[0], ids[1], ids[2]);
    }

    [Fact]
    public async Task ProfileIsSavedWithItsMemberTestsAndABookedOneIsNotDeleted()
    {
        using var site = await Lab.OnPageAsync("lab.profile", "Investigation Profile");
        var (a, b, c) = await ThreeTestsAsync(site, "PF");
        // SearchInvestigation replies with plain strings of test name and TestID joined by "~".
        Assert.Equal($"PFA test~{a}|PFB test~{b}|PFC test~{c}", string.Join("|", (await site.CallAsync(Lab.Profile, "SearchInvestigation", new { InvestigationDetail = "PF" })).EnumerateArray()));
        // Each call adds that test to the profile's session grid.
        foreach (var t in new[] { a, b, c }) await site.CallAsync(Lab.Profile, "GetProfileInvestigation", new { TestID = t });
        // Adding B a second time replies null and CheckTestIDExist reports it present; the saved
        // profile below holds B at most once.
        Assert.Equal(JsonValueKind.Null, (await site.CallAsync(Lab.Profile, "GetProfileInvestigation", new { TestID = b })).ValueKind);
        Assert.True((await site.CallAsync(Lab.Profile, "CheckTestIDExist", new { TestID = b })).GetBoolean());
        // Row 1 is B, so the saved profile holds A and C.
        Assert.Equal("1", (await site.CallAsync(Lab.Profile, "DeleteRow", new { RowIndex = 1 })).GetString());
        var saved = await site.CallAsync(Lab.Profile, "Save", new { obj = new { TestID = 0, TestCode = "PF", TestName = "PF panel", IsProfile = true, Active = true } });
        var id = saved.GetProperty("MessageID").GetInt32();
        Assert.Equal("Save Done", saved.GetProperty("MessageName").GetString());

        Assert.Equal("PF", Lab.Names(await site.CallAsync(Lab.Profile, "GetInvestigationInfoDetail", new { InvestigationDetail = "PF panel" }), "TestCode"));
        await site.CallAsync(Lab.Profile, "ItemClear");
        // ItemClear before opening keeps the grid to the stored members only.
        var opened = (await site.CallAsync(Lab.Profile, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList");
        Assert.Equal("PFA|PFC", Lab.Names(opened, "TestCode"));
        // The first element carries all member TestIDs joined by commas as ISN and their codes
        // joined by commas as ItemName.
        Assert.Equal($"{a},{c} PFA,PFC", $"{opened[0].GetProperty("ISN")} {opened[0].GetProperty("ItemName")}");
        await site.CallAsync(Lab.Profile, "DeleteRow", new { RowIndex = 0 });
        // Saving with the profile's own ID after removing row 0 leaves only C as a member.
        await site.CallAsync(Lab.Profile, "Save", new { obj = new { TestID = id, TestCode = "PF", TestName = "PF panel", IsProfile = true, Active = true } });
        Assert.Equal("PFC", Lab.Names((await site.CallAsync(Lab.Profile, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList"), "TestCode"));
        // The Test page's name search does not list the profile.
        Assert.Equal(0, (await site.CallAsync(Lab.Test, "GetInvestigationInfoDetail", new { InvestigationDetail = "PF panel", Detail = "C" })).GetArrayLength());

        // An order line flagged IsProfile books the profile, so the delete below is refused and
        // the profile is still listed.
        Db.Scalar("insert into Bill_OrderDetail (ItemID, IsProfile) values (@t, true)", ("t", id));
        Assert.Equal((0, "Investigation Use in Booking"), Lab.Message(await site.CallAsync(Lab.Profile, "DeleteProfileByID", new { ID = id })));
        Assert.Equal(1, (await site.CallAsync(Lab.Profile, "GetInvestigationInfoDetail", new { InvestigationDetail = "PF panel" })).GetArrayLength());
    }

    [Fact]
    public async Task PackageTakesPlainTestsOnlyAndIsDeletedWhenNotBooked()
    {
        using var site = await Lab.OnPageAsync("lab.package", "Investigation Package");
        var (a, b, _) = await ThreeTestsAsync(site, "PK");
        // Makes a profile holding test A, so the package search below can be checked against it.
        await site.CallAsync(Lab.Profile, "GetProfileInvestigation", new { TestID = a });
        await site.CallAsync(Lab.Profile, "Save", new { obj = new { TestID = 0, TestCode = "PKP", TestName = "PK profile", IsProfile = true, Active = true } });
        // The package page's search lists the three plain tests but not the profile; the "~" and
        // TestID part of each entry is dropped before comparing.
        Assert.Equal("PKA test|PKB test|PKC test", string.Join("|", (await site.CallAsync(Lab.Package, "SearchInvestigation", new { InvestigationDetail = "PK" })).EnumerateArray().Select(e => e.GetString().Split('~')[0])));

        await site.CallAsync(Lab.Package, "ItemClear");
        foreach (var t in new[] { a, b }) await site.CallAsync(Lab.Package, "GetProfileInvestigation", new { TestID = t });
        // A package is saved with both IsProfile and IsProcedure set.
        var id = (await site.CallAsync(Lab.Package, "Save", new { obj = new { TestID = 0, TestCode = "PKG", TestName = "PK package", IsProfile = true, IsProcedure = true, Active = true } })).GetProperty("MessageID").GetInt32();
        // The package search for "PK" lists only PKG, not the plain tests or the PKP profile.
        Assert.Equal("PKG", Lab.Names(await site.CallAsync(Lab.Package, "GetInvestigationInfoDetail", new { InvestigationDetail = "PK" }), "TestCode"));
        Assert.Equal("PKA|PKB", Lab.Names((await site.CallAsync(Lab.Package, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList"), "TestCode"));
        await site.CallAsync(Lab.Package, "DeleteRow", new { RowIndex = 0 });
        await site.CallAsync(Lab.Package, "Save", new { obj = new { TestID = id, TestCode = "PKG", TestName = "PK package", IsProfile = true, IsProcedure = true, Active = true } });
        Assert.Equal("PKB", Lab.Names((await site.CallAsync(Lab.Package, "GetInvestigationByID", new { ID = id })).GetProperty("TestItemList"), "TestCode"));
        // With no order line pointing at it the package is deleted, and the search then finds
        // nothing.
        Assert.Equal((1, "Work Done"), Lab.Message(await site.CallAsync(Lab.Package, "DeleteProfileByID", new { ID = id })));
        Assert.Equal(0, (await site.CallAsync(Lab.Package, "GetInvestigationInfoDetail", new { InvestigationDetail = "PK" })).GetArrayLength());
    }

    [Theory]
    [InlineData("Navigation/Labourtary/SampleDetail.aspx", "Sample Type", "SampleID", "SampleName", "GetSampleInfoDetail", "GetSampleInfoByID", "DeleteSampleInfoByID")]
    [InlineData("Navigation/Labourtary/InvestigationComment.aspx", "Investigation Comment", "CommentID", "CommentHead", "GetCommentInfoDetail", "GetCommentInfoByID", "DeleteCommentByID")]
    public async Task SampleTypesAndCommentsAreSavedCheckedModifiedAndDeleted(string page, string menu, string key, string name, string list, string open, string delete)
    {
        using var site = await Lab.OnPageAsync("lab." + key, menu);
        // One dictionary holds the fields of both forms, keyed by the page's own ID and name keys,
        // so the same row serves the sample type and the comment page.
        var row = new Dictionary<string, object> { [key] = 0, [name] = key + " one", ["Container"] = "Red top", ["Prefix"] = "S", ["StartNumber"] = 100, ["Format"] = "0000", ["CommentHtml"] = "<p>Note</p>", ["Active"] = true };
        var saved = await site.CallAsync(page, "Save", new { obj = row });
        var id = saved.GetProperty("MessageID").GetInt32();
        Assert.Equal("Save Done", saved.GetProperty("MessageName").GetString());
        // CodeAvailable replies "OK" for a name that is already saved and "" for one that is not.
        Assert.Equal("OK", (await site.CallAsync(page, "CodeAvailable", new { Code = key + " one" })).GetString());
        Assert.Equal("", (await site.CallAsync(page, "CodeAvailable", new { Code = key + " two" })).GetString());

        // The same row is sent again with the new ID and a new name, which makes Save modify
        // instead of insert.
        row[key] = id; row[name] = key + " two";
        Assert.Equal((id, "Modify Done"), Lab.Message(await site.CallAsync(page, "Save", new { obj = row })));
        var opened = await site.CallAsync(page, open, new { ID = id });
        Assert.Equal(key + " two", opened.GetProperty(name).GetString());
        // Checks the fields that differ by form: container and start number for sample types, the
        // HTML for comments.
        Assert.Equal(key == "SampleID" ? "Red top 100" : "<p>Note</p>", key == "SampleID" ? $"{opened.GetProperty("Container")} {opened.GetProperty("StartNumber")}" : opened.GetProperty("CommentHtml").GetString());
        Assert.Contains(key + " two", Lab.Names(await site.CallAsync(page, list), name));
        Assert.Equal((1, "Work Done"), Lab.Message(await site.CallAsync(page, delete, new { ID = id })));
        Assert.DoesNotContain(key + " two", Lab.Names(await site.CallAsync(page, list), name));
    }
}

/// <summary>Rate lists per party and patient type, analysers and their order / result logs.</summary>
public class LabRateAndMachineTests
{
    private const string Rates = "Navigation/RateList/ItemRateList.aspx";
    /// <summary>
    /// The patient type ID where these page methods take it as a string; the list calls pass the
    /// same value as the number 3000.
    /// </summary>
    private const string General = "3000";

    [Fact]
    public async Task RateSavedForACentreComesBackInItsListAndInItsCopy()
    {
        using var site = await Lab.OnPageAsync("lab.rates", "Item Rate List");
        var test = (await Lab.SaveTestAsync(site, "RT1", Lab.Group("lab.rates"), ("Lipase", "U/L"))).GetProperty("MessageID").GetInt32();
        var other = (await Lab.SaveTestAsync(site, "RT2", Lab.Group("lab.rates 2"), ("Amylase", "U/L"))).GetProperty("MessageID").GetInt32();
        // Both centres are flagged IsRateList so they can be offered as rate list targets.
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName, IsRateList) values ('RTA', 'Rate centre A', true) returning CentreID");
        var copy = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName, IsRateList) values ('RTB', 'Rate centre B', true) returning CentreID");
        Assert.Contains("General", Lab.Names(await site.CallAsync(Rates, "BindComboBox", new { BindFor = "ddlpatienttype", Code = "", ID = 0 }), "HeadDetailName"));
        Assert.Contains("Rate centre A", Lab.Names(await site.CallAsync(Rates, "BindComboBox", new { BindFor = "ddlto", Code = "0", ID = 0 }), "HeadDetailName"));
        // With ID set to the centre itself, the "from" combo leaves that centre out.
        Assert.DoesNotContain("Rate centre A", Lab.Names(await site.CallAsync(Rates, "BindComboBox", new { BindFor = "ddlfrom", Code = "0", ID = centre }), "HeadDetailName"));

        Assert.Contains("RT1 test", Lab.Names(await site.CallAsync(Rates, "GetTestList"), "TestName"));
        // UpdateDetail edits one cell of the session rate grid, named by field, row index and
        // TestID, before anything is saved.
        await site.CallAsync(Rates, "UpdateDetail", new { Field = "NormalRate", Value = 250.5m, Index = 0, TestID = test });
        await site.CallAsync(Rates, "UpdateDetail", new { Field = "NightRate", Value = 300m, Index = 0, TestID = test });
        // Type "0" with the centre's ID saves the grid as that centre's rate list for the patient
        // type and replies "1".
        Assert.Equal("1", (await site.CallAsync(Rates, "SaveRateList", new { Type = "0", TypeID = centre.ToString(), PatientTypeID = General })).GetString());
        // Picks the one row of the list for the given test and formats its name and two rates;
        // Single throws if the test is missing or listed twice.
        string Rate(JsonElement list, int id) => list.EnumerateArray().Where(r => r.GetProperty("TestID").GetInt32() == id)
            .Select(r => $"{r.GetProperty("TestName")} {r.GetProperty("NormalRate")} {r.GetProperty("NightRate")}").Single();
        var saved = await site.CallAsync(Rates, "GetRateListDetail", new { PatientTypeID = 3000, Type = 0, TypeID = centre });
        // The list shows the test name as code, " | ", name, and rates with two decimals, so 250.5
        // reads "250.50".
        Assert.Equal("RT1 | RT1 test 250.50 300.00", Rate(saved, test));

        await site.CallAsync(Rates, "UpdateDetail", new { Field = "NormalRate", Value = 275m, Index = 0, TestID = test });
        await site.CallAsync(Rates, "SaveRateList", new { Type = "0", TypeID = centre.ToString(), PatientTypeID = General });
        // Copying into the second centre after saving the edited rate gives it the same rates, and
        // the count below shows one row for the test there.
        Assert.Equal("1", (await site.CallAsync(Rates, "CopyRateList", new { Type = "0", TypeID = copy.ToString(), PatientTypeID = General })).GetString());
        Assert.Equal("RT1 | RT1 test 275.00 300.00", Rate(await site.CallAsync(Rates, "GetRateListDetail", new { PatientTypeID = 3000, Type = 0, TypeID = centre }), test));
        Assert.Equal("RT1 | RT1 test 275.00 300.00", Rate(await site.CallAsync(Rates, "GetRateListDetail", new { PatientTypeID = 3000, Type = 0, TypeID = copy }), test));
        Assert.Equal(1L, Db.Scalar("select count(*) from Rate_MasterRateList where TypeID = @c and ItemID = @t", ("c", copy), ("t", test)));

        // A third centre has no rates yet, so RT2 is offered among its remaining investigations.
        var third = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName, IsRateList) values ('RTC', 'Rate centre C', true) returning CentreID");
        Assert.Contains("RT2 | RT2 test", Lab.Names(await site.CallAsync(Rates, "BindInvestigation", new { BindFor = "ddlremaininvestigation", Code = "0", ID = third, PatientTypeID = 3000 }), "HeadDetailName"));
        // Adding RT2 takes it off the remaining list and gives it zero rates, shown as "0.00
        // 0.00".
        Assert.Equal("1", (await site.CallAsync(Rates, "AddNewInvestigation", new { ItemID = other, Type = "0", TypeID = third.ToString(), PatientTypeID = General })).GetString());
        Assert.DoesNotContain("RT2 | RT2 test", Lab.Names(await site.CallAsync(Rates, "BindInvestigation", new { BindFor = "ddlremaininvestigation", Code = "0", ID = third, PatientTypeID = 3000 }), "HeadDetailName"));
        Assert.Equal("RT2 | RT2 test 0.00 0.00", Rate(await site.CallAsync(Rates, "GetRateListDetail", new { PatientTypeID = 3000, Type = 0, TypeID = third }), other));

        // A user with userType 1 loads the test list, then gets null from each write, and the
        // third centre still holds only its one row.
        Db.CreateUser("lab.rates.none", userType: 1);
        using var refused = await Site.SignedInAsync("lab.rates.none");
        await refused.CallAsync(Rates, "GetTestList");
        foreach (var method in new[] { "SaveRateList", "CopyRateList", "AddNewInvestigation" })
            Assert.Equal(JsonValueKind.Null, (await refused.CallAsync(Rates, method, new { ItemID = test, Type = "0", TypeID = third.ToString(), PatientTypeID = General })).ValueKind);
        Assert.Equal(1L, Db.Scalar("select count(*) from Rate_MasterRateList where TypeID = @c", ("c", third)));
    }

    [Fact]
    public async Task AnalyserIsSavedOpenedModifiedAndDeleted()
    {
        const string page = "Navigation/Machine/MachineDetail.aspx";
        using var site = await Lab.OnPageAsync("lab.machine", "Machine");
        // Keys follow the page's field names as spelled; the second Save changes only the ID and
        // BaurdRate.
        var machine = new Dictionary<string, object> { ["MachineID"] = 0, ["MachineNumber"] = 7, ["MachineCode"] = "XL", ["MachineName"] = "lab.machine XL", ["MachinePort"] = "COM3", ["BaurdRate"] = "9600", ["IPAddressNo"] = "127.0.0.1", ["IPPort"] = "5100", ["IsMachinePort"] = true, ["TransferType"] = "Bi", ["Active"] = true };
        var id = (await site.CallAsync(page, "Save", new { obj = machine })).GetProperty("MessageID").GetInt32();
        machine["MachineID"] = id; machine["BaurdRate"] = "19200";
        Assert.Equal((id, "Modify Done"), Lab.Message(await site.CallAsync(page, "Save", new { obj = machine })));
        var opened = await site.CallAsync(page, "GetMachineByID", new { ID = id });
        Assert.Equal("7 XL COM3 19200 5100 True", $"{opened.GetProperty("MachineNumber")} {opened.GetProperty("MachineCode")} {opened.GetProperty("MachinePort")} {opened.GetProperty("BaurdRate")} {opened.GetProperty("IPPort")} {opened.GetProperty("IsMachinePort").GetBoolean()}");
        // A saved analyser is offered in the Test page's machine combo.
        Assert.Contains("lab.machine XL", Lab.Names(await site.CallAsync(Lab.Test, "BindComboBox", new { BindFor = "ddlmachine", status = "" }), "MachineName"));
        Assert.Equal((1, "Work Done"), Lab.Message(await site.CallAsync(page, "DeleteMachine", new { ID = id })));
        // After DeleteMachine the analyser is gone from the page's list.
        Assert.DoesNotContain("lab.machine XL", Lab.Names(await site.CallAsync(page, "GetMachineDetail"), "MachineName"));
    }

    [Fact]
    public async Task AnalyserLogsShowTheUsersCentresRowsOfThePeriod()
    {
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values ('MLOG', 'Log centre') returning CentreID");
        var user = Db.CreateUser("lab.logs", centre);
        // The user is given the new centre and a permission row for it, which the logs below
        // filter by.
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", centre));
        var today = DateTime.Today.AddHours(10);
        // Of the four sample rows only ML1 fits the user's centre, today's period and not being
        // deleted; ML2 is in another centre, ML3 is three days old and ML4 is flagged Deleted.
        foreach (var (sample, centreId, date, deleted) in new[] { ("ML1", centre, today, false), ("ML2", 1, today, false), ("ML3", centre, today.AddDays(-3), false), ("ML4", centre, today, true) })
        {
            Db.Scalar("insert into Machine_OrderDetail (SampleNo, TestCode, Name, Age, AgeType, Sex, CentreID, TransferDate, Deleted) values (@s, 'GLU', 'Asha', 34, 'Y', 'F', @c, @d, @x)",
                ("s", sample), ("c", centreId), ("d", date), ("x", deleted));
            Db.Scalar("insert into Machine_MachineInterfacingResult (SampleNo, TestCode, Result, Units, MachineDate, Deleted) values (@s, 'GLU', '98', 'mg/dl', @d, @x)", ("s", sample), ("d", date), ("x", deleted));
        }
        using var site = await Site.SignedInAsync("lab.logs");
        await site.OpenAsync("Machine Order");
        // Dates go as dd/MM/yyyy with ToDate one day ahead so that rows stamped 10:00 today fall
        // inside; PatientFilter "ML" matches the sample numbers.
        var period = new { FromDate = DateTime.Today.ToString("dd/MM/yyyy"), ToDate = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), PatientFilter = "ML" };
        var orders = await site.CallAsync("Navigation/Machine/MachineOrderDetail.aspx", "BindMachineOrderDetail", period);
        // Orders show the centre's Code; the results below show its name and join age, age type
        // and sex as "34 Y/F".
        Assert.Equal("ML1 GLU Asha MLOG", string.Join("|", orders.EnumerateArray().Select(o => $"{o.GetProperty("SampleNo")} {o.GetProperty("TestCode")} {o.GetProperty("Name")} {o.GetProperty("CentreCode")}")));
        var results = await site.CallAsync("Navigation/Machine/MachineResultDetail.aspx", "BindMachineResultDetail", period);
        Assert.Equal("ML1 98 mg/dl Asha 34 Y/F Log centre", string.Join("|", results.EnumerateArray().Select(r => $"{r.GetProperty("SampleNo")} {r.GetProperty("Result")} {r.GetProperty("Units")} {r.GetProperty("PatientName")} {r.GetProperty("AgeSex")} {r.GetProperty("CentreDetail")}")));
    }
}
