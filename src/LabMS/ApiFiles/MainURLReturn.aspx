<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MainURLReturn.aspx.cs" Inherits="LabMS.ApiFiles.MainURLReturn" %>
