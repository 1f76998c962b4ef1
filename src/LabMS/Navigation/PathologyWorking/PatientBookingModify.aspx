<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="PatientBookingModify.aspx.cs" Inherits="LabMS.Navigation.PathologyWorking.PatientBookingModify" %>
<%@ Register Src="~/CommonDetail/Payment.ascx" TagPrefix="uc" TagName="Payment" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h4 id="EditHeadTitle" runat="server">Booking Modify</h4>
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfdoctorid" runat="server" />
    <asp:HiddenField ID="hdftpasponserid" runat="server" />
    <asp:HiddenField ID="hdfcentreid" runat="server" />
    <asp:HiddenField ID="hdfcategoryid" runat="server" />
    <asp:HiddenField ID="hdfbillid" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <asp:HiddenField ID="hdfpatientid" runat="server" />
    <asp:HiddenField ID="hdfreceiptid" runat="server" />
    <asp:HiddenField ID="hdfrecordid" runat="server" />
    <uc:Payment ID="Payment" runat="server" />
</asp:Content>
