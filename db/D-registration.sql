-- =====================================================================================
-- D-registration: what registration, patient history, centre and doctor pages read from the
-- patient and bill tables of D-billing.sql (so it loads after it): patient save procedures,
-- patient lists and search, a patient's bookings and receipts, doctors' commission lists,
-- centre test counts and figures.
-- =====================================================================================

-- -------------------------------------------------------------------------------------
-- Patients (DirectPatientregistration.aspx, PatientRegistration.aspx). A patient gets the UHID
-- sent, or 'UH' and its number when none is sent.
-- -------------------------------------------------------------------------------------
create function pro_patient_patientdetail(
    INOUT p_patientid integer DEFAULT NULL,
    p_uhid varchar DEFAULT NULL, p_title integer DEFAULT NULL, p_patientname varchar DEFAULT NULL,
    p_gtitle integer DEFAULT NULL, p_guardianname varchar DEFAULT NULL, p_guardianrelationid integer DEFAULT NULL,
    p_mobile varchar DEFAULT NULL, p_emailid varchar DEFAULT NULL, p_idtypeid integer DEFAULT NULL,
    p_idtypeno varchar DEFAULT NULL, p_casteid integer DEFAULT NULL, p_religionid integer DEFAULT NULL,
    p_genderid varchar DEFAULT NULL, p_bloodgroupid integer DEFAULT NULL, p_occupationid integer DEFAULT NULL,
    p_address varchar DEFAULT NULL, p_pincode varchar DEFAULT NULL, p_stateid integer DEFAULT NULL,
    p_cityid integer DEFAULT NULL, p_areaid integer DEFAULT NULL, p_nationalityid integer DEFAULT NULL,
    p_remark varchar DEFAULT NULL, p_registrationdate timestamp DEFAULT NULL, p_registrationtime timestamp DEFAULT NULL,
    p_patientphoto varchar DEFAULT NULL, p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') = 'U' then
        update Patient_PatientDetail set
            UHID = coalesce(nullif(p_uhid, ''), UHID), Title = coalesce(p_title, 0),
            PatientName = coalesce(p_patientname, ''), GTitle = coalesce(p_gtitle, 0),
            GuardianName = coalesce(p_guardianname, ''), GuardianRelationID = coalesce(p_guardianrelationid, 0),
            Mobile = coalesce(p_mobile, ''), EmailID = coalesce(p_emailid, ''), IDTypeID = coalesce(p_idtypeid, 0),
            IDTypeNo = coalesce(p_idtypeno, ''), CasteID = coalesce(p_casteid, 0), ReligionID = coalesce(p_religionid, 0),
            GenderID = coalesce(p_genderid, ''), BloodGroupID = coalesce(p_bloodgroupid, 0),
            OccupationID = coalesce(p_occupationid, 0), Address = coalesce(p_address, ''), PinCode = coalesce(p_pincode, ''),
            StateID = coalesce(p_stateid, 0), CityID = coalesce(p_cityid, 0), AreaID = coalesce(p_areaid, 0),
            NationalityID = coalesce(p_nationalityid, 0), Remark = coalesce(p_remark, ''),
            RegistrationDate = coalesce(p_registrationdate::date, RegistrationDate),
            PatientPhoto = coalesce(p_patientphoto, PatientPhoto), Active = coalesce(p_active, true),
            MBY = p_loginid, MAT = now()
        where PatientID = p_patientid;
    else
        insert into Patient_PatientDetail (UHID, Title, PatientName, GTitle, GuardianName, GuardianRelationID, Mobile,
            EmailID, IDTypeID, IDTypeNo, CasteID, ReligionID, GenderID, BloodGroupID, OccupationID, Address, PinCode,
            StateID, CityID, AreaID, NationalityID, Remark, RegistrationDate, RegistrationTime, PatientPhoto, Active, CBY)
        values (coalesce(p_uhid, ''), coalesce(p_title, 0), coalesce(p_patientname, ''), coalesce(p_gtitle, 0),
            coalesce(p_guardianname, ''), coalesce(p_guardianrelationid, 0), coalesce(p_mobile, ''),
            coalesce(p_emailid, ''), coalesce(p_idtypeid, 0), coalesce(p_idtypeno, ''), coalesce(p_casteid, 0),
            coalesce(p_religionid, 0), coalesce(p_genderid, ''), coalesce(p_bloodgroupid, 0), coalesce(p_occupationid, 0),
            coalesce(p_address, ''), coalesce(p_pincode, ''), coalesce(p_stateid, 0), coalesce(p_cityid, 0),
            coalesce(p_areaid, 0), coalesce(p_nationalityid, 0), coalesce(p_remark, ''),
            coalesce(p_registrationdate::date, current_date), coalesce(p_registrationtime, now()),
            coalesce(p_patientphoto, ''), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning PatientID into p_patientid;
        update Patient_PatientDetail set UHID = 'UH' || lpad(PatientID::text, 6, '0')
        where PatientID = p_patientid and UHID = '';
    end if;
end $$;

-- A visit record of patient @PID; 'U' updates record @RecordID (a new record when there is none).
create function pro_patient_patientrecorddetail(
    INOUT p_recordid integer DEFAULT NULL,
    p_centreid integer DEFAULT NULL, p_martialstatusid integer DEFAULT NULL, p_epersonname varchar DEFAULT NULL,
    p_emobileno varchar DEFAULT NULL, p_doctorid integer DEFAULT NULL, p_doctorname varchar DEFAULT NULL,
    p_pid integer DEFAULT NULL, p_type integer DEFAULT NULL, p_visitno varchar DEFAULT NULL,
    p_ismlc boolean DEFAULT NULL, p_mlcid integer DEFAULT NULL, p_mlctype varchar DEFAULT NULL,
    p_mclaccidentplace varchar DEFAULT NULL, p_mlcpolicestation varchar DEFAULT NULL,
    p_mlcremarks varchar DEFAULT NULL, p_mlccertificatestatus varchar DEFAULT NULL,
    p_ageyear integer DEFAULT NULL, p_agemonth integer DEFAULT NULL, p_ageday integer DEFAULT NULL,
    p_dob timestamp DEFAULT NULL, p_mobile varchar DEFAULT NULL, p_kinrelationid integer DEFAULT NULL,
    p_kinname varchar DEFAULT NULL, p_kinmobile varchar DEFAULT NULL, p_kinaddress varchar DEFAULT NULL,
    p_patientcategoryid integer DEFAULT NULL, p_isvip boolean DEFAULT NULL, p_ispoor boolean DEFAULT NULL,
    p_guardianrelationid integer DEFAULT NULL, p_guardianname varchar DEFAULT NULL,
    p_guardianmobile varchar DEFAULT NULL, p_tpasponsorid integer DEFAULT NULL,
    p_consultationdate timestamp DEFAULT NULL, p_remark varchar DEFAULT NULL, p_dutydoctorid integer DEFAULT NULL,
    p_referreddoctorid integer DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_initiatedischargedate timestamp DEFAULT NULL, p_initiatedischargedoctorid integer DEFAULT NULL,
    p_initiatedischargeuserid integer DEFAULT NULL, p_initiatedischargeremarks varchar DEFAULT NULL,
    p_finalizebeddischargedate timestamp DEFAULT NULL, p_finalizebeddischargeuserid integer DEFAULT NULL,
    p_finalizebeddischargeremarks varchar DEFAULT NULL, p_physicaldischtype integer DEFAULT NULL,
    p_physicaldischargedate timestamp DEFAULT NULL, p_physicaldischargedoctorid integer DEFAULT NULL,
    p_physicaldischargeuserid integer DEFAULT NULL, p_physicaldischargeremarks varchar DEFAULT NULL,
    p_admitbedid integer DEFAULT NULL, p_currentbedid integer DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') = 'U' and exists (select 1 from Patient_PatientRecord where RecordID = p_recordid) then
        update Patient_PatientRecord set
            CentreID = coalesce(p_centreid, 0), MartialStatusID = coalesce(p_martialstatusid, 0),
            EPersonName = coalesce(p_epersonname, ''), EMobileNo = coalesce(p_emobileno, ''),
            DoctorID = coalesce(p_doctorid, 0), DoctorName = coalesce(p_doctorname, ''), PID = coalesce(p_pid, PID),
            Type = coalesce(p_type, 0), VisitNo = coalesce(p_visitno, ''), IsMLC = coalesce(p_ismlc, false),
            MLCID = coalesce(p_mlcid, 0), MLCType = coalesce(p_mlctype, ''),
            MCLAccidentPlace = coalesce(p_mclaccidentplace, ''), MLCPoliceStation = coalesce(p_mlcpolicestation, ''),
            MLCRemarks = coalesce(p_mlcremarks, ''), MLCCertificateStatus = coalesce(p_mlccertificatestatus, ''),
            AgeYear = coalesce(p_ageyear, 0), AgeMonth = coalesce(p_agemonth, 0), AgeDay = coalesce(p_ageday, 0),
            DOB = coalesce(p_dob, '1900-01-01'), Mobile = coalesce(p_mobile, ''),
            KinRelationID = coalesce(p_kinrelationid, 0), KinName = coalesce(p_kinname, ''),
            KinMobile = coalesce(p_kinmobile, ''), KinAddress = coalesce(p_kinaddress, ''),
            PatientCategoryID = coalesce(p_patientcategoryid, 0), IsVIP = coalesce(p_isvip, false),
            IsPoor = coalesce(p_ispoor, false), GuardianRelationID = coalesce(p_guardianrelationid, 0),
            GuardianName = coalesce(p_guardianname, ''), GuardianMobile = coalesce(p_guardianmobile, ''),
            TPASponsorID = coalesce(p_tpasponsorid, 0), ConsultationDate = coalesce(p_consultationdate, current_date),
            Remark = coalesce(p_remark, ''), DutyDoctorID = coalesce(p_dutydoctorid, 0),
            ReferredDoctorID = coalesce(p_referreddoctorid, 0), Active = coalesce(p_active, true),
            InitiateDischargeDate = p_initiatedischargedate,
            InitiateDischargeDoctorID = coalesce(p_initiatedischargedoctorid, 0),
            InitiateDischargeUserID = coalesce(p_initiatedischargeuserid, 0),
            InitiateDischargeRemarks = coalesce(p_initiatedischargeremarks, ''),
            FinalizebedDischargeDate = p_finalizebeddischargedate,
            FinalizebedDischargeUserID = coalesce(p_finalizebeddischargeuserid, 0),
            FinalizebedDischargeRemarks = coalesce(p_finalizebeddischargeremarks, ''),
            PhysicalDischType = coalesce(p_physicaldischtype, 0), PhysicalDischargeDate = p_physicaldischargedate,
            PhysicalDischargeDoctorID = coalesce(p_physicaldischargedoctorid, 0),
            PhysicalDischargeUserID = coalesce(p_physicaldischargeuserid, 0),
            PhysicalDischargeRemarks = coalesce(p_physicaldischargeremarks, ''),
            AdmitBedID = coalesce(p_admitbedid, 0), CurrentBedID = coalesce(p_currentbedid, 0),
            MBY = p_loginid, MAT = now()
        where RecordID = p_recordid;
    else
        insert into Patient_PatientRecord (PID, CentreID, MartialStatusID, EPersonName, EMobileNo, DoctorID, DoctorName,
            Type, VisitNo, IsMLC, MLCID, MLCType, MCLAccidentPlace, MLCPoliceStation, MLCRemarks, MLCCertificateStatus,
            AgeYear, AgeMonth, AgeDay, DOB, Mobile, KinRelationID, KinName, KinMobile, KinAddress, PatientCategoryID,
            IsVIP, IsPoor, GuardianRelationID, GuardianName, GuardianMobile, TPASponsorID, ConsultationDate, Remark,
            DutyDoctorID, ReferredDoctorID, Active, InitiateDischargeDate, InitiateDischargeDoctorID,
            InitiateDischargeUserID, InitiateDischargeRemarks, FinalizebedDischargeDate, FinalizebedDischargeUserID,
            FinalizebedDischargeRemarks, PhysicalDischType, PhysicalDischargeDate, PhysicalDischargeDoctorID,
            PhysicalDischargeUserID, PhysicalDischargeRemarks, AdmitBedID, CurrentBedID, CBY)
        values (coalesce(p_pid, 0), coalesce(p_centreid, 0), coalesce(p_martialstatusid, 0), coalesce(p_epersonname, ''),
            coalesce(p_emobileno, ''), coalesce(p_doctorid, 0), coalesce(p_doctorname, ''), coalesce(p_type, 0),
            coalesce(p_visitno, ''), coalesce(p_ismlc, false), coalesce(p_mlcid, 0), coalesce(p_mlctype, ''),
            coalesce(p_mclaccidentplace, ''), coalesce(p_mlcpolicestation, ''), coalesce(p_mlcremarks, ''),
            coalesce(p_mlccertificatestatus, ''), coalesce(p_ageyear, 0), coalesce(p_agemonth, 0), coalesce(p_ageday, 0),
            coalesce(p_dob, '1900-01-01'), coalesce(p_mobile, ''), coalesce(p_kinrelationid, 0), coalesce(p_kinname, ''),
            coalesce(p_kinmobile, ''), coalesce(p_kinaddress, ''), coalesce(p_patientcategoryid, 0),
            coalesce(p_isvip, false), coalesce(p_ispoor, false), coalesce(p_guardianrelationid, 0),
            coalesce(p_guardianname, ''), coalesce(p_guardianmobile, ''), coalesce(p_tpasponsorid, 0),
            coalesce(p_consultationdate, current_date), coalesce(p_remark, ''), coalesce(p_dutydoctorid, 0),
            coalesce(p_referreddoctorid, 0), coalesce(p_active, true), p_initiatedischargedate,
            coalesce(p_initiatedischargedoctorid, 0), coalesce(p_initiatedischargeuserid, 0),
            coalesce(p_initiatedischargeremarks, ''), p_finalizebeddischargedate,
            coalesce(p_finalizebeddischargeuserid, 0), coalesce(p_finalizebeddischargeremarks, ''),
            coalesce(p_physicaldischtype, 0), p_physicaldischargedate, coalesce(p_physicaldischargedoctorid, 0),
            coalesce(p_physicaldischargeuserid, 0), coalesce(p_physicaldischargeremarks, ''), coalesce(p_admitbedid, 0),
            coalesce(p_currentbedid, 0), coalesce(p_loginid, 0))
        returning RecordID into p_recordid;
    end if;
end $$;

-- Live patients with their latest live visit (centre, doctor) and the centre's and doctor's names.
create view View_GridPatientDetail as
select p.PatientID, coalesce(r.CentreID, 0) as CentreID, p.UHID, p.Title, p.PatientName, p.GTitle, p.GuardianName,
       p.GuardianRelationID, p.Mobile, p.EmailID, p.IDTypeID, p.IDTypeNo, p.CasteID, p.ReligionID, p.GenderID,
       coalesce(r.MartialStatusID, 0) as MartialStatusID, coalesce(r.AgeYear, 0) as AgeYear,
       coalesce(r.AgeMonth, 0) as AgeMonth, coalesce(r.AgeDay, 0) as AgeDay,
       coalesce(r.DOB, '1900-01-01') as DOB, p.BloodGroupID, p.OccupationID, p.Address, p.PinCode,
       p.StateID, p.CityID, p.AreaID, p.NationalityID, p.Remark,
       coalesce(r.EPersonName, '')::varchar(200) as EPersonName, coalesce(r.EMobileNo, '')::varchar(50) as EMobileNo,
       coalesce(r.DoctorID, 0) as DoctorID, coalesce(r.DoctorName, '')::varchar(200) as DoctorName,
       p.RegistrationDate, p.RegistrationTime, p.PatientPhoto,
       coalesce(c.Code, '')::varchar(50) as Code, coalesce(c.CentreName, '')::varchar(200) as CentreName,
       coalesce(d.DoctorCode, '')::varchar(50) as DoctorCode, coalesce(d.DoctorName, '')::varchar(200) as Physician,
       p.Active,
       coalesce(r.RecordID, 0) as RecordID, coalesce(r.PID, p.PatientID) as PID, coalesce(r.Type, 0) as Type,
       coalesce(r.VisitNo, '')::varchar(50) as VisitNo, coalesce(r.IsMLC, false) as IsMLC, coalesce(r.MLCID, 0) as MLCID,
       coalesce(r.MLCType, '')::varchar(100) as MLCType, coalesce(r.MCLAccidentPlace, '')::varchar(200) as MCLAccidentPlace,
       coalesce(r.MLCPoliceStation, '')::varchar(200) as MLCPoliceStation,
       coalesce(r.MLCRemarks, '')::varchar(500) as MLCRemarks,
       coalesce(r.MLCCertificateStatus, '')::varchar(100) as MLCCertificateStatus,
       coalesce(r.KinRelationID, 0) as KinRelationID, coalesce(r.KinName, '')::varchar(200) as KinName,
       coalesce(r.KinMobile, '')::varchar(50) as KinMobile, coalesce(r.KinAddress, '')::varchar(500) as KinAddress,
       coalesce(r.PatientCategoryID, 0) as PatientCategoryID, coalesce(r.IsVIP, false) as IsVIP,
       coalesce(r.IsPoor, false) as IsPoor, coalesce(r.GuardianMobile, '')::varchar(50) as GuardianMobile,
       coalesce(r.TPASponsorID, 0) as TPASponsorID, r.ConsultationDate, coalesce(r.DutyDoctorID, 0) as DutyDoctorID,
       coalesce(r.ReferredDoctorID, 0) as ReferredDoctorID, r.InitiateDischargeDate
from Patient_PatientDetail p
left join lateral (select * from Patient_PatientRecord pr where pr.PID = p.PatientID and not pr.Deleted
                   order by pr.RecordID desc limit 1) r on true
left join Company_CentreDetail c on c.CentreID = r.CentreID
left join Doctor_DoctorDetail d on d.DoctorID = r.DoctorID
where not p.Deleted;

-- The patient list's date and text filter (patientfilter: UHID, name, mobile, e-mail).
create view View_PatientDatatableFilter as
select g.*, (g.UHID || ' ' || g.PatientName || ' ' || g.Mobile || ' ' || g.EmailID)::varchar(700) as patientfilter
from View_GridPatientDetail g;

-- Name search (RegistrationDate is the day only).
create view View_SearchPatientDetail as
select g.PatientID, g.PatientName, g.UHID, g.Mobile, g.CentreID, g.RegistrationDate
from View_GridPatientDetail g;

-- -------------------------------------------------------------------------------------
-- A patient's bookings and the receipts / refunds of a bill (PatientInfoDetail.aspx).
-- DiscountBy / ExtraBy are head-list items.
-- -------------------------------------------------------------------------------------
create view View_AllBookingDetail as
select v.BillID, v.BillNo, v.Status, v.Statusclear, v.PatientID, v.UHID, v.PatientName, v.Mobile, v.EmailID,
       v.BookingDate, v.BillAmount, v.DiscountAmount, v.TaxAmount, v.NetAmount, v.DoctorAmount, v.CentreAmount,
       v.TotalPaid, v.CentreID, v.Code, v.CentreName, v.TestList, v.patientbookingfilter,
       coalesce(hd.HeadDetailName, '')::varchar(200) as DiscountByName,
       coalesce(he.HeadDetailName, '')::varchar(200) as ExtraByName
from View_BillBalanceDetail v
join Bill_BillDetail b on b.BillID = v.BillID
left join Master_HeadListdetail hd on hd.HeadDetailID = b.DiscountBy
left join Master_HeadListdetail he on he.HeadDetailID = b.ExtraBy;

-- -------------------------------------------------------------------------------------
-- Doctors: commission per test group (every live group, with the doctor's figures or 0),
-- and the bills of a referring doctor for settling the commission.
-- -------------------------------------------------------------------------------------
create view View_DoctorCompliment as
select d.DoctorID, g.GroupID, d.DoctorCode, d.DoctorName, g.GroupCode, g.GroupName,
       coalesce(c.ComplimentID, 0) as ComplimentID, coalesce(c.IsPercentage, false) as IsPercentage,
       coalesce(c.ComplimentPercentage, 0)::numeric(18,2) as ComplimentPercentage,
       coalesce(c.ComplimentRate, 0)::numeric(18,2) as ComplimentRate
from Doctor_DoctorDetail d
cross join Master_GroupDetail g
left join Compliment_ComplimentDetail c
       on c.Type = 'Doctor' and c.TypeID = d.DoctorID and c.GroupID = g.GroupID and not c.IsDeleted
where not d.Deleted and g.Active and not g.Deleted;

-- Bills by their referring doctor; PaidAmount = paid so far, DoctorAmount = the doctor's share
-- the booking worked out.
create view View_DoctorCutDetail as
select v.BillID, b.RefDoctorID as DoctorID, v.CentreID, v.UHID, v.PatientName, v.Mobile, v.EmailID,
       (coalesce(r.AgeYear, 0) || 'Y ' || coalesce(r.AgeMonth, 0) || 'M ' || coalesce(r.AgeDay, 0) || 'D')::varchar(20) as Age,
       v.TestList, v.BillType, v.BillNo, v.BookingDate as BillOpenDate, v.BookingDate, v.CentreName,
       coalesce(d.DoctorName, '')::varchar(200) as DoctorName, v.BillAmount, v.TotalPaid as PaidAmount
from View_BillBalanceDetail v
join Bill_BillDetail b on b.BillID = v.BillID
left join Patient_PatientRecord r on r.RecordID = v.RecordID
left join Doctor_DoctorDetail d on d.DoctorID = b.RefDoctorID;

create view View_DoctorMultiCutDetail as
select c.BillID, c.DoctorID, c.CentreID, c.UHID, c.PatientName, c.Mobile, c.EmailID, c.Age, c.TestList, c.BillType,
       c.BillNo, c.BillOpenDate, c.BookingDate, c.CentreName, c.DoctorName, c.BillAmount, b.DoctorAmount
from View_DoctorCutDetail c
join Bill_BillDetail b on b.BillID = c.BillID;

-- -------------------------------------------------------------------------------------
-- Centres: tests booked per centre and test (CentreInformation, CentreAccountDashboard);
-- one centre's figures (CentreDetailDashboard) are Pro_DashboardFilterInformation's for it.
-- -------------------------------------------------------------------------------------
create view View_DashboardCentreDetail as
select b.CentreID, c.CentreName, t.TestCode, count(*)::integer as NoofTest
from Bill_OrderDetail o
join Bill_BillDetail b on b.BillID = o.BillID and not b.Deleted
join Company_CentreDetail c on c.CentreID = b.CentreID
join LabMaster_Test t on t.TestID = o.ItemID
where not o.Deleted
group by b.CentreID, c.CentreName, t.TestCode;

create function pro_dashboardfilterinformation_centre(
    p_userid integer DEFAULT NULL, p_type varchar DEFAULT NULL,
    p_fromdate timestamp DEFAULT NULL, p_todate timestamp DEFAULT NULL, p_centreid integer DEFAULT NULL)
returns table (TotalBooking integer, TotalBookingAmount numeric(18,2), TotalCollection numeric(18,2),
               TotalBalance numeric(18,2), NewPatient integer, OldPatient integer,
               TotalReceipt numeric(18,2), TotalRefund numeric(18,2), TotalSampleCollect integer,
               TotalSampleReceive integer, TotalReportIncomplete integer, TotalReportcomplete integer,
               TotalReportValidate integer)
language sql as $$
    select * from pro_dashboardfilterinformation(p_userid, p_type, p_fromdate, p_todate, p_centreid)
$$;
