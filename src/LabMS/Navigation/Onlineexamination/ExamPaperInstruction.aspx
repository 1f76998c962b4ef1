<%@ Page Language="C#" MasterPageFile="~/Masterpage/ExamOnline.Master" AutoEventWireup="true" CodeBehind="Examinstructions.aspx.cs" Inherits="LabMS.Navigation.Onlineexamination.ExamPaperInstruction" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server" />
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <asp:HiddenField ID="hdfpapersetid" runat="server" />
    <h2>Instructions</h2>
    <ul>
        <li>The time allowed starts when you press Start and keeps running if you leave the page.</li>
        <li>Choose one answer for each question and save it; you may come back to a question.</li>
        <li>Submit the paper when you are done; it is submitted by itself when the time is up.</li>
    </ul>
    <button type="button" onclick="start()">Start</button>
    <script>
        function start() {
            call("StartExamPaper", { ID: parseInt(document.getElementById("<%= hdfpapersetid.ClientID %>").value, 10) },
                function (url) { if (url) location.href = url; });
        }
    </script>
</asp:Content>
