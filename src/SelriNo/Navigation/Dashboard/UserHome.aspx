<%@ Page Title="Dashboard" Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="Userhome.aspx.cs" Inherits="SelriNo.Navigation.Dashboard.Userhome" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server" />
