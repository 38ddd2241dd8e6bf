<%@ Application Codebehind="Global.asax.cs" Inherits="UpdLoadDemo.MvcApplication" Language="C#" %>
