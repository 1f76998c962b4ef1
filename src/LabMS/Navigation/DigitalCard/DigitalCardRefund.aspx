<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="DigitalCardRefund.aspx.cs" Inherits="LabMS.Navigation.DigitalCard.DigitalCardRefund" %>
<%@ Register Src="~/CommonDetail/Payment.ascx" TagPrefix="uc" TagName="Payment" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfpatientid" runat="server" />
    <asp:HiddenField ID="hdfreceiptid" runat="server" />
    <asp:HiddenField ID="hdfrecordid" runat="server" />
    <asp:HiddenField ID="hdfdigitalid" runat="server" />
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <uc:Payment ID="Payment" runat="server" />
</asp:Content>
