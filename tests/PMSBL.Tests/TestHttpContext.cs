using System.IO;
using System.Web;
using System.Web.SessionState;

namespace PMSBL.Tests
{
    /// <summary>
    /// Sets up HttpContext.Current with an empty Session, as a page request of the web application
    /// has, for the code that reads it.
    /// </summary>
    static class TestHttpContext
    {
        public static HttpSessionState Start()
        {
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context.Session;
        }
    }
}
