<%@ Page Language="C#" MasterPageFile="~/Masterpage/ExamOnline.Master" AutoEventWireup="true" CodeBehind="ExamPaperSelection.aspx.cs" Inherits="LabMS.Navigation.Onlineexamination.ExamPaperSelection" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>My subjects</h2>
    <ul id="subjects"></ul>
    <h2>My papers</h2>
    <ul id="papers"></ul>
    <script>
        call("GetAllSujectDetail", {}, function (list) {
            (list || []).forEach(function (s) {
                var li = document.createElement("li");
                li.textContent = s.SubjectCode + " " + s.SubjectName;
                document.getElementById("subjects").appendChild(li);
            });
        });
        call("SetExamPaperSelection", {}, function (list) {
            (list || []).forEach(function (p) {
                var li = document.createElement("li"), b = document.createElement("button");
                li.textContent = p.SubjectName + ": " + p.PaperSetCode + " " + p.PaperSetName + " (" + p.ExamHour + "h " + p.ExamMinutes + "m " + p.ExamSecond + "s) ";
                b.type = "button";
                b.textContent = "Choose";
                b.onclick = function () { call("StartExamPaper", { ID: p.PaperSetID }, function (url) { if (url) location.href = url; }); };
                li.appendChild(b);
                document.getElementById("papers").appendChild(li);
            });
        });
    </script>
</asp:Content>
