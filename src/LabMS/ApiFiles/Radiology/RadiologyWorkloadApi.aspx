<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RadiologyWorkloadApi.aspx.cs" Inherits="LabMS.ApiFiles.Radiology.RadiologyWorkloadApi" %>
