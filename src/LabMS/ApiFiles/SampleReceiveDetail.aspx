<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SampleReceiveDetail.aspx.cs" Inherits="LabMS.ApiFiles.SampleReceiveDetail" %>
