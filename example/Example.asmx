<%@ WebService Language="C#" Class="Example" %>
using System;
using System.Web.Services;
using LoggerUtility;
public class Example : WebService
{
    [WebMethod]
    public string Hello(string name)
    {
        Logger.Info("Hello " + name);
        if (String.IsNullOrEmpty(name))
        {
            Logger.Error("", "name is empty");
            throw new ArgumentException("name is empty");
        }
        return "Hello " + name;
    }
}
