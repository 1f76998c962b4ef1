<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RadiologyReporting.aspx.cs" Inherits="LabMS.Navigation.RadiologyWorking.RadiologyReporting" %>
<!DOCTYPE html>
<html>
<head><title>Radiology Reporting</title></head>
<body>
    <form id="form1" runat="server">
        <h3 id="EditHeadTitle" runat="server">Radiology Reporting</h3>
        <asp:HiddenField ID="hdfadd" runat="server" />
        <asp:HiddenField ID="hdforderid" runat="server" />
        <asp:HiddenField ID="hdfid" runat="server" />
        <asp:HiddenField ID="hdfupdate" runat="server" />
        <asp:HiddenField ID="hdfprint" runat="server" />
        <asp:HiddenField ID="hdfdelete" runat="server" />
    </form>
    <p id="order"></p>
    <p>Template <select id="template"></select> <button type="button" onclick="useTemplate()">Use</button>
        Status <select id="status"></select></p>
    <textarea id="report" rows="12" cols="100"></textarea>
    <p><button type="button" onclick="save()">Save report</button> <button type="button" onclick="del()">Delete report</button></p>
    <p id="message"></p>
    <script>
        var order = {};
        function call(method, data, done) {
            var x = new XMLHttpRequest();
            x.open("POST", "RadiologyReporting.aspx/" + method);
            x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            x.onload = function () { var r = x.responseText ? JSON.parse(x.responseText) : {}; done(r.d !== undefined ? r.d : r); };
            x.send(JSON.stringify(data));
        }
        function fill(id, list, code) {
            var s = document.getElementById(id); s.innerHTML = "";
            (list || []).forEach(function (h) {
                var o = document.createElement("option"); o.value = code ? h.HeadDetailCode : h.HeadDetailID; o.textContent = h.HeadDetailName; s.appendChild(o);
            });
        }
        function say(text) { document.getElementById("message").textContent = text; }
        function load() {
            call("GetStructure", {}, function (r) {
                order = r || {};
                document.getElementById("order").textContent = order.ModilityNo + " " + order.PatientName + " " + order.TestName + " (" + order.ResultStatus + ")";
                document.getElementById("report").value = order.Result || "";
                call("BindComboBox", { BindFor: "ddltemplate", Code: String(order.ItemID) }, function (l) { fill("template", l, false); });
            });
        }
        function useTemplate() {
            call("GetHelpDetail", { HelpID: +document.getElementById("template").value }, function (m) { document.getElementById("report").value = m.MessageName; });
        }
        function save() {
            call("SaveReporting", { OrderID: String(order.OrderID), ID: String(order.RRID), ReportResult: document.getElementById("report").value,
                Code: "S", Status: document.getElementById("status").value }, function () { say("Saved"); load(); });
        }
        function del() { call("DeleteResult", { ID: order.RRID, OrderID: order.OrderID }, function (m) { say(m.MessageName || "Deleted"); load(); }); }
        call("BindComboBox", { BindFor: "ddlresultstatus", Code: "RRS" }, function (l) { fill("status", l, true); });
        load();
    </script>
</body>
</html>
