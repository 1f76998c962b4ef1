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

