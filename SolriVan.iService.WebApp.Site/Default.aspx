<%@ Page Language="C#" AutoEventWireup="true" Inherits="SolriVan.iService.WebApp.Site.Default" %>
