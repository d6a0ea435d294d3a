<%@ Application Inherits="Json.MvcApplication" Language="C#" %>
