<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="VoucherReturnDetail.aspx.cs" Inherits="LabMS.Navigation.Billing.VoucherReturnDetail" %>
<%@ Register Src="~/CommonDetail/Payment.ascx" TagPrefix="uc" TagName="Payment" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfvoucherid" runat="server" />
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <uc:Payment ID="Payment" runat="server" />
</asp:Content>
