<%@ Page Language="C#" MasterPageFile="~/Masterpage/PatientMainMaster.Master" AutoEventWireup="true" CodeBehind="WorkloadGroupWise.aspx.cs" Inherits="LabMS.PatientNavigation.PatientWorkloadGroupWise" %>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table border="1"><thead><tr><th>Bill No</th><th>Date</th><th>TestGroup</th><th>Tests</th><th>Report</th><th></th></tr></thead>
        <tbody id="grid"></tbody></table>
    <p id="message"></p>
    <script>
        function print(id) { call("PrintPathologyBillByReport", { ID: id }, function (url) { document.getElementById("message").textContent = url; if (url && url.charAt(0) == "/") window.open(url); }); }
        call("GetWorkloadDetail", {}, function (list) {
            (list || []).forEach(function (r) {
                var tr = document.createElement("tr");
                [r.BillNo, r.BillOpenDate, r.TestGroup, r.TestList, r.VerifiedStatus ? "Ready" : "Pending"].forEach(function (v) {
                    var td = document.createElement("td"); td.textContent = v; tr.appendChild(td);
                });
                var b = document.createElement("button"); b.type = "button"; b.textContent = "Print"; b.onclick = function () { print(r.BillID); };
                var td = document.createElement("td"); td.appendChild(b); tr.appendChild(td);
                document.getElementById("grid").appendChild(tr);
            });
        });
    </script>
</asp:Content>
