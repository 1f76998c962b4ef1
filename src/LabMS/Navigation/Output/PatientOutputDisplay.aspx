<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientOutputDisplay.aspx.cs" Inherits="LabMS.Navigation.Output.PatientOutputDisplay" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="CR" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>Report</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        <asp:Panel ID="pnlError" runat="server" Visible="false"><asp:Label ID="lblErrorMessage" runat="server" /></asp:Panel>
        <CR:CrystalReportViewer ID="CrystalReportViewer1" runat="server" />
    </form>
</body>
</html>
