-- =====================================================================================
-- Z-seed: what the program needs to start. Loaded last.
-- Sign-in: LoginName admin, password admin (stored as Security.Encryption.Encode("admin")).
-- No licence key is stored: RegType and Authentication stay empty, so the expiry and licence
-- checks of Security/SoftwareValidity.cs stay in force.
-- =====================================================================================

-- State / city / area
insert into Master_StateDetail (StateID, State) values (1, 'Delhi');
insert into Master_CityDetail (CityID, StateID, City) values (1, 1, 'New Delhi');
insert into Master_AreaDetail (AreaID, CityID, Area) values (1, 1, 'Connaught Place');

-- Company (logo file: ~/logo/logo.png)
insert into Company_CompanyDetail (CompanyID, LicenseNo, CompanyCode, CompanyName, OwnerName, Degree, Phone, Mobile,
    EmergencyMobile, Address, CountryID, StateID, CityID, EmailID, Website, TagLine, RegType, Authentication,
    SoftwareName, CompanyLogo, EstablishmentDate)
values (1, '', 'SLR', 'Selrino Diagnostics', 'Administrator', '', '011-0000000', '9000000000',
    '9000000001', 'Connaught Place, New Delhi', 1, 1, 1, 'info@localhost', 'http://127.0.0.1/', 'Laboratory Management',
    '', '', 'SelriNo LabMS', 'logo.png', '2020-01-01');

-- Head lists: navigation icons (NavigationDetail.aspx 'ddlicon')
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (1, 'ICON', 'Menu Icon');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (1, 1, 'home', 'home'),
    (2, 1, 'info-circle', 'info-circle'),
    (3, 1, 'cog', 'cog'),
    (4, 1, 'users', 'users'),
    (5, 1, 'file-text', 'file-text');

-- Centre
insert into Company_CentreDetail (CentreID, Code, CentreName, Address, Mobile, EmailID, IsMain, CentreType, StateID, CityID, AreaID)
values (1, 'MAIN', 'Main Centre', 'Connaught Place, New Delhi', '9000000000', 'centre@localhost', true, 'Main', 1, 1, 1);

-- Administrator role and user (UserType 0: permissions by role)
insert into User_RoleDetail (RoleID, RoleName, RoleDetail, ThemeID) values (1, 'Administrator', 'Administrator', 1);
insert into User_UserDetail (UserID, RoleID, FullName, UserName, LoginName, Password, Mobile, EmailID, UserType,
    CompanyID, CentreID, Photo, DOB, DOJ)
values (1, 1, 'Administrator', 'Administrator', 'admin', 'jOCsg0cHlDM=', '9000000000', 'admin@localhost', 0,
    1, 1, 'doctor.png', '1990-01-01', '2020-01-01');
insert into Company_CentrePermissionDetail (UserID, CentreID, Status) values (1, 1, true);

-- Toast settings (AlertMessage.MessageShow: types are upper-cased before the look-up)
insert into Popup_PopupSetting (Popuptype, Position, LoaderBg, Popupicon, HideAfter, Stack, AllowToastClose, ShowHideTransition, Reset) values
    ('SUCCESS', 'top-right', '#5ba035', 'success', '3500', '6', 'true', 'fade', 'Y'),
    ('DANGER',  'top-right', '#bf441d', 'error',   '3500', '6', 'true', 'fade', 'Y'),
    ('ERROR',   'top-right', '#bf441d', 'error',   '3500', '6', 'true', 'fade', 'Y'),
    ('WARNING', 'top-right', '#da8609', 'warning', '3500', '6', 'true', 'fade', 'Y'),
    ('INFO',    'top-right', '#3b98b5', 'info',    '3500', '6', 'true', 'fade', 'Y');

