<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="DataUpload.aspx.cs" Inherits="LabMS.Navigation.About.DataUpload" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfabout" runat="server" />
    <asp:HiddenField ID="hdfadd" runat="server" />
    <asp:HiddenField ID="hdfupdate" runat="server" />
    <asp:HiddenField ID="hdfprint" runat="server" />
    <asp:HiddenField ID="hdfdelete" runat="server" />
    <asp:FileUpload ID="FileUpload1" runat="server" />
    <asp:Button ID="BtnImport" runat="server" Text="Import" OnClick="BtnImport_Click" />
</asp:Content>
