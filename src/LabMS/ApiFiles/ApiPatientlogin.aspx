<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApiPatientlogin.aspx.cs" Inherits="LabMS.ApiFiles.ApiPatientlogin" %>
