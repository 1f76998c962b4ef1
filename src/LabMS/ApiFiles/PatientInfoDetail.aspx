<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientInfoDetail.aspx.cs" Inherits="LabMS.ApiFiles.PatientInfoDetail" %>
