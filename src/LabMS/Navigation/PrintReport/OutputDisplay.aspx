<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OutputDisplay.aspx.cs" Inherits="LabMS.Navigation.PrintReport.Reporting" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Report</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="Button1" runat="server" Text="Show report" OnClick="Button1_Click" />
    </form>
</body>
</html>
