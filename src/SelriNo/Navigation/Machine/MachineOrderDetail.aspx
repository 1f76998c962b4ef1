<%@ Page Language="C#" MasterPageFile="~/Masterpage/MainMaster.master" AutoEventWireup="true" CodeBehind="MachineOrderDetail.aspx.cs" Inherits="SelriNo.Navigation.Machine.MachineOrderDetail" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server" />
