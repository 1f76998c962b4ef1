<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MainHelper.cs" Inherits="SelriNo.MainHelper" %>
