<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="RadiologyWorkload.aspx.cs" Inherits="LabMS.Navigation.RadiologyWorking.RadiologyWorkload" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h3 id="EditHeadTitle" runat="server"></h3>
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdforderid" runat="server" />
    <asp:HiddenField ID="hdfid" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <asp:Button ID="btnPrint2" runat="server" Text="Print" />
</asp:Content>
