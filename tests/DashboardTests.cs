/*
 * Checks the dashboard's page methods on two seeded bills of a centre that has no other bills: one
 * dated today for 500 with 200 paid, and one dated twenty days earlier for 300 paid in full.
 * SignedInOnBills seeds the centre, the user and these bills and signs that user in, and each test
 * then asks for every period type with both dates set to the older day. The expected counts,
 * totals, balances and bill lists show which bills each period takes in.
 */
namespace SelriNo.Tests;

/// <summary>The dashboard's figures and bill list, for each period, on bills of a centre of its own.</summary>
public class DashboardTests
{
    private static readonly DateTime Today = DateTime.Today;
    private static readonly DateTime TwentyDaysAgo = DateTime.Today.AddDays(-20);

    private static async Task<Site> SignedInOnBills(string name)
    {
        var centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName) values (@n, @n) returning CentreID", ("n", name));
        var user = Db.CreateUser(name, centre);
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", centre));
        var patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, Mobile) values (@n, 'Test Patient', '9000000009') returning PatientID", ("n", name));
        // Today's bill leaves 300 owed and the older bill leaves nothing, so a period covering
        // both is expected to total 800 with 300 owed.
        foreach (var (no, date, net, paid) in new[] { (name + "-1", Today, 500m, 200m), (name + "-2", TwentyDaysAgo, 300m, 300m) })
        {
            var bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillOpenDate, NetAmount, CentreID) values (@p, @no, @d, @net, @c) returning BillID",
                ("p", patient), ("no", no), ("d", date), ("net", net), ("c", centre));
            Db.Scalar("insert into Bill_ReceiptDetail (BillID, PaidAmount, ReceiptDate) values (@b, @paid, @d)", ("b", bill), ("paid", paid), ("d", date));
        }
        return await Site.SignedInAsync(name);
    }

    [Fact]
    public async Task FiguresCountTheBillsOfEachPeriod()
    {
        using var site = await SignedInOnBills("dash.figures");
        var old = TwentyDaysAgo.ToString("dd/MM/yyyy");
        // D and C are expected to follow the given date and see only the older bill, W only
        // today's bill (500, 300 owed), while M and Y take in both bills: 2 bookings, 800.00 and
        // 300.00.
        foreach (var (type, bookings, amount, balance) in new[] { ("D", "1", "300.00", "0.00"), ("C", "1", "300.00", "0.00"), ("W", "1", "500.00", "300.00"), ("M", "2", "800.00", "300.00"), ("Y", "2", "800.00", "300.00") })
        {
            var args = new { Type = type, FromDate = old, ToDate = old };
            var figures = await site.CallAsync("Navigation/Dashboard/UserHome.aspx", "GetInformationDetail", args);
            Assert.Equal((type, bookings, amount, balance), (type, figures.GetProperty("TotalBooking").GetString(),
                figures.GetProperty("TotalBookingAmount").GetString(), figures.GetProperty("TotalBalance").GetString()));
            var pie = await site.CallAsync("Navigation/Dashboard/UserHome.aspx", "GetPieDetail", args);
            Assert.Equal(bookings, pie[0].GetProperty("TotalBooking").GetString());
        }
        // A FromDate in yyyy-MM-dd form instead of dd/MM/yyyy is expected to make the method
        // return JSON null instead of figures.
        var wrongDate = await site.CallAsync("Navigation/Dashboard/UserHome.aspx", "GetInformationDetail", new { Type = "D", FromDate = "2026-12-14", ToDate = old });
        Assert.Equal(System.Text.Json.JsonValueKind.Null, wrongDate.ValueKind);
    }

    [Fact]
    public async Task BillListShowsTheBillsOfEachPeriodWithTheirBalance()
    {
        using var site = await SignedInOnBills("dash.bills");
        var old = TwentyDaysAgo.ToString("dd/MM/yyyy");
        // The periods are the same as for the figures; the unknown type "X" is expected to return
        // an empty list.
        foreach (var (type, bills) in new[] { ("D", "dash.bills-2"), ("C", "dash.bills-2"), ("W", "dash.bills-1"), ("M", "dash.bills-1 dash.bills-2"), ("Y", "dash.bills-1 dash.bills-2"), ("X", "") })
        {
            var list = await site.CallAsync("Navigation/Dashboard/UserHome.aspx", "GetBillDetail", new { Type = type, FromDate = old, ToDate = old });
            Assert.Equal((type, bills), (type, string.Join(" ", list.EnumerateArray().Select(b => b.GetProperty("BillNo").GetString()))));
        }
        var month = await site.CallAsync("Navigation/Dashboard/UserHome.aspx", "GetBillDetail", new { Type = "M", FromDate = old, ToDate = old });
        // The first row of the month list is expected to be today's bill, status "B" with 200.00
        // paid, so the list is expected to put the newest bill first.
        Assert.Equal(("B", "200.00", "dash.bills"), (month[0].GetProperty("Status").GetString(), month[0].GetProperty("TotalPaidAmount").GetString(), month[0].GetProperty("CentreName").GetString()));
        Assert.Equal(Today.ToString("dd/MM/yyyy"), month[0].GetProperty("BillOpenDate").GetString());
    }
}
