/*
 * Writes log4net entries at Info and Error level through one static logger. Error entries also
 * carry the client IP from the current HTTP request and a method name, either given by the caller
 * or found on the call stack. The server IP is stored once as a global property for all entries.
 */
using log4net;
using log4net.Config;
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.Services;
namespace LoggerUtility
{
    public static class Logger
    {
        static ILog logger;
        /// <summary>
        /// Runs once before first use: loads log4net settings from XML configuration and records
        /// the first address DNS returns for this host.
        /// </summary>
        static Logger()
        {
            logger = LogManager.GetLogger(typeof(Logger));
            XmlConfigurator.Configure();
            log4net.GlobalContext.Properties["ServerIp"] = Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
        }
        #region logger
        public static void Info(string Message)
        {
            // Passing typeof(Logger) lets log4net report Info's caller, not this class, as the
            // location.
            logger.Logger.Log(typeof(Logger), log4net.Core.Level.Info, Message, null);
        }
        public static void Error(string MethodName, string Message)
        {
            // ThreadContext properties stay set on this thread after the call, so they are
            // assigned before Log for this entry to include them.
            log4net.ThreadContext.Properties["ClientIp"] = GetClientIP();
            if (!String.IsNullOrEmpty(MethodName))
                log4net.ThreadContext.Properties["MethodName"] = MethodName;
            else
                log4net.ThreadContext.Properties["MethodName"] = GetInterfaceName();
            logger.Logger.Log(typeof(Logger), log4net.Core.Level.Error, Message, null);
        }
        #endregion
        #region private methods
        public static string GetInterfaceName()
        {
            string result = "";
            try
            {
                StackTrace stackTrace = new StackTrace();
                if (stackTrace.FrameCount > 0)
                {
                    // Frames run innermost to outermost, so the nearest method marked WebMethod
                    // wins.
                    for (int i = 0; i < stackTrace.FrameCount; i++)
                    {
                        StackFrame sf = stackTrace.GetFrame(i);
                        if (sf != null)
                        {
                            MethodBase mb = sf.GetMethod();
                            if (Attribute.IsDefined(mb, typeof(WebMethodAttribute)))
                            {
                                result = string.Format("{0}.{1}", mb.DeclaringType.FullName, mb.Name);
                                break;
                            }
                        }
                    }
                }

                if (String.IsNullOrEmpty(result))
                {//not find WebMethodAttribute , using caller method name
                    if (stackTrace.FrameCount > 0)
                    {
                        // Frame 0 is this method and frame 1 is Error, so frame 2 is Error's
                        // caller.
                        StackFrame sf = stackTrace.GetFrame(2);
                        if (sf != null)
                        {
                            MethodBase mb = sf.GetMethod();
                            if (mb != null)
                                result = string.Format("{0}.{1}", mb.DeclaringType.FullName, mb.Name);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the name instead of stopping the log call.
                result = ex.Message;
            }
            return result;
        }
        public static string GetClientIP()
        {
            string result = string.Empty;
            try
            {
                if (HttpContext.Current != null)
                {
                    // Outside a request the result stays empty; an exception yields the
                    // -1.-1.-1.-1 marker.
                    result = System.Web.HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                    if (string.IsNullOrEmpty(result))
                        result = System.Web.HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                    if (string.IsNullOrEmpty(result))
                        result = System.Web.HttpContext.Current.Request.UserHostAddress;
                }
            }
            catch { result = "-1.-1.-1.-1"; }
            return result;
        }
        #endregion
    }

}
