<%@ WebService Language="C#" Class="SolriVan.iService.WebService.Site.iService" %>