-- Settings (codes the code looks up). All off, except TRACK (page visits recorded in the
-- database only). EMAIL / SMS / FMAIL and the SMS / e-mail queue codes stay off.
insert into Setting_SettingDetail (SettingID, SettingCode, SettingDetail) values
    (1,  'TRACK',   'Record the pages a user visits'),
    (2,  'EMAIL',   'Send e-mail'),
    (3,  'SMS',     'Send SMS'),
    (4,  'FMAIL',   'Mail machine details to the software vendor'),
    (5,  'SSMSP',   'Queue SMS to the patient'),
    (6,  'SSMSC',   'Queue SMS to the centre'),
    (7,  'SSMSD',   'Queue SMS to the doctor'),
    (8,  'SMAILP',  'Queue e-mail to the patient'),
    (9,  'SMAILC',  'Queue e-mail to the centre'),
    (10, 'SMAILD',  'Queue e-mail to the doctor'),
    (11, 'URF',     'Pathology result setting (URF)'),
    (12, 'ADV',     'Pathology validation setting (ADV)'),
    (13, 'AVRM',    'Pathology resulting setting (AVRM)'),
    (14, 'AVRD',    'Pathology resulting setting (AVRD)'),
    (15, 'PBP',     'Billing setting (PBP)'),
    (16, 'MCENTRE', 'Centre registration setting (MCENTRE)'),
    (17, 'JAGE',    'Minimum joining age check'),
    (18, 'BPR',     'Sample-wise workload setting (BPR)'),
    (19, 'AMSC',    'Collect samples automatically after booking');
insert into Setting_settingPermission (SettingID, RoleID, UserID, IsActive)
select s.SettingID, 1, 0, s.SettingCode = 'TRACK' from Setting_SettingDetail s order by s.SettingID;

-- Menu: main entries (Path '#') and the pages of the start area. Path = URL below the site root.
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (1,  'Dashboard',            '#',                                         'home',        'Dashboard',            0, 1),
    (2,  'Home',                 'Navigation/Dashboard/UserHome.aspx',        '',            'Dashboard',            1, 1),
    (3,  'Company Detail',       'Navigation/Dashboard/CompanyDetail.aspx',   '',            'Company Detail',       1, 2),
    (4,  'Change Password',      'Navigation/Dashboard/ChangeUserPassword.aspx', '',         'Change Password',      1, 3),
    (5,  'User Tracking',        'Navigation/Dashboard/UserTracking.aspx',    '',            'User Tracking',        1, 4),
    (6,  'About',                '#',                                         'info-circle', 'About',                0, 99),
    (7,  'About Software',       'Navigation/About/About.aspx',               '',            'About',                6, 1),
    (8,  'Barcode Login Test',   'Navigation/About/BarcodeLoginTest.aspx',    '',            'Barcode Login Test',   6, 2),
    (9,  'Data Upload',          'Navigation/About/DataUpload.aspx',          '',            'Data Upload',          6, 3),
    (10, 'Master Filling',       'Navigation/About/MasterFilling.aspx',       '',            'Master Filling',       6, 4);
-- Settings pages (Navigation/SoftwareInfo)
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (100, 'Settings',              '#',                                                 'cog', 'Settings',              0,   90),
    (101, 'State Master',          'Navigation/SoftwareInfo/StateInfoDetail.aspx',      '',    'State Master',          100, 1),
    (102, 'City Master',           'Navigation/SoftwareInfo/CityInfoDetail.aspx',       '',    'City Master',           100, 2),
    (103, 'Area Master',           'Navigation/SoftwareInfo/AreaInfoDetail.aspx',       '',    'Area Master',           100, 3),
    (104, 'Email Setting',         'Navigation/SoftwareInfo/EmailSetting.aspx',         '',    'Email Setting',         100, 4),
    (105, 'User Role',             'Navigation/SoftwareInfo/RoleDetail.aspx',           '',    'User Role',             100, 5),
    (106, 'TPA Sponsor',           'Navigation/SoftwareInfo/TPASponser.aspx',           '',    'TPA Sponsor',           100, 6),
    (107, 'Master Head',           'Navigation/SoftwareInfo/MasterHead.aspx',           '',    'Master Head',           100, 7),
    (108, 'Master Head Detail',    'Navigation/SoftwareInfo/MasterHeadDetail.aspx',     '',    'Master Head Detail',    100, 8),
    (109, 'Menu Navigation',       'Navigation/SoftwareInfo/NavigationDetail.aspx',     '',    'Menu Navigation',       100, 9),
    (110, 'Menu Permission',       'Navigation/SoftwareInfo/NavigationPermission.aspx', '',    'Menu Permission',       100, 10),
    (111, 'User Registration',     'Navigation/SoftwareInfo/UserRegistration.aspx',     '',    'User Registration',     100, 11);
