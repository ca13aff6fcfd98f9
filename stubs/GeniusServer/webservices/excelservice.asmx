<%@ WebService Language="C#" Class="GeniusServer.ExcelService, GeniusServer" %>
