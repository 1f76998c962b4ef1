<%@ Page Language="C#" MasterPageFile="~/Masterpage/ExamOnline.Master" AutoEventWireup="true" CodeBehind="liveexam.aspx.cs" Inherits="LabMS.OnlineExam.liveexam" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Practice paper</h2>
    <p>Time left: <b id="timer"></b></p>
    <div id="palette"></div>
    <h3 id="question"></h3>
    <ol id="options" type="A"></ol>
    <script>
        var months = ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];
        call("TimerDetail", {}, function (end) {
            var p = (end || "").split("*");
            if (p.length < 6) return;
            var until = new Date(+p[1], months.indexOf(p[0]), +p[2], +p[3], +p[4], +p[5]);
            setInterval(function () {
                var left = Math.max(0, Math.floor((until - new Date()) / 1000));
                text("timer", Math.floor(left / 3600) + ":" + Math.floor(left % 3600 / 60) + ":" + left % 60);
            }, 1000);
        });
        call("GetLiveQuestion", {}, function (list) {
            (list || []).forEach(function (q) {
                var b = document.createElement("button");
                b.type = "button";
                b.textContent = q.SNo;
                b.onclick = function () { show(q.SNo); };
                document.getElementById("palette").appendChild(b);
            });
            if (list && list.length) show(list[0].SNo);
        });
        function show(sno) {
            call("GetOneQuestion", { Sno: sno }, function (list) {
                if (!list || !list.length) return;
                var q = list[0], ol = document.getElementById("options");
                text("question", q.SNo + ". " + q.Question);
                ol.innerHTML = "";
                [q.Option1, q.Option2, q.Option3, q.Option4, q.Option5].forEach(function (o) {
                    if (!o) return;
                    var li = document.createElement("li");
                    li.textContent = o;
                    ol.appendChild(li);
                });
            });
        }
    </script>
</asp:Content>
