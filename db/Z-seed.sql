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
-- Issue 8: administration pages; head lists of the department (HA) and group type (GT) combos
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
