<%@ Page Language="C#" Inherits="MvcEx.Theming.MvcExViewPage" MasterPageFile="~/themes/default/site.master" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
  <p class="greeting"><%= Html.Encode(ViewData["Greeting"]) %></p>
</asp:Content>
