using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.SessionState;
using Xunit;

// HttpContext.Current, which some tests set, is shared by the whole test run, so the tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace PMSBL.Tests
{
    /// <summary>
    /// Sets up HttpContext.Current with an empty Session, as a page request of the web application
    /// has, for the code that reads it.
    /// </summary>
    static class TestHttpContext
    {
        /// <summary>
        /// Mono switches the configuration to the web application's the first time System.Web
        /// starts (a request made, HttpUtility called). That happens here, once, before any test,
        /// and the tests keep reading their own config file.
        /// </summary>
        [ModuleInitializer]
        internal static void KeepTestConfiguration()
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object testConfiguration = configSystem.GetValue(null);
            new HttpRequest("", "http://localhost/", "");
            configSystem.SetValue(null, testConfiguration);
        }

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
