<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="LabMS.Navigation.About.About" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfabout" runat="server" />
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <h1><asp:Label ID="lblcompany" runat="server" /></h1>
    <h2><asp:Label ID="lblworking" runat="server" /></h2>
    <p>Mobile: <asp:Label ID="lblmobile" runat="server" /></p>
    <p>E-mail: <asp:Label ID="lblemail" runat="server" /></p>
</asp:Content>
