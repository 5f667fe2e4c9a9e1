using System.Configuration;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Xunit;

// HttpContext.Current, which some tests set, is shared by the whole test run, so the tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PMSBL.Tests
{
    /// <summary>
    /// Sets up HttpContext.Current with an empty Session, as a page request of the web application
    /// has, for the code that reads it. Mono switches the configuration to the web application's
    /// when the first HttpRequest is made; the test keeps reading its own config file.
    /// </summary>
    static class TestHttpContext
    {
        public static HttpSessionState Start()
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object testConfiguration = configSystem.GetValue(null);
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            configSystem.SetValue(null, testConfiguration);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context.Session;
        }
    }
}
