<%@ WebService Language="C#" Class="GeniusServer.MetaData, GeniusServer" %>
