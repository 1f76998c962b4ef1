-- =====================================================================================
-- B-settings: the settings pages of Navigation/SoftwareInfo (areas, cities, states, e-mail
-- setups, roles, TPA sponsors, head lists, menu and menu rights, staff users).
-- Their tables are in A-core.sql, except the sponsors and the stores here.
-- Each Pro_X saves one row: the key is InputOutput (0 = new row) and comes back.
-- =====================================================================================

-- -------------------------------------------------------------------------------------
-- State / city / area (StateInfoDetail, CityInfoDetail, AreaInfoDetail)
-- -------------------------------------------------------------------------------------
create view View_GridCityDetail as
select c.CityID, c.StateID, c.City, coalesce(s.State, '')::varchar(200) as State, c.Active
from Master_CityDetail c
left join Master_StateDetail s on s.StateID = c.StateID
where not c.Deleted;

create view View_GridAreaDetail as
select a.AreaID, a.CityID, a.Area, coalesce(c.City, '')::varchar(200) as City, a.Active
from Master_AreaDetail a
left join Master_CityDetail c on c.CityID = a.CityID
where not a.Deleted;

create function pro_master_statedetail(
    INOUT p_stateid integer DEFAULT NULL, p_statename varchar DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Master_StateDetail set State = coalesce(p_statename, ''), Active = coalesce(p_active, true),
            MBY = p_loginid, MAT = now()
        where StateID = p_stateid;
    else
        insert into Master_StateDetail (State, Active, CBY)
        values (coalesce(p_statename, ''), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning StateID into p_stateid;
    end if;
end $$;

create function pro_master_citydetail(
    INOUT p_cityid integer DEFAULT NULL, p_stateid integer DEFAULT NULL, p_cityname varchar DEFAULT NULL,
    p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Master_CityDetail set StateID = coalesce(p_stateid, 0), City = coalesce(p_cityname, ''),
            Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where CityID = p_cityid;
    else
        insert into Master_CityDetail (StateID, City, Active, CBY)
        values (coalesce(p_stateid, 0), coalesce(p_cityname, ''), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning CityID into p_cityid;
    end if;
end $$;

create function pro_master_areadetail(
    INOUT p_areaid integer DEFAULT NULL, p_cityid integer DEFAULT NULL, p_areaname varchar DEFAULT NULL,
    p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Master_AreaDetail set CityID = coalesce(p_cityid, 0), Area = coalesce(p_areaname, ''),
            Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where AreaID = p_areaid;
    else
        insert into Master_AreaDetail (CityID, Area, Active, CBY)
        values (coalesce(p_cityid, 0), coalesce(p_areaname, ''), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning AreaID into p_areaid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- E-mail setups (EmailSetting). Mail type = a head item (EmailTypeID); the page sends ids as text.
-- -------------------------------------------------------------------------------------
create view View_GridEmailDetail as
select e.EmailSetupID, e.CentreID, e.EmailTypeID, coalesce(c.CentreName, '')::varchar(200) as CentreName,
       coalesce(t.HeadDetailName, '')::varchar(200) as EmailType, e.EmailID, e.Password, e.SMTP, e.Port,
       e.IsDefault, e.Active
from Email_EmailSetting e
left join Company_CentreDetail c on c.CentreID = e.CentreID
left join Master_HeadListdetail t on t.HeadDetailID = e.EmailTypeID
where not e.Deleted;

create function pro_email_emaildetail(
    INOUT p_emailsetupid integer DEFAULT NULL, p_centreid integer DEFAULT NULL, p_emailtypeid varchar DEFAULT NULL,
    p_emailid varchar DEFAULT NULL, p_password varchar DEFAULT NULL, p_smtp varchar DEFAULT NULL,
    p_port varchar DEFAULT NULL, p_isdefault boolean DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Email_EmailSetting set CentreID = coalesce(p_centreid, 0),
            EmailTypeID = coalesce(nullif(p_emailtypeid, '')::integer, 0), EmailID = coalesce(p_emailid, ''),
            Password = coalesce(p_password, ''), SMTP = coalesce(p_smtp, ''),
            Port = coalesce(nullif(p_port, '')::integer, 25), IsDefault = coalesce(p_isdefault, false),
            Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where EmailSetupID = p_emailsetupid;
    else
        insert into Email_EmailSetting (CentreID, EmailTypeID, EmailID, Password, SMTP, Port, IsDefault, Active, CBY)
        values (coalesce(p_centreid, 0), coalesce(nullif(p_emailtypeid, '')::integer, 0), coalesce(p_emailid, ''),
                coalesce(p_password, ''), coalesce(p_smtp, ''), coalesce(nullif(p_port, '')::integer, 25),
                coalesce(p_isdefault, false), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning EmailSetupID into p_emailsetupid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Roles (RoleDetail). Theme: the name of the CSS theme ThemeID picks (MainHelper.GetThemeNow).
-- -------------------------------------------------------------------------------------
create view View_RoleDetail as
select r.RoleID, r.RoleName, r.RoleDetail, r.ThemeID, ('theme-' || r.ThemeID)::varchar(50) as Theme, r.Active
from User_RoleDetail r
where not r.Deleted;

create function pro_user_roledetail(
    INOUT p_roleid integer DEFAULT NULL, p_themeid integer DEFAULT NULL, p_rolename varchar DEFAULT NULL,
    p_roledetail varchar DEFAULT NULL, p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update User_RoleDetail set ThemeID = coalesce(p_themeid, 0), RoleName = coalesce(p_rolename, ''),
            RoleDetail = coalesce(p_roledetail, ''), Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where RoleID = p_roleid;
    else
        insert into User_RoleDetail (ThemeID, RoleName, RoleDetail, Active, CBY)
        values (coalesce(p_themeid, 0), coalesce(p_rolename, ''), coalesce(p_roledetail, ''),
                coalesce(p_active, true), coalesce(p_loginid, 0))
        returning RoleID into p_roleid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- TPA / insurance sponsors (TPASponser; booking and registration pages list the live ones,
-- rate lists read IsRateList). Sponsor type = a head item.
-- -------------------------------------------------------------------------------------
create table TPAMaster_TPADetail (
    TPASponsorID            integer generated by default as identity primary key,
    SponsorName             varchar(200) not null default '',
    EmailID                 varchar(200) not null default '',
    Address                 varchar(500) not null default '',
    Fax                     varchar(50)  not null default '',
    MobileNo                varchar(50)  not null default '',
    PhoneNo                 varchar(50)  not null default '',
    PostalCode              varchar(20)  not null default '',
    StateID                 integer not null default 0,
    CityID                  integer not null default 0,
    AreaID                  integer not null default 0,
    ClaimFormat             varchar(200) not null default '',
    SponsorTypeID           integer not null default 0,
    ScannedDocumentRequired boolean not null default false,
    PriorAuthorizationMode  boolean not null default false,
    PersonName              varchar(200) not null default '',
    PersonDesignation       varchar(200) not null default '',
    PersonMobile            varchar(50)  not null default '',
    PersonEmail             varchar(200) not null default '',
    IsRateList              boolean not null default false,
    Active                  boolean not null default true,
    Deleted                 boolean not null default false,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

create view View_GridTPADetailSponser as
select t.TPASponsorID, t.SponsorName, t.EmailID, t.Address, t.Fax, t.MobileNo, t.PhoneNo, t.PostalCode,
       t.StateID, t.CityID, t.AreaID, t.ClaimFormat, t.SponsorTypeID, t.ScannedDocumentRequired,
       t.PriorAuthorizationMode, t.PersonName, t.PersonDesignation, t.PersonMobile, t.PersonEmail,
       t.IsRateList, t.Active
from TPAMaster_TPADetail t
where not t.Deleted;

create function pro_master_tpadetailsponser(
    INOUT p_tpasponsorid integer DEFAULT NULL, p_sponsorname varchar DEFAULT NULL, p_emailid varchar DEFAULT NULL,
    p_address varchar DEFAULT NULL, p_fax varchar DEFAULT NULL, p_mobileno varchar DEFAULT NULL,
    p_phoneno varchar DEFAULT NULL, p_postalcode varchar DEFAULT NULL, p_stateid integer DEFAULT NULL,
    p_cityid integer DEFAULT NULL, p_areaid integer DEFAULT NULL, p_claimformat varchar DEFAULT NULL,
    p_sponsortypeid integer DEFAULT NULL, p_scanneddocumentrequired boolean DEFAULT NULL,
    p_priorauthorizationmode boolean DEFAULT NULL, p_personname varchar DEFAULT NULL,
    p_persondesignation varchar DEFAULT NULL, p_personmobile varchar DEFAULT NULL,
    p_personemail varchar DEFAULT NULL, p_isratelist boolean DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update TPAMaster_TPADetail set SponsorName = coalesce(p_sponsorname, ''), EmailID = coalesce(p_emailid, ''),
            Address = coalesce(p_address, ''), Fax = coalesce(p_fax, ''), MobileNo = coalesce(p_mobileno, ''),
            PhoneNo = coalesce(p_phoneno, ''), PostalCode = coalesce(p_postalcode, ''),
            StateID = coalesce(p_stateid, 0), CityID = coalesce(p_cityid, 0), AreaID = coalesce(p_areaid, 0),
            ClaimFormat = coalesce(p_claimformat, ''), SponsorTypeID = coalesce(p_sponsortypeid, 0),
            ScannedDocumentRequired = coalesce(p_scanneddocumentrequired, false),
            PriorAuthorizationMode = coalesce(p_priorauthorizationmode, false),
            PersonName = coalesce(p_personname, ''), PersonDesignation = coalesce(p_persondesignation, ''),
            PersonMobile = coalesce(p_personmobile, ''), PersonEmail = coalesce(p_personemail, ''),
            IsRateList = coalesce(p_isratelist, false), Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where TPASponsorID = p_tpasponsorid;
    else
        insert into TPAMaster_TPADetail (SponsorName, EmailID, Address, Fax, MobileNo, PhoneNo, PostalCode, StateID,
            CityID, AreaID, ClaimFormat, SponsorTypeID, ScannedDocumentRequired, PriorAuthorizationMode, PersonName,
            PersonDesignation, PersonMobile, PersonEmail, IsRateList, Active, CBY)
        values (coalesce(p_sponsorname, ''), coalesce(p_emailid, ''), coalesce(p_address, ''), coalesce(p_fax, ''),
            coalesce(p_mobileno, ''), coalesce(p_phoneno, ''), coalesce(p_postalcode, ''), coalesce(p_stateid, 0),
            coalesce(p_cityid, 0), coalesce(p_areaid, 0), coalesce(p_claimformat, ''), coalesce(p_sponsortypeid, 0),
            coalesce(p_scanneddocumentrequired, false), coalesce(p_priorauthorizationmode, false),
            coalesce(p_personname, ''), coalesce(p_persondesignation, ''), coalesce(p_personmobile, ''),
            coalesce(p_personemail, ''), coalesce(p_isratelist, false), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning TPASponsorID into p_tpasponsorid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Head lists (MasterHead, MasterHeadDetail): the rows behind every View_HeadDetail combo.
-- -------------------------------------------------------------------------------------
create view View_GridHeadDetailList as
select d.HeadDetailID, d.HeadID, h.HeadCode, h.HeadName, d.HeadDetailCode, d.HeadDetailName,
       d.Option1, d.Option2, d.Option3, d.Option4, d.Active
from Master_HeadListdetail d
join Master_HeadDetail h on h.HeadID = d.HeadID
where not d.Deleted and not h.Deleted;

create function pro_master_headdetail(
    INOUT p_headid integer DEFAULT NULL, p_headcode varchar DEFAULT NULL, p_headname varchar DEFAULT NULL,
    p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Master_HeadDetail set HeadCode = coalesce(p_headcode, ''), HeadName = coalesce(p_headname, ''),
            Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where HeadID = p_headid;
    else
        insert into Master_HeadDetail (HeadCode, HeadName, Active, CBY)
        values (coalesce(p_headcode, ''), coalesce(p_headname, ''), coalesce(p_active, true), coalesce(p_loginid, 0))
        returning HeadID into p_headid;
    end if;
end $$;

create function pro_master_masterheaddetail(
    INOUT p_headdetailid integer DEFAULT NULL, p_headid integer DEFAULT NULL, p_headdetailcode varchar DEFAULT NULL,
    p_headdetailname varchar DEFAULT NULL, p_option1 varchar DEFAULT NULL, p_option2 varchar DEFAULT NULL,
    p_option3 varchar DEFAULT NULL, p_option4 varchar DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_loginid integer DEFAULT NULL, p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Master_HeadListdetail set HeadID = coalesce(p_headid, 0), HeadDetailCode = coalesce(p_headdetailcode, ''),
            HeadDetailName = coalesce(p_headdetailname, ''), Option1 = coalesce(p_option1, ''),
            Option2 = coalesce(p_option2, ''), Option3 = coalesce(p_option3, ''), Option4 = coalesce(p_option4, ''),
            Active = coalesce(p_active, true), MBY = p_loginid, MAT = now()
        where HeadDetailID = p_headdetailid;
    else
        insert into Master_HeadListdetail (HeadID, HeadDetailCode, HeadDetailName, Option1, Option2, Option3, Option4,
                                           Active, CBY)
        values (coalesce(p_headid, 0), coalesce(p_headdetailcode, ''), coalesce(p_headdetailname, ''),
                coalesce(p_option1, ''), coalesce(p_option2, ''), coalesce(p_option3, ''), coalesce(p_option4, ''),
                coalesce(p_active, true), coalesce(p_loginid, 0))
        returning HeadDetailID into p_headdetailid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Menu editor (NavigationDetail): @MainMenuID is the parent (ParentID, 0 for a main entry),
-- @Icon the icon head item's id or an icon name. A new entry gets no rights: NavigationPermission gives them.
-- -------------------------------------------------------------------------------------
create function pro_menu_navigationdetail(
    INOUT p_navigationid integer DEFAULT NULL, p_navigation varchar DEFAULT NULL, p_path varchar DEFAULT NULL,
    p_icon varchar DEFAULT NULL, p_title varchar DEFAULT NULL, p_active boolean DEFAULT NULL,
    p_mainmenuid integer DEFAULT NULL, p_orderno varchar DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if p_action = 'U' then
        update Menu_Navigation set Navigation = coalesce(p_navigation, ''), Path = coalesce(nullif(p_path, ''), '#'),
            Icon = coalesce(p_icon, ''), Title = coalesce(p_title, ''), Active = coalesce(p_active, true),
            ParentID = coalesce(p_mainmenuid, 0), OrderNo = coalesce(nullif(p_orderno, '')::integer, 0),
            MBY = p_loginid, MAT = now()
        where NavigationID = p_navigationid;
    else
        insert into Menu_Navigation (Navigation, Path, Icon, Title, Active, ParentID, OrderNo, CBY)
        values (coalesce(p_navigation, ''), coalesce(nullif(p_path, ''), '#'), coalesce(p_icon, ''),
                coalesce(p_title, ''), coalesce(p_active, true), coalesce(p_mainmenuid, 0),
                coalesce(nullif(p_orderno, '')::integer, 0), coalesce(p_loginid, 0))
        returning NavigationID into p_navigationid;
    end if;
end $$;

-- -------------------------------------------------------------------------------------
-- Menu rights (NavigationPermission): rows per role (UserID 0) or per user (RoleID 0).
-- -------------------------------------------------------------------------------------
-- Gives the role / user a row (all flags off) for every menu entry it has none for yet.
create function pro_menu_menupermission(p_roleid integer DEFAULT NULL, p_userid integer DEFAULT NULL)
returns void language sql as $$
    insert into Menu_Permission (NavigationID, RoleID, UserID)
    select n.NavigationID, coalesce(p_roleid, 0), coalesce(p_userid, 0)
    from Menu_Navigation n
    where not n.Deleted
      and not exists (select 1 from Menu_Permission p where p.NavigationID = n.NavigationID
                      and p.RoleID = coalesce(p_roleid, 0) and p.UserID = coalesce(p_userid, 0));
$$;

-- Sets one flag on all the role's / user's rows: @TypeID 1 access, 2 save, 3 update, 4 delete, 5 print.
create function pro_menu_menupermissionbyid(
    p_roleid integer DEFAULT NULL, p_userid integer DEFAULT NULL, p_typeid integer DEFAULT NULL,
    p_ptype boolean DEFAULT NULL)
returns void language sql as $$
    update Menu_Permission set
        P_Access = case when p_typeid = 1 then coalesce(p_ptype, false) else P_Access end,
        P_Save   = case when p_typeid = 2 then coalesce(p_ptype, false) else P_Save end,
        P_Update = case when p_typeid = 3 then coalesce(p_ptype, false) else P_Update end,
        P_Delete = case when p_typeid = 4 then coalesce(p_ptype, false) else P_Delete end,
        P_Print  = case when p_typeid = 5 then coalesce(p_ptype, false) else P_Print end
    where RoleID = coalesce(p_roleid, 0) and UserID = coalesce(p_userid, 0);
$$;

-- -------------------------------------------------------------------------------------
-- Staff users (UserRegistration). @LoginValidTill: the page passes the leaving date there.
-- -------------------------------------------------------------------------------------
-- Stores a user may be tied to (UserRegistration 'ddlstore').
create table Pharmacy_StoreDetail (
    StoreID   integer generated by default as identity primary key,
    StoreName varchar(200) not null default '',
    Active    boolean not null default true,
    Deleted   boolean not null default false,
    CBY integer not null default 0, CAT timestamp not null default now(), MBY integer, MAT timestamp
);

create function pro_user_userdetail(
    INOUT p_userid integer DEFAULT NULL, p_roleid integer DEFAULT NULL,
    p_fullname varchar DEFAULT NULL, p_title varchar DEFAULT NULL, p_gender varchar DEFAULT NULL,
    p_stateid integer DEFAULT NULL, p_cityid integer DEFAULT NULL, p_areaid integer DEFAULT NULL,
    p_bloodgroup varchar DEFAULT NULL, p_education varchar DEFAULT NULL, p_religion varchar DEFAULT NULL,
    p_maritialstatus varchar DEFAULT NULL, p_spouse varchar DEFAULT NULL, p_anniversary timestamp DEFAULT NULL,
    p_fathername varchar DEFAULT NULL, p_mothername varchar DEFAULT NULL, p_pan varchar DEFAULT NULL,
    p_address varchar DEFAULT NULL, p_voterid varchar DEFAULT NULL, p_nationality varchar DEFAULT NULL,
    p_pincode varchar DEFAULT NULL, p_passport varchar DEFAULT NULL, p_passportexpiry timestamp DEFAULT NULL,
    p_visa varchar DEFAULT NULL, p_visatype varchar DEFAULT NULL, p_visaexpiry timestamp DEFAULT NULL,
    p_dl varchar DEFAULT NULL, p_dlexpiry timestamp DEFAULT NULL,
    p_contactperson varchar DEFAULT NULL, p_contactmobile varchar DEFAULT NULL, p_disablity varchar DEFAULT NULL,
    p_workertype varchar DEFAULT NULL, p_loginvalidtill timestamp DEFAULT NULL,
    p_pfleavingdate timestamp DEFAULT NULL, p_pfreason varchar DEFAULT NULL, p_uanno varchar DEFAULT NULL,
    p_vpfno varchar DEFAULT NULL, p_vpfleavingdate timestamp DEFAULT NULL, p_vpfreason varchar DEFAULT NULL,
    p_applicable varchar DEFAULT NULL, p_dateofleaving timestamp DEFAULT NULL, p_leavingreason varchar DEFAULT NULL,
    p_clopening varchar DEFAULT NULL, p_grade varchar DEFAULT NULL, p_officialemailid varchar DEFAULT NULL,
    p_esidno varchar DEFAULT NULL, p_esicleavingdate timestamp DEFAULT NULL, p_esicreason varchar DEFAULT NULL,
    p_remark varchar DEFAULT NULL, p_noticeperiod varchar DEFAULT NULL, p_username varchar DEFAULT NULL,
    p_loginname varchar DEFAULT NULL, p_password varchar DEFAULT NULL, p_mobile varchar DEFAULT NULL,
    p_emailid varchar DEFAULT NULL, p_usertype integer DEFAULT NULL, p_doctorid integer DEFAULT NULL,
    p_companyid integer DEFAULT NULL, p_designationid integer DEFAULT NULL, p_storeid varchar DEFAULT NULL,
    p_billingcounterid integer DEFAULT NULL, p_pharmacycounterid integer DEFAULT NULL,
    p_departmentid integer DEFAULT NULL, p_photo varchar DEFAULT NULL, p_centreid integer DEFAULT NULL,
    p_dob timestamp DEFAULT NULL, p_doj timestamp DEFAULT NULL, p_signature varchar DEFAULT NULL,
    p_allowsignature boolean DEFAULT NULL, p_active boolean DEFAULT NULL, p_loginid integer DEFAULT NULL,
    p_action varchar DEFAULT NULL)
language plpgsql as $$
begin
    if coalesce(p_action, 'I') <> 'U' then
        insert into User_UserDetail (CBY) values (coalesce(p_loginid, 0)) returning UserID into p_userid;
    end if;
    update User_UserDetail set
        RoleID = coalesce(p_roleid, 0), FullName = coalesce(p_fullname, ''), Title = coalesce(p_title, ''),
        Gender = coalesce(p_gender, ''), StateID = coalesce(p_stateid, 0), CityID = coalesce(p_cityid, 0),
        AreaID = coalesce(p_areaid, 0), BloodGroup = coalesce(p_bloodgroup, ''), Education = coalesce(p_education, ''),
        Religion = coalesce(p_religion, ''), MaritialStatus = coalesce(p_maritialstatus, ''),
        Spouse = coalesce(p_spouse, ''), Anniversary = coalesce(p_anniversary, '1900-01-01'),
        FatherName = coalesce(p_fathername, ''), MotherName = coalesce(p_mothername, ''), PAN = coalesce(p_pan, ''),
        Address = coalesce(p_address, ''), VoterID = coalesce(p_voterid, ''), Nationality = coalesce(p_nationality, ''),
        PinCode = coalesce(p_pincode, ''), Passport = coalesce(p_passport, ''),
        PassportExpiry = coalesce(p_passportexpiry, '1900-01-01'), Visa = coalesce(p_visa, ''),
        VisaType = coalesce(p_visatype, ''), VisaExpiry = coalesce(p_visaexpiry, '1900-01-01'), DL = coalesce(p_dl, ''),
        DLExpiry = coalesce(p_dlexpiry, '1900-01-01'), ContactPerson = coalesce(p_contactperson, ''),
        ContactMobile = coalesce(p_contactmobile, ''), Disablity = coalesce(p_disablity, ''),
        WorkerType = coalesce(p_workertype, ''), LoginValidTill = coalesce(p_loginvalidtill, '2100-12-31'),
        PFLeavingDate = coalesce(p_pfleavingdate, '1900-01-01'), PFReason = coalesce(p_pfreason, ''),
        UANNo = coalesce(p_uanno, ''), VPFNO = coalesce(p_vpfno, ''),
        VPFLeavingDate = coalesce(p_vpfleavingdate, '1900-01-01'), VPFReason = coalesce(p_vpfreason, ''),
        Applicable = coalesce(p_applicable, ''), DateOfLeaving = coalesce(p_dateofleaving, '1900-01-01'),
        LeavingReason = coalesce(p_leavingreason, ''), CLOpening = coalesce(p_clopening, ''),
        Grade = coalesce(p_grade, ''), OfficialEmailID = coalesce(p_officialemailid, ''),
        ESIDNo = coalesce(p_esidno, ''), ESICLeavingDate = coalesce(p_esicleavingdate, '1900-01-01'),
        ESICReason = coalesce(p_esicreason, ''), Remark = coalesce(p_remark, ''),
        NoticePeriod = coalesce(p_noticeperiod, ''), UserName = coalesce(p_username, ''),
        LoginName = coalesce(p_loginname, ''), Password = coalesce(p_password, ''), Mobile = coalesce(p_mobile, ''),
        EmailID = coalesce(p_emailid, ''), UserType = coalesce(p_usertype, 0), DoctorID = coalesce(p_doctorid, 0),
        CompanyID = coalesce(p_companyid, 0), DesignationID = coalesce(p_designationid, 0),
        StoreID = coalesce(p_storeid, '0'), BillingCounterID = coalesce(p_billingcounterid, 0),
        PharmacyCounterID = coalesce(p_pharmacycounterid, 0), DepartmentID = coalesce(p_departmentid, 0),
        Photo = coalesce(p_photo, 'doctor.png'), CentreID = coalesce(p_centreid, 0),
        DOB = coalesce(p_dob, '1900-01-01'), DOJ = coalesce(p_doj, '1900-01-01'), Signature = coalesce(p_signature, ''),
        AllowSignature = coalesce(p_allowsignature, false), Active = coalesce(p_active, true),
        MBY = case when p_action = 'U' then p_loginid end, MAT = case when p_action = 'U' then now() end
    where UserID = p_userid;
end $$;

-- Stores a fingerprint template: @FingureUpdate names the slot (1 to 4, or Fingure1 to Fingure4).
create function pro_user_updatefingure(
    INOUT p_userid integer DEFAULT NULL, p_fingure text DEFAULT NULL, p_fingureupdate varchar DEFAULT NULL,
    p_loginid integer DEFAULT NULL)
language plpgsql as $$
declare v_slot text := right(coalesce(p_fingureupdate, '1'), 1);
begin
    update User_UserDetail set
        Fingure1 = case when v_slot = '1' then coalesce(p_fingure, '') else Fingure1 end,
        Fingure2 = case when v_slot = '2' then coalesce(p_fingure, '') else Fingure2 end,
        Fingure3 = case when v_slot = '3' then coalesce(p_fingure, '') else Fingure3 end,
        Fingure4 = case when v_slot = '4' then coalesce(p_fingure, '') else Fingure4 end,
        MBY = p_loginid, MAT = now()
    where UserID = p_userid;
end $$;

-- The user list with the doctor's and the store's names (same columns, same order as A-core's).
create or replace view View_UserGridDetail as
select u.UserID, u.RoleID, u.FullName, u.Title, u.Gender, u.StateID, u.CityID, u.AreaID, u.BloodGroup,
       u.Education, u.Religion, u.MaritialStatus, u.Spouse, u.Anniversary, u.FatherName, u.MotherName, u.PAN,
       u.Address, u.VoterID, u.Nationality, u.PinCode, u.Passport, u.PassportExpiry, u.Visa, u.VisaType,
       u.VisaExpiry, u.DL, u.DLExpiry, u.ContactPerson, u.ContactMobile, u.Disablity, u.WorkerType,
       u.LoginValidTill, u.PFLeavingDate, u.PFReason, u.UANNo, u.VPFNO, u.VPFLeavingDate, u.VPFReason,
       u.Applicable, u.DateOfLeaving, u.DateOfLeaving as DateOfLeavig, u.LeavingReason, u.CLOpening, u.Grade,
       u.OfficialEmailID, u.ESIDNo, u.ESICLeavingDate, u.ESICReason, u.Remark, u.NoticePeriod, u.UserName,
       u.LoginName, u.Password, u.Mobile, u.EmailID, u.UserType, u.DoctorID, u.CompanyID, u.DesignationID,
       u.StoreID, u.BillingCounterID, u.PharmacyCounterID, u.DepartmentID, u.Photo, u.CentreID, u.DOB, u.DOJ,
       u.Signature, u.AllowSignature, u.LastLogin, u.QRCodeLogin, u.QRActive,
       u.Fingure1, u.Fingure2, u.Fingure3, u.Fingure4, u.Active,
       coalesce(r.RoleName, '')::varchar(200)          as RoleName,
       coalesce(d.DoctorName, '')::varchar(200)        as DoctorName,
       coalesce(ce.CentreName, '')::varchar(200)       as CentreName,
       coalesce(dg.HeadDetailName, '')::varchar(200)   as Designation,
       coalesce(bc.HeadDetailName, '')::varchar(200)   as BillingCounter,
       coalesce(st.StoreName, '')::varchar(200)        as StoreName
from User_UserDetail u
left join User_RoleDetail r on r.RoleID = u.RoleID
left join Company_CentreDetail ce on ce.CentreID = u.CentreID
left join Master_HeadListdetail dg on dg.HeadDetailID = u.DesignationID
left join Master_HeadListdetail bc on bc.HeadDetailID = u.BillingCounterID
left join Doctor_DoctorDetail d on d.DoctorID = u.DoctorID
left join Pharmacy_StoreDetail st on st.StoreID::text = u.StoreID
where not u.Deleted;
