<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientShowTestWorkload.aspx.cs" Inherits="LabMS.ApiFiles.Labourtary.PatientShowTestWorkload" %>
