<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientShowResult.aspx.cs" Inherits="LabMS.ApiFiles.Labourtary.PatientShowResult" %>
