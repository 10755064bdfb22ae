<%@ Application Inherits="VALNOTEC.BELROTIX.PP9WebAPI.WebApiApplication" Language="C#" %>
