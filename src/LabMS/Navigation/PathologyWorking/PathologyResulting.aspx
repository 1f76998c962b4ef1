<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PathologyResulting.aspx.cs" Inherits="LabMS.Navigation.PathologyWorking.PathologyResulting" %>
<!DOCTYPE html>
<html>
<head><title>Result Entry</title></head>
<body>
    <form id="form1" runat="server">
        <h3 id="EditHeadTitle" runat="server">Result Entry</h3>
        <asp:HiddenField ID="hdfadd" runat="server" />
        <asp:HiddenField ID="hdforderid" runat="server" />
        <asp:HiddenField ID="hdfid" runat="server" />
        <asp:HiddenField ID="hdfupdate" runat="server" />
        <asp:HiddenField ID="hdfprint" runat="server" />
        <asp:HiddenField ID="hdfdelete" runat="server" />
    </form>
    <p id="patient"></p>
    <table border="1"><thead><tr><th>#</th><th>Test</th><th>Item</th><th>Result</th><th>Flag</th><th>Unit</th><th>Range</th></tr></thead>
        <tbody id="grid"></tbody></table>
    <p>Row <input id="row" size="3" value="0" /> value <input id="value" /> <button type="button" onclick="fill()">Enter</button></p>
    <p>Status <input id="status" size="3" value="C" /> remark <input id="remark" />
        <button type="button" onclick="save()">Save results</button> <button type="button" onclick="del()">Delete results</button></p>
    <p id="message"></p>
    <script>
        function call(method, data, done) {
            var x = new XMLHttpRequest();
            x.open("POST", "PathologyResulting.aspx/" + method);
            x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            x.onload = function () { var r = x.responseText ? JSON.parse(x.responseText) : {}; done(r.d !== undefined ? r.d : r); };
            x.send(JSON.stringify(data));
        }
        function show(list) {
            if (typeof list === "string" || !list) { document.getElementById("message").textContent = list || ""; return; }
            var body = document.getElementById("grid"); body.innerHTML = "";
            list.forEach(function (r, i) {
                var tr = document.createElement("tr");
                [i, r.TestName, r.ItemName, r.DefaultResult, r.Flag, r.Unit, r.NormalRange].forEach(function (v) {
                    var td = document.createElement("td"); td.textContent = v; tr.appendChild(td);
                });
                body.appendChild(tr);
            });
        }
        function fill() { call("FillResult", { index: +document.getElementById("row").value, result: document.getElementById("value").value }, show); }
        function save() {
            call("SaveResult", { IsValid: "0", RStatus: document.getElementById("status").value, RDoctorID: "0", ResultRemark: document.getElementById("remark").value },
                function (m) { document.getElementById("message").textContent = m ? (m.MessageName || "Saved") : "Not saved"; });
        }
        function del() { call("DeleteResultDetail", {}, function (m) { document.getElementById("message").textContent = m; call("GetStructure", {}, show); }); }
        call("GetPatientDetail", {}, function (p) {
            if (p) document.getElementById("patient").textContent = p.BillNo + " " + p.PatientName + " " + p.AgeSex + " " + p.DoctorName;
        });
        call("GetStructure", {}, show);
    </script>
</body>
</html>
