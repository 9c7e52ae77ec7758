<%@ WebHandler Language="C#" Class="Welririx.UI.Web.OpenHandler" %>
