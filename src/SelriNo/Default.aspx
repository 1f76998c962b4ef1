<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="SelriNo.Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Welcome</title>
</head>
<body>
    <form id="form1" runat="server">
        <img id="logo" runat="server" alt="logo" />
        <h1><asp:Label ID="lblcompany" runat="server" /></h1>
        <h2><asp:Label ID="lblworking" runat="server" /></h2>
        <p id="hashmessage"></p>
        <asp:Button ID="btnuserlogin" runat="server" Text="Staff Login" OnClick="btnuserlogin_Click" />
        <asp:Button ID="btnpatientlogin" runat="server" Text="Patient Login" OnClick="btnpatientlogin_Click" />
        <asp:Button ID="btnstudentlogin" runat="server" Text="Student Login" OnClick="btnstudentlogin_Click" />
        <div id="linklabel" runat="server"></div>
    </form>
    <script>
        var messages = { SoftwareExpired: "Software expired.", AccessDenied: "Access denied.", SessionExpired: "Session expired." };
        document.getElementById("hashmessage").textContent = messages[location.hash.substring(1)] || "";
    </script>
</body>
</html>
