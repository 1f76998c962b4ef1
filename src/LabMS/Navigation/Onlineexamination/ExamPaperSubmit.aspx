<%@ Page Language="C#" MasterPageFile="~/Masterpage/ExamOnline.Master" AutoEventWireup="true" CodeBehind="ExamPaperSubmit.aspx.cs" Inherits="LabMS.Navigation.Onlineexamination.ExamPaperSubmit" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Paper submitted</h2>
    <ul id="summary"></ul>
    <a href="ExamPaperSelection.aspx">Back to my papers</a>
    <script>
        call("GetQuestionAnsweDetail", {}, function (list) {
            (list || []).forEach(function (s) {
                var li = document.createElement("li");
                li.textContent = s.Status + ": " + s.NoQuestion;
                document.getElementById("summary").appendChild(li);
            });
        });
    </script>
</asp:Content>