-- School and online examination
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (700, 'School',                 '#',                                                       'users', 'School',                 0,   50),
    (701, 'School Class',           'Navigation/SchoolMaster/SchoolClassDetail.aspx',          '',      'School Class',           700, 1),
    (702, 'School Section',         'Navigation/SchoolMaster/SchoolClassSectionDetail.aspx',   '',      'School Section',         700, 2),
    (703, 'School Subject',         'Navigation/SchoolMaster/SchoolSubjectDetail.aspx',        '',      'School Subject',         700, 3),
    (704, 'School Class Subject',   'Navigation/SchoolMaster/SchoolClassSubjectDetail.aspx',   '',      'School Class Subject',   700, 4),
    (705, 'School Paper Set',       'Navigation/SchoolMaster/SchoolPaperSetDetail.aspx',       '',      'School Paper Set',       700, 5),
    (706, 'School Question Upload', 'Navigation/SchoolMaster/SchoolQuestionuploadDetail.aspx', '',      'School Question Upload', 700, 6),
    (707, 'School Assign Paper',    'Navigation/SchoolMaster/SchoolAssignPaperDetail.aspx',    '',      'School Assign Paper',    700, 7),
    (708, 'Student Registration',   'Navigation/SchoolRegistration/StudentRegistrationInfo.aspx', '',   'Student Registration',   700, 8),
    (709, 'Student Record',         'Navigation/SchoolRegistration/StudentRecordDetail.aspx',  '',      'Student Record',         700, 9);
-- Payroll
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (600, 'Payroll',                '#',                                                    'money', 'Payroll',                0,   60),
    (601, 'Pay Head',               'Navigation/Payroll/PayrollHead.aspx',                  '',      'Pay Head',               600, 1),
    (602, 'Employee Salary',        'Navigation/Payroll/PayrollEmployeeDetail.aspx',        '',      'Employee Salary',        600, 2),
    (603, 'Employee Pay Head',      'Navigation/Payroll/PayrollEmployeeWorking.aspx',       '',      'Employee Pay Head',      600, 3),
    (604, 'Attendance And Leave',   'Navigation/Payroll/PayrollEmployeeLeave.aspx',         '',      'Attendance And Leave',   600, 4),
    (605, 'Pay Slip Generation',    'Navigation/Payroll/PayrollEmployeeWorkingGeneration.aspx', '',  'Pay Slip Generation',    600, 5),
    (606, 'Pay Slip Print',         'Navigation/Payroll/PayrollEmployeeSlipReport.aspx',    '',      'Pay Slip Print',         600, 6);
insert into Menu_MenuProcedure (NavigationID, ProcedureName) values (606, 'Pro_Report_PayrollEmployeeSlip');
-- Pay head types (PayrollHead 'ddlhead': TypeID = HeadID), payment modes (EPM), pay periods (PMONTH:
-- the months of this year and the next, made when the database is made).
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values
    (600, 'PWHE', 'Earning'), (601, 'PWHD', 'Deduction'), (602, 'EPM', 'Payment Mode'), (603, 'PMONTH', 'Pay Month');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (6000, 602, 'CASH', 'Cash'), (6001, 602, 'BANK', 'Bank Transfer'), (6002, 602, 'CHEQUE', 'Cheque');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName)
select 6009 + n, 603, to_char(m, 'MMYYYY'), to_char(m, 'FMMonth YYYY')
from generate_series(date_trunc('year', now()), date_trunc('year', now()) + interval '23 months', interval '1 month') with ordinality g(m, n);
-- Lab masters (tests, profiles, packages, samples, comments, rate lists, analysers)
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (300, 'Lab Masters',           '#',                                              'file-text', 'Lab Masters',           0,   20),
    (301, 'Investigation',         'Navigation/Labourtary/InvestigationDetail.aspx', '',          'Investigation',         300, 1),
    (302, 'Investigation Profile', 'Navigation/Labourtary/InvestigationProfile.aspx', '',         'Investigation Profile', 300, 2),
    (303, 'Investigation Package', 'Navigation/Labourtary/InvestigationPackage_.aspx', '',        'Investigation Package', 300, 3),
    (304, 'Sample Type',           'Navigation/Labourtary/SampleDetail.aspx',        '',          'Sample Type',           300, 4),
    (305, 'Investigation Comment', 'Navigation/Labourtary/InvestigationComment.aspx', '',         'Investigation Comment', 300, 5),
    (306, 'Item Rate List',        'Navigation/RateList/ItemRateList.aspx',          '',          'Item Rate List',        300, 6),
    (307, 'Machine',               'Navigation/Machine/MachineDetail.aspx',          '',          'Machine',               300, 7),
    (308, 'Machine Order',         'Navigation/Machine/MachineOrderDetail.aspx',     '',          'Machine Order',         300, 8),
    (309, 'Machine Result',        'Navigation/Machine/MachineResultDetail.aspx',    '',          'Machine Result',        300, 9);
