<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentRegistration.aspx.cs" Inherits="LabMS.StudentRegistration" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Students</title>
</head>
<body>
    <form id="form1" runat="server">
        <img id="logo" runat="server" alt="logo" />
        <h1><asp:Label ID="lblcompany" runat="server" /></h1>
        <h2><asp:Label ID="lblworking" runat="server" /></h2>
        <asp:Panel ID="errorpanel" runat="server" Visible="false"><asp:Label ID="lblerrormsg" runat="server" /></asp:Panel>
        <asp:Panel ID="successpanel" runat="server" Visible="false"><asp:Label ID="lblsuccess" runat="server" /></asp:Panel>
        <asp:Button ID="btnstudentlogin" runat="server" Text="Student Login" OnClick="btnstudentlogin_Click" />
        <asp:Button ID="btnstudentregistration" runat="server" Text="Student Registration" OnClick="btnstudentregistration_Click" />
        <div id="linklabel" runat="server"></div>
    </form>
</body>
</html>
