-- Lab working (Navigation/LabourtaryWorking/): the sample receiving copies, workloads by sample and by test,
-- report sending. Samples, workload lines and result procedures are those of db/E2-pathology.sql.

-- Workload by bill and sample type (PathologyWorkloadBySampleWise).
create view View_PatientWorkloadbySampleWise as
select w.BillID, s.SampleID, h.UHID, h.PatientName, h.Mobile, h.EmailID, h.Age,
       coalesce(sd.SampleName, '')::varchar(200) as SampleName, max(s.SampleNo)::varchar(50) as SampleNo, h.BloodGroup,
       string_agg(w.TestName, ', ' order by w.OrderID)::varchar(1000) as SamplewiseTestList, h.BillType, h.BillNo,
       h.BillOpenDate, h.CentreName, h.DoctorName, sum(w.Results) > 0 as Status,
       coalesce(min(w.Lowest), 0) >= 3 as VerifiedStatus,
       udf_ResultStatusCode(min(w.Lowest), min(w.Results)) as ReportValidation,
       min(w.ReceivedDate) as ReceiveDate, min(w.ReceivedTime) as ReceiveTime, max(w.TATTime)::varchar(50) as TATTime,
       h.CentreID, h.BookingDate, h.patientbookingfilter
from View_PathologyWorkloadOrder w
join Labourtary_SampleCollection s on s.SCID = w.SCID
join View_PathologyWorkloadBill h on h.BillID = w.BillID
left join LabMaster_SampleDetail sd on sd.SampleID = s.SampleID
group by w.BillID, s.SampleID, sd.SampleName, h.UHID, h.PatientName, h.Mobile, h.EmailID, h.Age, h.BloodGroup,
         h.BillType, h.BillNo, h.BillOpenDate, h.CentreName, h.DoctorName, h.CentreID, h.BookingDate,
         h.patientbookingfilter;

-- Workload by bill line (PathologyWorkload); BookingStatus is the line's result status (B, I, C, V, P).
create view View_LabourtaryWorkloadDetail as
select w.OrderID, o.ItemID, w.BillID, s.SampleNo, h.PatientName, t.TestCode, w.TestName, h.UHID, h.Mobile, h.EmailID,
       o.OrderNo::varchar(20) as OrderNo, o.IsUrgent, coalesce(w.Results, 0) > 0 as Status,
       coalesce(w.Lowest, 0) >= 3 as VerifiedStatus, h.CentreName, coalesce(c.Code, '')::varchar(50) as Code,
       h.DoctorName, coalesce(sd.SampleName, '')::varchar(200) as SampleName,
       udf_ResultStatusCode(w.Lowest, w.Results) as BookingStatus,
       udf_ResultStatusCode(w.Lowest, w.Results) as ReportValidation, w.ReceivedDate as ReceiveDate,
       w.ReceivedTime as ReceiveTime, w.TATTime::varchar(50) as TATTime, h.CentreID, h.BookingDate, h.patientbookingfilter
from View_PathologyWorkloadOrder w
join Bill_OrderDetail o on o.OrderID = w.OrderID
join LabMaster_Test t on t.TestID = o.ItemID
join Labourtary_SampleCollection s on s.SCID = w.SCID
join View_PathologyWorkloadBill h on h.BillID = w.BillID
left join LabMaster_SampleDetail sd on sd.SampleID = s.SampleID
left join Company_CentreDetail c on c.CentreID = h.CentreID;

-- Pro_Report_PathologyOrderReport: the results of one bill line (PathologyWorkload prints by OrderID), then the
-- report file.
create function pro_report_pathologyorderreport(p_navigationid integer DEFAULT NULL, p_id integer DEFAULT NULL,
    p_h integer DEFAULT NULL, p_f integer DEFAULT NULL)
returns setof refcursor language plpgsql as $$
declare c_rows refcursor; c_name refcursor;
begin
    open c_rows for
        select v.BillNo, v.UHID, v.PatientName, v.Age, v.DoctorName, r.TestName, r.ItemName, r.Result, r.Unit,
               r.NormalRange, r.Flag, r.ResultStatus
        from udf_TestResultRows(null, p_id, null, null, null) r
        join Bill_OrderDetail o on o.OrderID = r.BillOrderID
        join View_PathologyWorkloadBill v on v.BillID = o.BillID
        where r.ResultStatus <> 'B'
        order by r.RowNumber;
    return next c_rows;
    open c_name for select 'Report_PathologyReporting.rpt'::varchar(200) as ReportName;
    return next c_name;
end $$;

-- usp_REPORT_PurchaseOrder @ID, @FormID: the report e-mailed by LabourtaryReportingSending (the results of bill
-- @ID), then its report file in ~/Report/MasterReport.
create function usp_report_purchaseorder(p_id varchar DEFAULT NULL, p_formid varchar DEFAULT NULL)
returns setof refcursor language plpgsql as $$
declare c_rows refcursor; c_name refcursor;
begin
    open c_rows for
        select v.BillNo, v.UHID, v.PatientName, v.Age, v.DoctorName, r.TestName, r.ItemName, r.Result, r.Unit,
               r.NormalRange, r.Flag, r.ResultStatus
        from View_PathologyWorkloadBill v
        cross join lateral udf_TestResultRows(v.BillID, null, null, null, null) r
        where v.BillID = nullif(p_id, '')::integer and r.ResultStatus <> 'B'
        order by r.RowNumber;
    return next c_rows;
    open c_name for select 'Report_PurchaseOrder.rpt'::varchar(200) as ReportName;
    return next c_name;
end $$;
