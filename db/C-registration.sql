-- =====================================================================================
-- C-registration: doctors (consultants / referring doctors), their commission per test
-- group, the doctors' settled commission ("cut") vouchers, centre vouchers and centre
-- accounts, the centre master's procedure and biomedical waste.
-- The views and procedures standing on the patient and bill tables of D-billing.sql are in
-- D-registration.sql (it loads after D-billing.sql).
-- =====================================================================================

-- -------------------------------------------------------------------------------------
-- Doctors (ConsultationRegistration.aspx): the table and its grid view stand in B-settings.sql.
-- -------------------------------------------------------------------------------------
create function pro_master_consultantdetail(
    INOUT p_doctorid integer DEFAULT NULL,
    p_doctorcode varchar DEFAULT NULL, p_doctorname varchar DEFAULT NULL, p_departmentid integer DEFAULT NULL,
    p_doctortypeid integer DEFAULT NULL, p_centreid integer DEFAULT NULL, p_qualification varchar DEFAULT NULL,
    p_specializationid varchar DEFAULT NULL, p_clinicphone varchar DEFAULT NULL, p_mobile varchar DEFAULT NULL,
    p_residensephone varchar DEFAULT NULL, p_licenseno varchar DEFAULT NULL, p_address varchar DEFAULT NULL,
    p_emailid varchar DEFAULT NULL, p_isotdoctor boolean DEFAULT NULL, p_isopd boolean DEFAULT NULL,
    p_isipd boolean DEFAULT NULL, p_validitydays integer DEFAULT NULL, p_novisit integer DEFAULT NULL,
    p_opdroomid integer DEFAULT NULL, p_opdlimit integer DEFAULT NULL, p_ipdshowonbill boolean DEFAULT NULL,
    p_photo varchar DEFAULT NULL, p_isallowsign boolean DEFAULT NULL, p_signphoto varchar DEFAULT NULL,
    p_smsmobileno varchar DEFAULT NULL, p_active boolean DEFAULT NULL, p_stateid integer DEFAULT NULL,
    p_cityid integer DEFAULT NULL, p_areaid integer DEFAULT NULL, p_isratelist boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_accountpost boolean DEFAULT NULL, p_accountposttype integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') = 'U' then
        update Doctor_DoctorDetail set
            DoctorCode = coalesce(p_doctorcode, ''), DoctorName = coalesce(p_doctorname, ''),
            DepartmentID = coalesce(p_departmentid, 0), DoctorTypeID = coalesce(p_doctortypeid, 0),
            CentreID = coalesce(p_centreid, 0), Qualification = coalesce(p_qualification, ''),
            SpecializationID = coalesce(p_specializationid, ''), ClinicPhone = coalesce(p_clinicphone, ''),
            Mobile = coalesce(p_mobile, ''), ResidensePhone = coalesce(p_residensephone, ''),
            LicenseNo = coalesce(p_licenseno, ''), Address = coalesce(p_address, ''), EmailID = coalesce(p_emailid, ''),
            IsOTDoctor = coalesce(p_isotdoctor, false), IsOPD = coalesce(p_isopd, false), IsIPD = coalesce(p_isipd, false),
            ValidityDays = coalesce(p_validitydays, 0), NoVisit = coalesce(p_novisit, 0),
            OPDRoomId = coalesce(p_opdroomid, 0), OPDLimit = coalesce(p_opdlimit, 0),
            IPDShowOnBill = coalesce(p_ipdshowonbill, false), Photo = coalesce(p_photo, ''),
            IsAllowSign = coalesce(p_isallowsign, false), IsReporting = coalesce(p_isallowsign, false),
            SignPhoto = coalesce(p_signphoto, SignPhoto), SMSMobileNo = coalesce(p_smsmobileno, ''),
            Active = coalesce(p_active, true), StateID = coalesce(p_stateid, 0), CityID = coalesce(p_cityid, 0),
            AreaID = coalesce(p_areaid, 0), IsRateList = coalesce(p_isratelist, false),
            AccountPost = coalesce(p_accountpost, false), AccountPostType = coalesce(p_accountposttype, 0),
            MBY = p_loginid, MAT = now()
        where DoctorID = p_doctorid;
    else
        insert into Doctor_DoctorDetail (DoctorCode, DoctorName, DepartmentID, DoctorTypeID, CentreID, Qualification,
            SpecializationID, ClinicPhone, Mobile, ResidensePhone, LicenseNo, Address, EmailID, IsOTDoctor, IsOPD, IsIPD,
            ValidityDays, NoVisit, OPDRoomId, OPDLimit, IPDShowOnBill, Photo, IsAllowSign, IsReporting, SignPhoto,
            SMSMobileNo, Active, StateID, CityID, AreaID, IsRateList, AccountPost, AccountPostType, CBY)
        values (coalesce(p_doctorcode, ''), coalesce(p_doctorname, ''), coalesce(p_departmentid, 0),
            coalesce(p_doctortypeid, 0), coalesce(p_centreid, 0), coalesce(p_qualification, ''),
            coalesce(p_specializationid, ''), coalesce(p_clinicphone, ''), coalesce(p_mobile, ''),
            coalesce(p_residensephone, ''), coalesce(p_licenseno, ''), coalesce(p_address, ''), coalesce(p_emailid, ''),
            coalesce(p_isotdoctor, false), coalesce(p_isopd, false), coalesce(p_isipd, false),
            coalesce(p_validitydays, 0), coalesce(p_novisit, 0), coalesce(p_opdroomid, 0), coalesce(p_opdlimit, 0),
            coalesce(p_ipdshowonbill, false), coalesce(p_photo, ''), coalesce(p_isallowsign, false),
            coalesce(p_isallowsign, false), coalesce(p_signphoto, ''), coalesce(p_smsmobileno, ''),
            coalesce(p_active, true), coalesce(p_stateid, 0), coalesce(p_cityid, 0), coalesce(p_areaid, 0),
            coalesce(p_isratelist, false), coalesce(p_accountpost, false), coalesce(p_accountposttype, 0),
            coalesce(p_loginid, 0))
        returning DoctorID into p_doctorid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Commission per test group (Type 'Doctor', TypeID = DoctorID). The booking reads it with
-- "IsDeleted=0 and IsActive=1".
-- -------------------------------------------------------------------------------------
create table Compliment_ComplimentDetail (
    ComplimentID         integer generated by default as identity primary key,
    Type                 varchar(20) not null default 'Doctor',
    TypeID               integer not null default 0,
    GroupID              integer not null default 0,
    IsPercentage         boolean not null default false,
    ComplimentPercentage numeric(18,2) not null default 0,
    ComplimentRate       numeric(18,2) not null default 0,
    IsActive             boolean not null default true,
    IsDeleted            boolean not null default false,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

-- One row per (Type, TypeID, GroupID): the page always sends @ComplimentID 0 and 'I', so the
-- row of that doctor and group is updated when it exists.
create function pro_master_savecompliment(
    INOUT p_complimentid integer DEFAULT NULL,
    p_type varchar DEFAULT NULL, p_typeid integer DEFAULT NULL, p_groupid integer DEFAULT NULL,
    p_complimentpercentage numeric DEFAULT NULL, p_complimentrate numeric DEFAULT NULL,
    p_ispercentage boolean DEFAULT NULL, p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    select c.ComplimentID into p_complimentid from Compliment_ComplimentDetail c
    where c.ComplimentID = p_complimentid
       or (c.Type = coalesce(p_type, 'Doctor') and c.TypeID = p_typeid and c.GroupID = p_groupid and not c.IsDeleted)
    order by c.ComplimentID limit 1;
    if p_complimentid is null then
        insert into Compliment_ComplimentDetail (Type, TypeID, GroupID, IsPercentage, ComplimentPercentage,
                                                 ComplimentRate, IsActive, CBY)
        values (coalesce(p_type, 'Doctor'), coalesce(p_typeid, 0), coalesce(p_groupid, 0), coalesce(p_ispercentage, false),
                coalesce(p_complimentpercentage, 0), coalesce(p_complimentrate, 0), coalesce(p_active, true),
                coalesce(p_loginid, 0))
        returning ComplimentID into p_complimentid;
    else
        update Compliment_ComplimentDetail set
            IsPercentage = coalesce(p_ispercentage, false), ComplimentPercentage = coalesce(p_complimentpercentage, 0),
            ComplimentRate = coalesce(p_complimentrate, 0), IsActive = coalesce(p_active, true),
            MBY = p_loginid, MAT = now()
        where ComplimentID = p_complimentid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Doctors' settled commission: one row per bill (DoctorFlatCut.aspx SaveDoctorCut). A bill
-- with a row here no longer shows in the doctor's unsettled lists.
-- -------------------------------------------------------------------------------------
create table Doctor_AccountCutDetail (
    DoctorVoucherID integer generated by default as identity primary key,
    DoctorID        integer not null default 0,
    BillID          integer not null default 0,
    Type            varchar(20) not null default '',      -- "0" = % of the bill amount, else % of the paid amount
    BillAmount      numeric(18,2) not null default 0,
    PaidAmount      numeric(18,2) not null default 0,
    CutPercentage   numeric(18,2) not null default 0,
    CutAmount       numeric(18,2) not null default 0,
    IsActive        boolean not null default true,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

create function pro_doctor_doctorcutdetail(
    INOUT p_doctorvoucherid integer DEFAULT NULL,
    p_doctorid integer DEFAULT NULL, p_billid integer DEFAULT NULL, p_type varchar DEFAULT NULL,
    p_billamount double precision DEFAULT NULL, p_paidamount double precision DEFAULT NULL,
    p_cutpercentage double precision DEFAULT NULL, p_cutamount double precision DEFAULT NULL,
    p_isactive boolean DEFAULT NULL, p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    insert into Doctor_AccountCutDetail (DoctorID, BillID, Type, BillAmount, PaidAmount, CutPercentage, CutAmount,
                                         IsActive, CBY)
    values (coalesce(p_doctorid, 0), coalesce(p_billid, 0), coalesce(p_type, ''), coalesce(p_billamount, 0),
            coalesce(p_paidamount, 0), coalesce(p_cutpercentage, 0), coalesce(p_cutamount, 0),
            coalesce(p_isactive, true), coalesce(p_loginid, 0))
    returning DoctorVoucherID into p_doctorvoucherid;
end $$;

-- -------------------------------------------------------------------------------------
-- Centres (Centreregistration.aspx; the table is in A-core.sql)
-- -------------------------------------------------------------------------------------
create view View_CentreGridDetail as
select c.CentreID, c.Code, c.CentreName, c.Address, c.Phone, c.Mobile, c.EmailID, c.Timings, c.CentreType,
       c.IsAcPost, c.AcType, c.AcValue, c.IsBranch, c.IsRateList, c.CreditLimit, c.BalanceLimit, c.ReportLimit,
       c.IsCreditLimit, c.IsReportLimit, c.AllowBalanceReport, c.Active, c.IsMain, c.StateID, c.CityID, c.AreaID,
       c.EstablishmentDate, c.FirmRegNo, c.PAN, c.TaxDeductionacno, c.contactPersonname, c.Noofdaystodivide,
       c.Minageofjoining, c.Maxageofretirement, c.principalofficername, c.Designation, c.CounterType, c.StartCounter
from Company_CentreDetail c
where not c.Deleted;

create function pro_master_centredetail(
    INOUT p_centreid integer DEFAULT NULL,
    p_code varchar DEFAULT NULL, p_centrename varchar DEFAULT NULL, p_address varchar DEFAULT NULL,
    p_phone varchar DEFAULT NULL, p_mobile varchar DEFAULT NULL, p_emailid varchar DEFAULT NULL,
    p_timings varchar DEFAULT NULL, p_isacpost boolean DEFAULT NULL, p_actype varchar DEFAULT NULL,
    p_acvalue numeric DEFAULT NULL, p_isbranch boolean DEFAULT NULL, p_isratelist boolean DEFAULT NULL,
    p_creditlimit numeric DEFAULT NULL, p_balancelimit numeric DEFAULT NULL, p_reportlimit integer DEFAULT NULL,
    p_iscreditlimit boolean DEFAULT NULL, p_isreportlimit boolean DEFAULT NULL,
    p_allowbalancereport boolean DEFAULT NULL, p_ismain boolean DEFAULT NULL, p_centretype varchar DEFAULT NULL,
    p_active boolean DEFAULT NULL, p_stateid integer DEFAULT NULL, p_cityid integer DEFAULT NULL,
    p_areaid integer DEFAULT NULL, p_establishmentdate timestamp DEFAULT NULL, p_firmregno varchar DEFAULT NULL,
    p_pan varchar DEFAULT NULL, p_taxdeductionacno varchar DEFAULT NULL, p_contactpersonname varchar DEFAULT NULL,
    p_noofdaystodivide integer DEFAULT NULL, p_minageofjoining integer DEFAULT NULL,
    p_maxageofretirement integer DEFAULT NULL, p_principalofficername varchar DEFAULT NULL,
    p_designation varchar DEFAULT NULL, p_countertype varchar DEFAULT NULL, p_startcounter varchar DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') = 'U' then
        update Company_CentreDetail set
            Code = coalesce(p_code, ''), CentreName = coalesce(p_centrename, ''), Address = coalesce(p_address, ''),
            Phone = coalesce(p_phone, ''), Mobile = coalesce(p_mobile, ''), EmailID = coalesce(p_emailid, ''),
            Timings = coalesce(p_timings, ''), IsAcPost = coalesce(p_isacpost, false), AcType = coalesce(p_actype, ''),
            AcValue = coalesce(p_acvalue, 0), IsBranch = coalesce(p_isbranch, false),
            IsRateList = coalesce(p_isratelist, false), CreditLimit = coalesce(p_creditlimit, 0),
            BalanceLimit = coalesce(p_balancelimit, 0), ReportLimit = coalesce(p_reportlimit, 0),
            IsCreditLimit = coalesce(p_iscreditlimit, false), IsReportLimit = coalesce(p_isreportlimit, false),
            AllowBalanceReport = coalesce(p_allowbalancereport, false), IsMain = coalesce(p_ismain, false),
            CentreType = coalesce(p_centretype, ''), Active = coalesce(p_active, true), StateID = coalesce(p_stateid, 0),
            CityID = coalesce(p_cityid, 0), AreaID = coalesce(p_areaid, 0),
            EstablishmentDate = coalesce(p_establishmentdate, '1900-01-01'), FirmRegNo = coalesce(p_firmregno, ''),
            PAN = coalesce(p_pan, ''), TaxDeductionacno = coalesce(p_taxdeductionacno, ''),
            contactPersonname = coalesce(p_contactpersonname, ''), Noofdaystodivide = coalesce(p_noofdaystodivide, 0),
            Minageofjoining = coalesce(p_minageofjoining, 0), Maxageofretirement = coalesce(p_maxageofretirement, 0),
            principalofficername = coalesce(p_principalofficername, ''), Designation = coalesce(p_designation, ''),
            CounterType = coalesce(p_countertype, ''), StartCounter = coalesce(p_startcounter, ''),
            MBY = p_loginid, MAT = now()
        where CentreID = p_centreid;
    else
        insert into Company_CentreDetail (Code, CentreName, Address, Phone, Mobile, EmailID, Timings, IsAcPost, AcType,
            AcValue, IsBranch, IsRateList, CreditLimit, BalanceLimit, ReportLimit, IsCreditLimit, IsReportLimit,
            AllowBalanceReport, IsMain, CentreType, Active, StateID, CityID, AreaID, EstablishmentDate, FirmRegNo, PAN,
            TaxDeductionacno, contactPersonname, Noofdaystodivide, Minageofjoining, Maxageofretirement,
            principalofficername, Designation, CounterType, StartCounter, CBY)
        values (coalesce(p_code, ''), coalesce(p_centrename, ''), coalesce(p_address, ''), coalesce(p_phone, ''),
            coalesce(p_mobile, ''), coalesce(p_emailid, ''), coalesce(p_timings, ''), coalesce(p_isacpost, false),
            coalesce(p_actype, ''), coalesce(p_acvalue, 0), coalesce(p_isbranch, false), coalesce(p_isratelist, false),
            coalesce(p_creditlimit, 0), coalesce(p_balancelimit, 0), coalesce(p_reportlimit, 0),
            coalesce(p_iscreditlimit, false), coalesce(p_isreportlimit, false), coalesce(p_allowbalancereport, false),
            coalesce(p_ismain, false), coalesce(p_centretype, ''), coalesce(p_active, true), coalesce(p_stateid, 0),
            coalesce(p_cityid, 0), coalesce(p_areaid, 0), coalesce(p_establishmentdate, '1900-01-01'),
            coalesce(p_firmregno, ''), coalesce(p_pan, ''), coalesce(p_taxdeductionacno, ''),
            coalesce(p_contactpersonname, ''), coalesce(p_noofdaystodivide, 0), coalesce(p_minageofjoining, 0),
            coalesce(p_maxageofretirement, 0), coalesce(p_principalofficername, ''), coalesce(p_designation, ''),
            coalesce(p_countertype, ''), coalesce(p_startcounter, ''), coalesce(p_loginid, 0))
        returning CentreID into p_centreid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Centre vouchers (columns of Pro_Bill_VoucherDetail, which the billing pages call):
-- 'Credit' = money the centre pays in (RefID 0); 'Debit' = the centre's share of a booking
-- (RefID = BillID) or money returned to it (RefID 0).
-- -------------------------------------------------------------------------------------
create table Bill_VoucherDetail (
    VoucherID            integer generated by default as identity primary key,
    Type                 varchar(20)  not null default '',
    RefID                integer not null default 0,
    CentreID             integer not null default 0,
    RefCentreID          integer not null default 0,
    VoucherDate          timestamp not null default current_date,
    VoucherTime          timestamp not null default now(),
    VoucherTypeID        integer not null default 0,
    ApprovedBy           integer not null default 0,
    VoucherNo            varchar(50)  not null default '',
    Narration            varchar(500) not null default '',
    PayableAmount        numeric(18,2) not null default 0,
    PaidAmount           numeric(18,2) not null default 0,
    Paymode              integer not null default 0,
    IsCash               boolean not null default false,
    IsCard               boolean not null default false,
    IsCheque             boolean not null default false,
    IsEwallet            boolean not null default false,
    CashAmount           numeric(18,2) not null default 0,
    CardAmount           numeric(18,2) not null default 0,
    CardNumber           varchar(50)  not null default '',
    CardHolderName       varchar(200) not null default '',
    CardTransactionNo    varchar(100) not null default '',
    CardDate             timestamp,
    CardBankID           integer not null default 0,
    MachineID            integer not null default 0,
    ChequeAmount         numeric(18,2) not null default 0,
    ChequeNumber         varchar(50)  not null default '',
    ChequeHolderName     varchar(200) not null default '',
    ChequeBankID         integer not null default 0,
    ChequeDate           timestamp,
    EwalletAmount        numeric(18,2) not null default 0,
    EwalletTypeID        integer not null default 0,
    EwalletTransactionNo varchar(100) not null default '',
    EwalletDate          timestamp,
    Active               boolean not null default true,
    Deleted              boolean not null default false,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

-- A centre's account: credit limit centres are 'Postpaid', others 'Prepaid' (the booking reads
-- AccountType, BalanceAmount, CreditLimit). TotalAmount = paid in; BalanceAmount = paid in
-- less debits.
create view Company_CentreAccountDetail as
select c.CentreID,
       (case when c.IsCreditLimit then 'Postpaid' else 'Prepaid' end)::varchar(20)           as AccountType,
       coalesce(v.Credit, 0)::numeric(18,2)                                                   as TotalAmount,
       (coalesce(v.Credit, 0) - coalesce(v.Debit, 0))::numeric(18,2)                          as BalanceAmount,
       c.CreditLimit
from Company_CentreDetail c
left join (select CentreID,
                  sum(case when Type = 'Credit' then PaidAmount else 0 end) as Credit,
                  sum(case when Type = 'Debit' then PaidAmount else 0 end)  as Debit
           from Bill_VoucherDetail where not Deleted group by CentreID) v on v.CentreID = c.CentreID
where not c.Deleted;

-- Centre balances (CentreAccountDashboard / CentreAccountInformation). CreditLimit1 = what the
-- centre may still book for: its balance, plus its credit limit when postpaid.
create view View_CentreAccountDetail as
select c.CentreID, c.Code, c.CentreName, c.Address, c.Phone, c.Mobile, c.EmailID, c.Timings, c.IsMain, c.IsAcPost,
       c.AcType, c.AcValue, c.IsBranch, c.IsRateList, c.CreditLimit, c.ReportLimit, c.IsCreditLimit, c.IsReportLimit,
       c.AllowBalanceReport,
       coalesce(s.State, '')::varchar(200) as State, coalesce(ct.City, '')::varchar(200) as City,
       coalesce(ar.Area, '')::varchar(200) as Area,
       c.FirmRegNo, c.PAN, c.TaxDeductionacno, c.contactPersonname, c.principalofficername, c.Designation,
       c.CounterType, c.StartCounter, a.TotalAmount, a.BalanceAmount, a.AccountType,
       (a.BalanceAmount + case when a.AccountType = 'Postpaid' then a.CreditLimit else 0 end)::numeric(18,2) as CreditLimit1
from Company_CentreDetail c
join Company_CentreAccountDetail a on a.CentreID = c.CentreID
left join Master_StateDetail s on s.StateID = c.StateID
left join Master_CityDetail ct on ct.CityID = c.CityID
left join Master_AreaDetail ar on ar.AreaID = c.AreaID
where not c.Deleted;

-- A centre's vouchers, newest first.
create view View_CentreTransactionDetail as
select v.VoucherID, c.Code, c.CentreName, v.RefID, v.Type, v.CentreID, v.RefCentreID,
       to_char(v.VoucherDate, 'DD/MM/YYYY')::varchar(10) as VoucherDate,
       to_char(v.VoucherTime, 'HH24:MI')::varchar(5)     as VoucherTime,
       v.VoucherTypeID, v.ApprovedBy, v.VoucherNo, v.Narration, v.PayableAmount, v.PaidAmount
from Bill_VoucherDetail v
join Company_CentreDetail c on c.CentreID = v.CentreID
where not v.Deleted;

-- -------------------------------------------------------------------------------------
-- Biomedical waste (BioChemicalWaste.aspx); WasteTypeID is a head-list item.
-- -------------------------------------------------------------------------------------
create table BioWaste_WasteDetail (
    WasteID     integer generated by default as identity primary key,
    WasteTypeID integer not null default 0,
    GreenWaste  numeric(18,2) not null default 0,
    RedWaste    numeric(18,2) not null default 0,
    YellowWaste numeric(18,2) not null default 0,
    BlueWaste   numeric(18,2) not null default 0,
    Active      boolean not null default true,
    Deleted     boolean not null default false,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

create view View_GridBioChemicalDetail as
select w.WasteID, w.WasteTypeID, coalesce(h.HeadDetailName, '')::varchar(200) as WasteType,
       w.GreenWaste, w.RedWaste, w.YellowWaste, w.BlueWaste, w.Active
from BioWaste_WasteDetail w
left join Master_HeadListdetail h on h.HeadDetailID = w.WasteTypeID
where not w.Deleted;

create function pro_biochemical_chemicaldetail(
    INOUT p_wasteid integer DEFAULT NULL,
    p_wastetypeid integer DEFAULT NULL, p_greenwaste numeric DEFAULT NULL, p_redwaste numeric DEFAULT NULL,
    p_yellowwaste numeric DEFAULT NULL, p_bluewaste numeric DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') = 'U' then
        update BioWaste_WasteDetail set
            WasteTypeID = coalesce(p_wastetypeid, 0), GreenWaste = coalesce(p_greenwaste, 0),
            RedWaste = coalesce(p_redwaste, 0), YellowWaste = coalesce(p_yellowwaste, 0),
            BlueWaste = coalesce(p_bluewaste, 0), Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where WasteID = p_wasteid;
    else
        insert into BioWaste_WasteDetail (WasteTypeID, GreenWaste, RedWaste, YellowWaste, BlueWaste, Active, CBY)
        values (coalesce(p_wastetypeid, 0), coalesce(p_greenwaste, 0), coalesce(p_redwaste, 0),
                coalesce(p_yellowwaste, 0), coalesce(p_bluewaste, 0), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning WasteID into p_wasteid;
    end if;
end $$;
