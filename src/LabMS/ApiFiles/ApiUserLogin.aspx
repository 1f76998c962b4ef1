<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ApiUserLogin.aspx.cs" Inherits="LabMS.ApiFiles.ApiUserLogin" %>
