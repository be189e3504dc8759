<%@ Application Language="C#" Inherits="SolriVan.iService.WebApp.Site.Global" %>
