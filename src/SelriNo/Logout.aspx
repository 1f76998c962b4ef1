<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Logout.aspx.cs" Inherits="SelriNo.Logout" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Logout</title>
</head>
<body>
    <form id="form1" runat="server">
        <img id="logo" runat="server" alt="logo" />
        <p>You are signed out.</p>
        <p><asp:CheckBox ID="chkRembme" runat="server" Text="Forget me on this computer" /></p>
        <asp:Button ID="btnGoto" runat="server" Text="Login again" OnClick="btnGoto_OnClick" />
        <div id="linklabel" runat="server"></div>
    </form>
</body>
</html>
