<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientResultReport.aspx.cs" Inherits="LabMS.ApiFiles.PatientResultReport" %>
