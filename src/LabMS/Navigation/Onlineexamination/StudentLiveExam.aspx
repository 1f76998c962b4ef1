<%@ Page Language="C#" MasterPageFile="~/Masterpage/ExamOnline.Master" AutoEventWireup="true" CodeBehind="StudentLiveExam.aspx.cs" Inherits="LabMS.Navigation.Onlineexamination.Studentliveexam" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2 id="student"></h2>
    <p id="paper"></p>
    <p>Time left: <b id="timer"></b></p>
    <div id="palette"></div>
    <h3 id="question"></h3>
    <div id="options"></div>
    <button type="button" onclick="save()">Save answer</button>
    <button type="button" onclick="location.href = 'ExamPaperSubmit.aspx'">Submit paper</button>
    <script>
        var current = null, months = ["Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"];
        call("GetStudentInformation", {}, function (s) {
            if (!s) return;
            text("student", s.StudentFName + " " + s.StudentLName + ", " + s.ClassName);
            text("paper", s.SubjectName + ": " + s.PaperSetCode + " " + s.PaperSetName);
        });
        call("TimerDetail", {}, function (end) {
            var p = (end || "").split("*");
            if (p.length < 6) return;
            var until = new Date(+p[1], months.indexOf(p[0]), +p[2], +p[3], +p[4], +p[5]);
            setInterval(function () {
                var left = Math.max(0, Math.floor((until - new Date()) / 1000));
                text("timer", Math.floor(left / 3600) + ":" + Math.floor(left % 3600 / 60) + ":" + left % 60);
                if (left == 0) location.href = "ExamPaperSubmit.aspx";
            }, 1000);
        });
        function palette() {
            call("GetLiveQuestion", {}, function (list) {
                var div = document.getElementById("palette");
                div.innerHTML = "";
                (list || []).forEach(function (q) {
                    var b = document.createElement("button");
                    b.type = "button";
                    b.textContent = q.SNo + " " + q.Status;
                    b.onclick = function () { show(q.SNo); };
                    div.appendChild(b);
                });
            });
        }
        function show(sno) {
            call("GetOneQuestion", { Sno: sno }, function (list) {
                if (!list || !list.length) return;
                current = list[0];
                text("question", current.SNo + ". " + current.Question);
                var div = document.getElementById("options");
                div.innerHTML = "";
                ["A", "B", "C", "D", "E"].forEach(function (key, i) {
                    var option = current["Option" + (i + 1)];
                    if (!option) return;
                    var label = document.createElement("label"), radio = document.createElement("input");
                    radio.type = "radio"; radio.name = "answer"; radio.value = key; radio.checked = current.UserAnswer == key;
                    label.appendChild(radio);
                    label.appendChild(document.createTextNode(" " + key + ") " + option));
                    div.appendChild(label);
                    div.appendChild(document.createElement("br"));
                });
            });
        }
        function save() {
            var chosen = document.querySelector("input[name=answer]:checked");
            if (!current || !chosen) return;
            call("SaveAnswerDetail", { QID: current.QID, ONo: current.SNo, Answer: chosen.value, Status: "Answered" }, function () {
                palette();
                call("GetCurrentQuestionID", {}, function (next) { if (next) show(+next); });
            });
        }
        palette();
        call("GetCurrentQuestionID", {}, function (sno) { show(sno ? +sno : 1); });
    </script>
</asp:Content>