-- Head lists: patient types (rate lists 'PT'), report types (tests 'ddlreporttype')
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (300, 'PT', 'Patient Type'), (301, 'RT', 'Report Type');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (3000, 300, 'GEN', 'General'),
    (3001, 300, 'STF', 'Staff'),
    (3010, 301, 'PATH', 'Pathology'),
    (3011, 301, 'RADIO', 'Radiology');
-- Registration, centres and doctors
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (400, 'Registration',             '#',                                                    'users', 'Registration',             0,   10),
    (401, 'Centre Registration',      'Navigation/RegistrationDetail/Centreregistration.aspx',        '', 'Centre Registration',      400, 1),
    (402, 'Doctor Registration',      'Navigation/RegistrationDetail/ConsultationRegistration.aspx',  '', 'Doctor Registration',      400, 2),
    (403, 'Patient Registration',     'Navigation/RegistrationDetail/DirectPatientregistration.aspx', '', 'Patient Registration',     400, 3),
    (404, 'Patient Master',           'Navigation/RegistrationDetail/PatientRegistration.aspx',       '', 'Patient Master',           400, 4),
    (405, 'Patient Information',      'Navigation/PatientInformation/PatientInfoDetail.aspx',         '', 'Patient Information',      400, 5),
    (406, 'Centre Account Dashboard', 'Navigation/CentreInformation/CentreAccountDashboard.aspx',     '', 'Centre Account Dashboard', 400, 6),
    (407, 'Centre Accounts',          'Navigation/CentreInformation/CentreAccountInformation.aspx',   '', 'Centre Accounts',          400, 7),
    (408, 'Centre Dashboard',         'Navigation/CentreInformation/CentreDetailDashboard.aspx',      '', 'Centre Dashboard',         400, 8),
    (409, 'Centre Information',       'Navigation/CentreInformation/CentreInformation.aspx',          '', 'Centre Information',       400, 9),
    (410, 'Doctor Flat Cut',          'Navigation/DoctorInformation/DoctorFlatCut.aspx',              '', 'Doctor Flat Cut',          400, 10),
    (411, 'Doctor Multi Cut',         'Navigation/DoctorInformation/DoctorMultiCut.aspx',             '', 'Doctor Multi Cut',         400, 11),
    (412, 'Biomedical Waste',         'Navigation/BioChemicalWaste/BioChemicalWaste.aspx',            '', 'Biomedical Waste',         400, 12);
-- Doctor registration combos: consultant type (CT) and specialisation (CS)
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (400, 'CT', 'Consultant Type'), (401, 'CS', 'Specialisation');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (4000, 400, 'CON', 'Consultant'), (4001, 400, 'REF', 'Referring Doctor'),
    (4002, 401, 'PAT', 'Pathologist'), (4003, 401, 'RAD', 'Radiologist'), (4004, 401, 'GP', 'General Physician');
