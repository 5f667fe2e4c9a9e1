using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Xunit;

// HttpContext.Current, which some tests set, and the configuration read through it are shared
// by the whole test run, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PMSBL.Tests
{
    /// <summary>
    /// Sets up HttpContext.Current with an empty Session, as a page request of the web application
    /// has, for the code that reads it. Under Mono the configuration is then read through the web
    /// configuration system, which needs the application's path to find the test's config.
    /// </summary>
    static class TestHttpContext
    {
        public static HttpSessionState Start()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context.Session;
        }
    }
}
