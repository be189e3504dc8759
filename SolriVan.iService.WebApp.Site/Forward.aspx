<%@ Page Language="C#" AutoEventWireup="true" Inherits="SolriVan.iService.WebApp.Site.Forward" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>iService</title>
<%= head %>
<%= styleSheet %>
<%= utilCSS %>
<%= iServiceUtilJS %>
<%= cdnJS %>
<%= iServiceJS %>
<%= iServiceAngularJS %>
<script type="text/javascript"><%= pageJS %></script>
</head>
<body <%= bodyAttributes %>>
<form id="form1" runat="server" enctype="multipart/form-data">
<input type="hidden" id="__EVENTOBJECT__" name="__EVENTOBJECT__" value="" />
<input type="hidden" id="__EVENTNAME__" name="__EVENTNAME__" value="" />
<input type="hidden" id="__TZO__" name="__TZO__" value="" />
<asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="true" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional">
<ContentTemplate>
<asp:PlaceHolder ID="PlaceHolderMain" runat="server" />
</ContentTemplate>
</asp:UpdatePanel>
</form>
<%= footerHtml %>
</body>
</html>