-- Billing, patient wallet, MIS; the report procedure of each print and MIS report
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (500, 'Billing',             '#',                                           'file-text', 'Billing',             0, 50),
    (501, 'Laboratory Bill',     'Navigation/Billing/LabourtaryBill.aspx',        '', 'Laboratory Bill',     500, 1),
    (502, 'Payment Detail',      'Navigation/Billing/LabourtaryPaymentDetail.aspx', '', 'Payment Detail',    500, 2),
    (503, 'Receipt',             'Navigation/Billing/LabourtaryReceipt.aspx',     '', 'Receipt',             500, 3),
    (504, 'Refund',              'Navigation/Billing/LabourtaryRefund.aspx',      '', 'Refund',              500, 4),
    (505, 'Voucher',             'Navigation/Billing/VoucherDetail.aspx',         '', 'Voucher',             500, 5),
    (506, 'Voucher Return',      'Navigation/Billing/VoucherReturnDetail.aspx',   '', 'Voucher Return',      500, 6),
    (507, 'Digital Card',        'Navigation/DigitalCard/DigitalCardDetail.aspx', '', 'Digital Card',        500, 7),
    (508, 'Digital Card Refund', 'Navigation/DigitalCard/DigitalCardRefund.aspx', '', 'Digital Card Refund', 500, 8),
    (509, 'MIS Reporting',       'Navigation/MIS/MISReporting.aspx',              '', 'MIS Reporting',       500, 9);
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (501, 0, '', 'Bill', 'Pro_Report_BillDetail'),
    (502, 0, '', 'Receipt', 'Pro_Report_ReceiptDetail'),
    (503, 0, '', 'Receipt', 'Pro_Report_ReceiptDetail'),
    (504, 0, '', 'Refund', 'Pro_Report_ReceiptDetail'),
    (505, 0, '', 'Voucher', 'Pro_Report_VoucherDetail'),
    (506, 0, '', 'Voucher Return', 'Pro_Report_VoucherDetail'),
    (507, 0, '', 'Digital Card', 'Pro_Report_DigitalCardDetail'),
    (508, 0, '', 'Digital Card Refund', 'Pro_Report_DigitalCardDetail'),
    (509, 500, 'Bill Register', 'Bills booked in the period', 'Pro_MIS_BillRegister'),
    (509, 501, 'Receipt Register', 'Receipts and refunds taken in the period', 'Pro_MIS_ReceiptRegister');
insert into Menu_MenuProcedurePermission (ButtonID, RoleID, UserID, Active) values (500, 1, 0, true), (501, 1, 0, true);
-- Head lists of the payment and voucher combos
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (500, 'PAYMODE', 'Payment Mode'), (501, 'VOUCHERTYPE', 'Voucher Type');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (5000, 500, 'CASH', 'Cash'), (5001, 500, 'CARD', 'Card'), (5002, 500, 'CHEQUE', 'Cheque'), (5003, 500, 'EWALLET', 'E-Wallet'),
    (5010, 501, 'ADV', 'Advance'), (5011, 501, 'SET', 'Settlement');
-- Administration pages; head lists of the department (HA) and group type (GT) combos
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (200, 'Administration',          '#',                                               'cog', 'Administration',          0,   90),
    (201, 'Centre Permission',       'Navigation/SoftwareInfo/AssignCentrePermission.aspx', '', 'Centre Permission',       200, 1),
    (202, 'Client Detail',           'Navigation/SoftwareInfo/ClientDetail.aspx',       '',    'Client Detail',           200, 2),
    (203, 'Coupon Detail',           'Navigation/SoftwareInfo/CouponDetail.aspx',       '',    'Coupon Detail',           200, 3),
    (204, 'Doctor Group Permission', 'Navigation/SoftwareInfo/DoctorGroupPermission.aspx', '', 'Doctor Group Permission', 200, 4),
    (205, 'MIS Permission',          'Navigation/SoftwareInfo/MISPermission.aspx',      '',    'MIS Permission',          200, 5),
    (206, 'Occasion Detail',         'Navigation/SoftwareInfo/OccasionDetail.aspx',     '',    'Occasion Detail',         200, 6),
    (207, 'SMS Setting',             'Navigation/SoftwareInfo/SMSSetting.aspx',         '',    'SMS Setting',             200, 7),
    (208, 'Software Setting',        'Navigation/SoftwareInfo/SoftwareSetting.aspx',    '',    'Software Setting',        200, 8),
    (209, 'Department Master',       'Navigation/GeneralMaster/Department.aspx',        '',    'Department Master',       200, 9),
    (210, 'Group Master',            'Navigation/GeneralMaster/Group.aspx',             '',    'Group Master',            200, 10),
    (211, 'Staff Chat',              'Navigation/Chat/ChatDetail.aspx',                 '',    'Staff Chat',              200, 11),
    (212, 'Notification Detail',     'Navigation/Chat/NotificationDetail.aspx',         '',    'Notification Detail',     200, 12),
    (213, 'Compliment Type',         'Navigation/Compliment/ComplimentTypeDetail.aspx', '',    'Compliment Type',         200, 13);
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (200, 'HA', 'Account Head'), (201, 'GT', 'Group Type');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (2000, 200, 'PATH', 'Pathology'), (2001, 200, 'RADIO', 'Radiology'),
    (2002, 201, 'PATH', 'Pathology'), (2003, 201, 'RADIO', 'Radiology');
