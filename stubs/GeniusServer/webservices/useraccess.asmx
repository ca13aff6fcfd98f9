<%@ WebService Language="C#" Class="GeniusServer.UserAccess, GeniusServer" %>
