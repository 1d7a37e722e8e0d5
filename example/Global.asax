<%@ Application Inherits="MvcEx.Example.ExampleApplication" Language="C#" %>