-- Booking changes and pathology result entry; result statuses (head list RS)
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (800, 'Pathology Working', '#', 'activity', 'Pathology Working', 0, 80),
    (801, 'Booking Modify', 'Navigation/PathologyWorking/PatientBookingModify.aspx', '', 'Booking Modify', 800, 1);
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (801, 0, '', 'Bill', 'Pro_Report_BillDetail');
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (800, 'RS', 'Result Status');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (8000, 800, 'I', 'Incomplete'), (8001, 800, 'C', 'Complete'), (8002, 800, 'V', 'Validated'), (8003, 800, 'P', 'Printed');
-- Pathology working (samples, turn-around times, worksheets, workloads, validation, report print)
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (901, 'Collect Sample',         'Navigation/PathologyWorking/CollectSample.aspx',         '', 'Collect Sample',         800, 2),
    (902, 'Bulk Receive Sample',    'Navigation/PathologyWorking/BulkReceiveSample.aspx',     '', 'Bulk Receive Sample',    800, 3),
    (903, 'Pathology TAT',          'Navigation/PathologyWorking/PathologyTATDetail.aspx',    '', 'Pathology TAT',          800, 4),
    (904, 'Patient Wise Worksheet', 'Navigation/PathologyWorking/PatientWiseWorksheet.aspx',  '', 'Patient Wise Worksheet', 800, 5),
    (905, 'Workload By Group',      'Navigation/PathologyWorking/WorkloadByGroupWise.aspx',   '', 'Workload By Group',      800, 6),
    (906, 'Workload By Outsource',  'Navigation/PathologyWorking/WorkloadByOutsource.aspx',   '', 'Workload By Outsource',  800, 7),
    (907, 'Workload By Patient',    'Navigation/PathologyWorking/WorkloadByPatientWise.aspx', '', 'Workload By Patient',    800, 8);
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (904, 0, '', 'Worksheet', 'Pro_Report_PathologyWorksheet'),
    (905, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport'),
    (906, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport'),
    (907, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport');
-- Radiology working and reporting; radiology report statuses (head list RRS); the mail server and
-- SMS gateway stand-in started by ./start.sh as the default e-mail and SMS setups
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (1100, 'Radiology Working', '#', 'monitor', 'Radiology Working', 0, 85),
    (1101, 'Modality Arrive', 'Navigation/RadiologyWorking/RadiologyModilityArrive.aspx', '', 'Modality Arrive', 1100, 1),
    (1102, 'Radiology Workload', 'Navigation/RadiologyWorking/RadiologyWorkload.aspx', '', 'Radiology Workload', 1100, 2),
    (1103, 'Radiology Reporting', 'Navigation/RadiologyWorking/RadiologyReporting.aspx', '', 'Radiology Reporting', 1100, 3),
    (1110, 'Reporting', '#', 'send', 'Reporting', 0, 86),
    (1111, 'Pathology Reporting', 'Navigation/Reporting/PathologyReporting.aspx', '', 'Pathology Reporting', 1110, 1),
    (1112, 'Report Dispatch', 'Navigation/Reporting/ReportDispath.aspx', '', 'Report Dispatch', 1110, 2),
    (1113, 'Email Reporting', 'Navigation/Reporting/EmailReporting.aspx', '', 'Email Reporting', 1110, 3),
    (1114, 'SMS Reporting', 'Navigation/Reporting/SMSReporting.aspx', '', 'SMS Reporting', 1110, 4);
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (1111, 0, '', 'Pathology Report', 'Pro_Report_PathologyReporting');
insert into Master_HeadDetail (HeadID, HeadCode, HeadName) values (1100, 'RRS', 'Radiology Report Status');
insert into Master_HeadListdetail (HeadDetailID, HeadID, HeadDetailCode, HeadDetailName) values
    (11000, 1100, 'C', 'Complete'), (11001, 1100, 'D', 'Draft');
insert into Email_EmailSetting (CentreID, EmailID, Password, SMTP, Port, IsDefault) values (1, 'lab@127.0.0.1', '', '127.0.0.1', 587, true);
insert into SMS_SMSSetting (CentreID, SenderID, APIUserName, APIPassword, URL, URLParameter, SuccessCode, IsDefault) values
    (1, 'LAB', 'lab', 'lab', 'http://127.0.0.1:8091/send?', 'user=@USERNAME&pass=@PASSWORD&sender=@SENDERID&to=@TO&text=@MESSAGE', 'ACCEPTED', true);
-- App endpoints and patient portal; the app's lab report (ApiFiles/PatientResultReport reads NavigationID 59)
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (59, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport');
-- Lab working (sample receiving copies, workloads, report sending, label print)
insert into Menu_Navigation (NavigationID, Navigation, Path, Icon, Title, ParentID, OrderNo) values
    (1000, 'Lab Working',                  '#',                                                           'flask', 'Lab Working',                  0, 85),
    (1001, 'Pathology Sample Collection',  'Navigation/LabourtaryWorking/PathologySampleCollection.aspx',     '', 'Pathology Sample Collection',  1000, 1),
    (1002, 'Receive Sample',               'Navigation/LabourtaryWorking/ReceiveSample.aspx',                 '', 'Receive Sample',               1000, 2),
    (1003, 'Pathology Sample Receiving',   'Navigation/LabourtaryWorking/pathologySampleReceiving.aspx',      '', 'Pathology Sample Receiving',   1000, 3),
    (1004, 'Sample Receiving',             'Navigation/LabourtaryWorking/SampleReceiving.aspx',               '', 'Sample Receiving',             1000, 4),
    (1005, 'Pathology Workload By Group',  'Navigation/LabourtaryWorking/PathologyWorkloadByGroup.aspx',      '', 'Pathology Workload By Group',  1000, 5),
    (1006, 'Pathology Workload By Patient','Navigation/LabourtaryWorking/PathologyWorkloadByPatient.aspx',    '', 'Pathology Workload By Patient',1000, 6),
    (1007, 'Pathology Workload By Sample', 'Navigation/LabourtaryWorking/PathologyWorkloadBySampleWise.aspx', '', 'Pathology Workload By Sample', 1000, 7),
    (1008, 'Pathology Workload',           'Navigation/LabourtaryWorking/PathologyWorkload.aspx',             '', 'Pathology Workload',           1000, 8),
    (1009, 'Pathology Worksheet',          'Navigation/LabourtaryWorking/PathologyWorksheet.aspx',            '', 'Pathology Worksheet',          1000, 9),
    (1010, 'Report Sending',               'Navigation/LabourtaryWorking/LabourtaryReportingSending.aspx',    '', 'Report Sending',               1000, 10),
    (1011, 'Barcode Print',                'Navigation/BarcodePrint/BarcodePrint.aspx',                       '', 'Barcode Print',                1000, 11);
insert into Menu_MenuProcedure (NavigationID, ButtonID, ButtonName, ReportName, ProcedureName) values
    (1005, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport'),
    (1006, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport'),
    (1007, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport'),
    (1008, 0, '', 'Pathology Report', 'Pro_Report_PathologyOrderReport'),
    (1010, 0, '', 'Pathology Report', 'Pro_Report_PathologyReport');
insert into Menu_Permission (NavigationID, RoleID, UserID, P_Access, P_Save, P_Update, P_Delete, P_Print)
select n.NavigationID, 1, 0, true, true, true, true, true from Menu_Navigation n order by n.NavigationID;

-- Identity counters past the seeded keys
select setval(pg_get_serial_sequence('master_statedetail', 'stateid'), (select max(StateID) from Master_StateDetail));
select setval(pg_get_serial_sequence('master_citydetail', 'cityid'), (select max(CityID) from Master_CityDetail));
select setval(pg_get_serial_sequence('master_areadetail', 'areaid'), (select max(AreaID) from Master_AreaDetail));
select setval(pg_get_serial_sequence('company_companydetail', 'companyid'), (select max(CompanyID) from Company_CompanyDetail));
select setval(pg_get_serial_sequence('master_headdetail', 'headid'), (select max(HeadID) from Master_HeadDetail));
select setval(pg_get_serial_sequence('master_headlistdetail', 'headdetailid'), (select max(HeadDetailID) from Master_HeadListdetail));
select setval(pg_get_serial_sequence('company_centredetail', 'centreid'), (select max(CentreID) from Company_CentreDetail));
select setval(pg_get_serial_sequence('user_roledetail', 'roleid'), (select max(RoleID) from User_RoleDetail));
select setval(pg_get_serial_sequence('user_userdetail', 'userid'), (select max(UserID) from User_UserDetail));
select setval(pg_get_serial_sequence('setting_settingdetail', 'settingid'), (select max(SettingID) from Setting_SettingDetail));
select setval(pg_get_serial_sequence('menu_navigation', 'navigationid'), (select max(NavigationID) from Menu_Navigation));
