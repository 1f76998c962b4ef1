<%@ WebHandler Language="C#" CodeBehind="UploadHandler.cs" Class="SelriNo.UploadHandler" %>
