<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PatientLogin.cs" Inherits="SelriNo.PatientLogin" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Patient Login</title>
    <script>
        // Shows the messages the page sends as jQuery toasts, without jQuery.
        var jQuery = window.$ = function (f) { if (typeof f === "function") window.addEventListener("load", f); };
        jQuery.toast = function (o) { if (o) document.getElementById("toast").textContent = o.heading + " " + o.text; return { reset: function () { } }; };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="txtisoimage" runat="server" />
        <asp:HiddenField ID="finguredetail" runat="server" />
        <asp:HiddenField ID="lbldeviceinfo" runat="server" />
        <asp:HiddenField ID="logincount" runat="server" />
        <asp:HiddenField ID="fingureuser" runat="server" />
        <img id="logo" runat="server" alt="logo" />
        <h1><asp:Label ID="lblcompany" runat="server" /></h1>
        <h2><asp:Label ID="lblworking" runat="server" /></h2>
        <p>User ID <asp:TextBox ID="txtuserid" runat="server" /></p>
        <p>Password <asp:TextBox ID="txtpass" runat="server" TextMode="Password" /></p>
        <p><asp:CheckBox ID="chkRembme" runat="server" Text="Remember me" /></p>
        <asp:Button ID="Btnlogin" runat="server" Text="Login" OnClick="Btnlogin_Click" />
        <p id="toast"></p>
        <div id="linklabel" runat="server"></div>
    </form>
</body>
</html>
