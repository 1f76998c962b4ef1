<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="verifybarcode.aspx.cs" Inherits="LabMS.VerifyBarcode" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Verify</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblbarcode" runat="server" Text="Sign-in confirmed." />
        <asp:Label ID="lblquery" runat="server" />
    </form>
</body>
</html>
