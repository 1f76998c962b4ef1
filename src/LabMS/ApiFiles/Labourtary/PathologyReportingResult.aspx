<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PathologyReportingResult.aspx.cs" Inherits="LabMS.ApiFiles.Labourtary.PathologyReportingResult" %>
<!DOCTYPE html>
<html>
<head><title>Result Entry</title></head>
<body>
    <form id="form1" runat="server"></form>
    <p id="patient"></p>
    <table border="1"><thead><tr><th>#</th><th>Test</th><th>Item</th><th>Result</th><th>Flag</th><th>Unit</th><th>Range</th></tr></thead>
        <tbody id="grid"></tbody></table>
    <p>Row <input id="row" size="3" value="0" /> value <input id="value" /> <button type="button" onclick="fill()">Enter</button></p>
    <p><button type="button" onclick="save()">Save results</button></p>
    <p id="message"></p>
    <script>
        function call(method, data, done) {
            var x = new XMLHttpRequest();
            x.open("POST", location.pathname + "/" + method);
            x.setRequestHeader("Content-Type", "application/json; charset=utf-8");
            x.onload = function () { var r = x.status == 200 && x.responseText ? JSON.parse(x.responseText) : {}; done(r.d !== undefined ? r.d : null); };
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
        function save() { call("SaveResult", { IsValid: "0" }, function (m) { document.getElementById("message").textContent = m ? "Saved" : "Not saved"; }); }
        call("GetPatientDetail", {}, function (p) {
            if (p) document.getElementById("patient").textContent = p.BillNo + " " + p.UHID + " " + p.PatientName + " " + p.DoctorName;
        });
        call("GetStructure", {}, show);
    </script>
</body>
</html>
