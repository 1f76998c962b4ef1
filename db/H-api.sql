-- =====================================================================================
-- H-api: the mobile-app endpoints (ApiFiles) and the patient portal (PatientLogin.aspx,
-- PatientNavigation). The patient signs in with Patient_PatientDetail.Username/Password.
-- =====================================================================================

-- The patient portal's sign-in rows (PatientLogin.aspx): live patients with their login.
create view View_patientLoginDetail as
select p.PatientID, p.UHID, p.Title, p.PatientName, p.GTitle, p.GuardianName, p.GuardianRelationID, p.Mobile, p.EmailID,
       p.IDTypeID, p.IDTypeNo, p.CasteID, p.ReligionID, p.GenderID, p.BloodGroupID, p.OccupationID, p.Address, p.PinCode,
       p.StateID, p.CityID, p.AreaID, p.NationalityID, p.Remark, p.RegistrationDate, p.RegistrationTime, p.PatientPhoto,
       p.Active, p.Username, p.Password
from Patient_PatientDetail p
where not p.Deleted and p.Username <> '';

-- shared with issue 15: View_LabourtaryWorkloadDetail
create view View_LabourtaryWorkloadDetail as
select w.OrderID, o.ItemID, r.SampleNo, r.PatientName, r.TestCode, r.TestName, r.UHID, r.Mobile, r.EmailID, r.OrderNo,
       o.IsUrgent, coalesce(w.Results, 0) > 0 as Status, coalesce(w.Lowest, 0) >= 3 as VerifiedStatus, r.CentreName,
       r.Code, h.DoctorName, r.SampleName, udf_ResultStatusCode(w.Lowest, w.Results) as ReportValidation
from View_PathologyWorkloadOrder w
join Bill_OrderDetail o on o.OrderID = w.OrderID
join View_SampleReceiving r on r.OrderID = w.OrderID
join View_PathologyWorkloadBill h on h.BillID = w.BillID;

