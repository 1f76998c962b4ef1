<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="PathologyReporting.aspx.cs" Inherits="LabMS.Navigation.Reporting.PathologyReporting" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3 id="EditHeadTitle" runat="server"></h3>
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfbillid" runat="server" />
    <asp:HiddenField ID="hdfid" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
</asp:Content>
