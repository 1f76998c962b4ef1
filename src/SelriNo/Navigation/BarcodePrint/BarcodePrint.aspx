<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="BarcodePrint.aspx.cs" Inherits="SelriNo.Navigation.BarcodePrint.BarcodePrint" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfareaid" runat="server" />
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <asp:HiddenField ID="hdfShopid" runat="server" />
</asp:Content>
