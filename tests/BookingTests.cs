/*
 * Drives the page methods of the booking modify page through a signed-in Site. Booking.Make seeds
 * by SQL a bill with two of three rated tests, and ChangeAndSave runs the cart steps in order:
 * GetBookingDetail loads the bill into the session cart, SaveInvestigation adds a line, DeleteRow
 * removes one by position and SaveBooking saves the edited bill and receipt. Because the cart
 * lives in the session, all calls of one change use the same Site and GetBookingDetail must run
 * first. The tests check stored totals, coupon use, cancellation rules, lookups and the rate and
 * discount each cart line gets.
 */
using System.Text;
using System.Text.Json;

namespace SelriNo.Tests;

/// <summary>A booking opened into the session cart, changed, saved with its receipt, cancelled, printed.</summary>
public class BookingTests
{
    private const string Page = "Navigation/PathologyWorking/PatientBookingModify.aspx";

    /// <summary>A centre with a rate list, a doctor, a patient, three tests (100, 200, 300) and a bill by SQL
    /// holding the first two, paid 300.</summary>
    private sealed class Booking
    {
        public int Centre, Doctor, Patient, Bill;
        public int[] Tests = new int[3];

        public static Booking Make(string name)
        {
            var b = new Booking();
            // IsRateList is set on the centre, whose Type 0 rate list below prices the tests.
            b.Centre = (int)Db.Scalar("insert into Company_CentreDetail (Code, CentreName, IsRateList) values (@n, @n, true) returning CentreID", ("n", name));
            b.Doctor = (int)Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName, CentreID) values (@n, @n, @c) returning DoctorID", ("n", name), ("c", b.Centre));
            b.Patient = (int)Db.Scalar("insert into Patient_PatientDetail (UHID, PatientName, GenderID) values (@n, @n, 'Male') returning PatientID", ("n", name));
            Db.Scalar("insert into Patient_PatientRecord (PID, CentreID, AgeYear) values (@p, @c, 40)", ("p", b.Patient), ("c", b.Centre));
            for (int i = 0; i < 3; i++)
            {
                b.Tests[i] = (int)Db.Scalar("insert into LabMaster_Test (TestCode, TestName) values (@c, @c) returning TestID", ("c", $"{name}-T{i}"));
                // The centre rates are 100, 200 and 300 for tests 0, 1 and 2.
                Db.Scalar("insert into Rate_MasterRateList (Type, TypeID, ItemID, NormalRate) values (0, @c, @t, @r)", ("c", b.Centre), ("t", b.Tests[i]), ("r", 100m * (i + 1)));
            }
            // Bill and net amount 300 equal the two orders below, 100 + 200.
            b.Bill = (int)Db.Scalar("insert into Bill_BillDetail (RefID, BillNo, BillAmount, NetAmount, CentreID, RefDoctorID) values (@p, @n, 300, 300, @c, @d) returning BillID",
                ("p", b.Patient), ("n", name), ("c", b.Centre), ("d", b.Doctor));
            for (int i = 0; i < 2; i++)
                Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, ItemRate, ItemTotalAmount, ItemNetAmount) values (@b, @o, @t, @r, @r, @r)",
                    ("b", b.Bill), ("o", i + 1), ("t", b.Tests[i]), ("r", 100m * (i + 1)));
            // The receipt pays the full 300, so the bill starts with no balance.
            Db.Scalar("insert into Bill_ReceiptDetail (BillID, PayableAmount, PaidAmount, ReceiptNo) values (@b, 300, 300, @n)", ("b", b.Bill), ("n", name));
            return b;
        }

        /// <summary>Opens the bill into the cart, adds the third test, takes the second out, saves with the
        /// receipt paying the new total.</summary>
        public async Task<JsonElement> ChangeAndSave(Site site, string coupon = "")
        {
            // The reply's objbooking and objReceipt are reused, edited, as the bill and receipt of
            // the save.
            var open = await site.CallAsync(Page, "GetBookingDetail", new { BillID = Bill });
            var cart = await site.CallAsync(Page, "SaveInvestigation", new { ID = Tests[2].ToString(), Quantity = "1", PID = Patient.ToString(), CID = Centre.ToString(), DID = Doctor.ToString(), PCID = "0", TPAID = "0", Urgent = false });
            // The cart holds the bill's two orders and the added third test.
            Assert.Equal(3, cart.GetArrayLength());
            // DeleteRow takes a position, so the index of test 1 is looked up in the cart first;
            // the cart left is tests 0 and 2, 100 + 300 = 400.
            cart = await site.CallAsync(Page, "DeleteRow", new { RowIndex = cart.EnumerateArray().ToList().FindIndex(l => l.GetProperty("ItemID").GetInt32() == Tests[1]) });
            // Bill amounts go as strings and receipt amounts as numbers, all 400 to match the new
            // cart.
            var bill = Edit(open.GetProperty("objbooking"), ("BillAmount", "400"), ("NetAmount", "400"));
            var receipt = Edit(open.GetProperty("objReceipt"), ("PayableAmount", 400), ("PaidAmount", 400), ("IsCash", true), ("CashAmount", 400));
            // objr is sent as null; the coupon code is empty unless a test passes one.
            return await site.CallAsync(Page, "SaveBooking", new { pobj = new { DoctorID = Doctor, CentreID = Centre }, objr = (object)null, bobj = bill, robj = receipt, CouponCode = coupon });
        }

        /// <summary>
        /// Round-trips the reply object into a dictionary, drops its __type key and overwrites the
        /// given keys, adding any that are absent.
        /// </summary>
        private static Dictionary<string, object> Edit(JsonElement e, params (string, object)[] set)
        {
            var d = JsonSerializer.Deserialize<Dictionary<string, object>>(e.GetRawText());
            d.Remove("__type");
            foreach (var (k, v) in set) d[k] = v;
            return d;
        }
    }

    [Fact]
    public async Task ChangedBookingIsSavedWithItsReceiptAndPrints()
    {
        var b = Booking.Make("book.save");
        Db.CreateUser("book.save");
        using var site = await Site.SignedInAsync("book.save");
        await site.OpenAsync("Booking Modify");
        var saved = await b.ChangeAndSave(site);
        // MessageID 2 and the bill id as MessageName are the reply to a successful save.
        Assert.Equal((2, b.Bill.ToString()), (saved.GetProperty("MessageID").GetInt32(), saved.GetProperty("MessageName").GetString()));

        // The stored net 400, the test list T0,T2, the sum of undeleted orders 400 and a balance
        // of 0.00 all follow from the change.
        Assert.Equal("400.00 book.save-T0,book.save-T2 400.00 0.00", Db.Scalar(
            "select v.NetAmount || ' ' || b.TestList || ' ' || (select sum(ItemNetAmount) from Bill_OrderDetail where BillID = b.BillID and not Deleted) || ' ' || v.ReceiptBalance " +
            "from Bill_BillDetail b join View_BillBalanceDetail v on v.BillID = b.BillID where b.BillID = @b", ("b", b.Bill)));
        // The first kept order is test 0 with order number 1.
        Assert.Equal("1 book.save-T0", Db.Scalar("select o.OrderNo || ' ' || t.TestCode from Bill_OrderDetail o join LabMaster_Test t on t.TestID = o.ItemID where o.BillID = @b and not o.Deleted order by o.OrderID limit 1", ("b", b.Bill)));
        Assert.Equal("true 400.00", Db.Scalar("select IsCash || ' ' || CashAmount from Bill_ReceiptDetail where BillID = @b", ("b", b.Bill)));
        // The print URL comes back with a leading slash, trimmed so the Site takes it relative to
        // its root.
        var url = (await site.CallAsync(Page, "PrintPathologyBill", new { ID = b.Bill })).GetString();
        var pdf = await site.GetAsync(url.TrimStart('/'));
        Assert.Equal("application/pdf", pdf.Content.Headers.ContentType?.MediaType);
        Assert.Contains("book.save", Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync()));
    }

    [Fact]
    public async Task CouponIsRefusedOnceUsedAndBookingWithResultsIsNotCancelled()
    {
        var b = Booking.Make("book.coupon");
        Db.Scalar("insert into Coupon_CouponDetail (CouponCode, AuthorityID, DiscountPer) values ('BOOKC1', 7, 10)");
        var user = Db.CreateUser("book.coupon");
        using var site = await Site.SignedInAsync("book.coupon");
        await site.OpenAsync("Booking Modify");
        // An unused coupon is answered as authority id and discount percent joined by an asterisk,
        // 7*10.00 here.
        Assert.Equal("7*10.00", (await site.CallAsync(Page, "CheckCouponCode", new { Code = "BOOKC1" })).GetString());
        await b.ChangeAndSave(site, "BOOKC1");
        // After the save the same code is answered with an empty string, and the coupon row's
        // RefID holds the bill.
        Assert.Equal("", (await site.CallAsync(Page, "CheckCouponCode", new { Code = "BOOKC1" })).GetString());
        Assert.Equal(b.Bill, (int)Db.Scalar("select RefID from Coupon_CouponDetail where CouponCode = 'BOOKC1'"));

        // With no centre permission row for the user, DeleteBooking answers MessageID 0 and the
        // bill is not deleted.
        Assert.Equal(0, (await site.CallAsync(Page, "DeleteBooking", new { ID = b.Bill })).GetProperty("MessageID").GetInt32());
        Assert.Equal(false, Db.Scalar("select Deleted from Bill_BillDetail where BillID = @b", ("b", b.Bill)));
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", b.Centre));
        // With permission granted, a result row on the bill makes the cancel refused with a
        // message starting "Result Fill Selected Booking".
        Db.Scalar("insert into Labourtary_PathologyReporting (BillID, OrderID, TestResult) values (@b, 0, '1')", ("b", b.Bill));
        var refused = await site.CallAsync(Page, "DeleteBooking", new { ID = b.Bill });
        Assert.StartsWith("Result Fill Selected Booking", refused.GetProperty("MessageName").GetString());
        Db.Scalar("delete from Labourtary_PathologyReporting where BillID = @b", ("b", b.Bill));
        // Once the result row is gone the cancel answers "Work Done" and the bill is marked
        // Deleted.
        Assert.Equal("Work Done", (await site.CallAsync(Page, "DeleteBooking", new { ID = b.Bill })).GetProperty("MessageName").GetString());
        Assert.Equal(true, Db.Scalar("select Deleted from Bill_BillDetail where BillID = @b", ("b", b.Bill)));
    }

    [Fact]
    public async Task BookingListLookupsAndQuickDoctor()
    {
        var b = Booking.Make("book.list");
        Db.Scalar("insert into Company_ClientDetail (ClientName, CentreID) values ('book.list client', @c)", ("c", b.Centre));
        var user = Db.CreateUser("book.list", b.Centre);
        Db.Scalar("insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (@u, @c, true)", ("u", user), ("c", b.Centre));
        using var site = await Site.SignedInAsync("book.list");
        await site.OpenAsync("Booking Modify");
        // The patient's TPASponsorID of 5 comes back under the key TPASponserID.
        Db.Scalar("update Patient_PatientRecord set TPASponsorID = 5 where PID = @p", ("p", b.Patient));
        var patient = await site.CallAsync(Page, "GetPatientByID", new { ID = b.Patient });
        Assert.Equal("book.list book.list Male 5", string.Join(" ", new[] { "UHID", "PatientName", "GenderID", "TPASponserID" }.Select(k => patient.GetProperty(k).ToString())));
        var day = DateTime.Today.ToString("dd/MM/yyyy");
        // The booking list takes dd/MM/yyyy dates, today to tomorrow, and a patient filter; only
        // this bill matches.
        var list = await site.CallAsync(Page, "GetBookingPatientDetail", new { FromDate = day, ToDate = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), PatientFilter = "book.list" });
        Assert.Equal(b.Bill, list.EnumerateArray().Single().GetProperty("BillID").GetInt32());
        var found = await site.CallAsync(Page, "SearchInvestigation", new { InvestigationDetail = "book.list-T1", PID = "0", Gender = "" });
        // A search answer is the code and name joined by " | ", then an asterisk and the test id.
        Assert.Equal($"book.list-T1 | book.list-T1*{b.Tests[1]}", found.EnumerateArray().Single().GetString());
        // The client added for the centre is the second entry of the client list.
        Assert.Equal("book.list client", (await site.CallAsync(Page, "BindComboBox", new { BindFor = "ddlclient", Code = b.Centre.ToString() }))[1].GetProperty("ClientName").GetString());

        // DoctorID 0 makes SaveDoctor add a doctor, and the reply's MessageID holds the new id.
        var doctor = await site.CallAsync(Page, "SaveDoctor", new { obj = new { DoctorID = 0, DoctorCode = "BL1", DoctorName = "book.list doctor", CentreID = b.Centre } });
        Assert.Equal("book.list doctor", Db.Scalar("select DoctorName from Doctor_DoctorDetail where DoctorID = @d", ("d", doctor.GetProperty("MessageID").GetInt32())));

        Db.Scalar("insert into Doctor_DoctorDetail (DoctorCode, DoctorName, CentreID, Active) values ('BL2', 'book.list gone', @c, false)", ("c", b.Centre));
        // Doctors are listed as code, " |" and name, and the inactive doctor is left out.
        var doctors = (await site.CallAsync(Page, "BindComboBox", new { BindFor = "ddldoctor", Code = b.Centre.ToString() })).EnumerateArray().Select(d => d.GetProperty("DoctorName").GetString()).ToList();
        Assert.Contains("book.list |book.list", doctors);
        Assert.DoesNotContain("BL2 |book.list gone", doctors);

        // A Type 1 rate row gives this doctor a private rate of 40 on test 2.
        Db.Scalar("insert into Rate_MasterRateList (Type, TypeID, ItemID, PrivateRate) values (1, @d, @t, 40)", ("d", b.Doctor), ("t", b.Tests[2]));
        var rates = new List<decimal>();
        // The updates add up, as none is undone: first AccountPost with type 1, then IsRateList
        // also set, then type 2 with IsRateList still set. Each pass reloads the bill so the cart
        // holds only the new line.
        foreach (var set in new[] { "AccountPost = true, AccountPostType = 1", "IsRateList = true", "AccountPostType = 2" })
        {
            Db.Scalar("update Doctor_DoctorDetail set " + set + " where DoctorID = @d", ("d", b.Doctor));
            await site.CallAsync(Page, "GetBookingDetail", new { BillID = b.Bill });
            var cart = await site.CallAsync(Page, "SaveInvestigation", new { ID = b.Tests[2].ToString(), Quantity = "1", PID = b.Patient.ToString(), CID = b.Centre.ToString(), DID = b.Doctor.ToString(), PCID = "0", TPAID = "0", Urgent = false });
            rates.Add(cart.EnumerateArray().Single(l => l.GetProperty("ItemID").GetInt32() == b.Tests[2]).GetProperty("DoctorRate").GetDecimal());
        }
        // Only the second setting gives the line the doctor's rate of 40; the other two give 0.
        Assert.Equal([0m, 40m, 0m], rates);

        // A third order with a net of 0 is added to the bill and the cart reloaded with all three.
        Db.Scalar("insert into Bill_OrderDetail (BillID, OrderNo, ItemID, ItemNetAmount) values (@b, 3, @t, 0)", ("b", b.Bill), ("t", b.Tests[2]));
        await site.CallAsync(Page, "GetBookingDetail", new { BillID = b.Bill });
        var discounted = await site.CallAsync(Page, "DiscountInvestigation", new { Discount = "30", AuthID = 7 });
        Assert.Equal([10m, 5m, 0m], discounted.EnumerateArray().Select(l => l.GetProperty("ItemDiscountPer").GetDecimal()));
    }
}
