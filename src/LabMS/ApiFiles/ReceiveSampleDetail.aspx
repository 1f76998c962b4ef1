<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ReceiveSampleDetail.aspx.cs" Inherits="LabMS.ApiFiles.ReceiveSampleDetail" %>
