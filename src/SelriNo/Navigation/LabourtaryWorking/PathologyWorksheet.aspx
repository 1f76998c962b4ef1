<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="PathologyWorksheet.aspx.cs" Inherits="SelriNo.Navigation.LabourtaryWorking.PathologyWorksheet" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
</asp:Content>
