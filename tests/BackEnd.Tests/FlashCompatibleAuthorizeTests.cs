/*
 * Checks FlashCompatibleAuthorize in two ways. Over HTTP, a test logs in at Login.aspx to get the
 * forms cookie value and then sends it only as the AuthenticationToken query parameter, with no
 * cookie. In process, AuthorizeCore is reached through a subclass on a hand-built HttpContextBase.
 * A refusal counts as either 401 or a redirect to the login page.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Web;
using System.Web.Security;
using PxUploader;
using Xunit;

namespace BackEnd.Tests
{
    // the MVC actions of 002_PxUploader/example/App_Code/UploadController.cs, called as Flash calls them: no cookie
    [Collection("ExampleSite")]
    public class FlashCompatibleAuthorizeTests
    {
        private readonly ExampleSite site;

        public FlashCompatibleAuthorizeTests(ExampleSite site)
        {
            this.site = site;
        }

        // the site's own forms cookie: FormsAuthentication.Encrypt of the user's ticket
        private string Token(string user, string password)
        {
            HttpResponseMessage login = site.Client.PostAsync("Login.aspx", new FormUrlEncodedContent(
                new Dictionary<string, string> { { "user", user }, { "password", password } })).Result;
            // Single throws if the login set no .MONOAUTH cookie, as after a wrong password, or
            // set it twice.
            string cookie = login.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith(".MONOAUTH="));
            // 10 is the length of ".MONOAUTH=", so ".MONOAUTH=ABC; path=/" gives ABC; the value is
            // escaped because it goes into a query string.
            return Uri.EscapeDataString(cookie.Substring(10, cookie.IndexOf(';') - 10));
        }

        private static void AssertRefused(HttpResponseMessage response)
        {
            // The forms module can turn a 401 into a 302 to the login page, so both are accepted;
            // the status code is the failure message.
            Assert.True(response.StatusCode == HttpStatusCode.Unauthorized ||
                (response.StatusCode == HttpStatusCode.Found && response.Headers.Location.ToString().StartsWith("/Login.aspx")),
                response.StatusCode.ToString());
        }

        [Fact]
        public void TokenWithoutCookieReachesTheActionAsItsUser()
        {
            // The token is the only credential; the action echoes User.Identity.Name, so the body
            // shows which user the filter set.
            HttpResponseMessage response = site.Get("upload?AuthenticationToken=" + Token("sari", "sari123"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("sari", site.Text(response));
        }

        [Fact]
        public void RolesComeFromTheRoleManager()
        {
            // The Uploader action needs the Uploader role: the first user has it and passes, the
            // second holds a valid token but is refused.
            HttpResponseMessage inRole = site.Get("upload/Uploader?AuthenticationToken=" + Token("budi", "budi123"));
            Assert.Equal(HttpStatusCode.OK, inRole.StatusCode);
            Assert.Equal("budi", site.Text(inRole));

            AssertRefused(site.Get("upload/Uploader?AuthenticationToken=" + Token("sari", "sari123")));
        }

        [Fact]
        public void NoTokenIsRefused()
        {
            AssertRefused(site.Get("upload"));
        }

        private class Request : HttpRequestBase
        {
            private readonly NameValueCollection parameters = new NameValueCollection();
            /// <summary>
            /// Only Params is overridden, holding the token under the same name as the query
            /// parameter.
            /// </summary>
            public Request(string token) { parameters["AuthenticationToken"] = token; }
            public override NameValueCollection Params { get { return parameters; } }
        }

        private class Context : HttpContextBase
        {
            private readonly HttpRequestBase request;
            /// <summary>
            /// The starting principal is unauthenticated, with an empty name, so the test can see
            /// whether the filter replaced it.
            /// </summary>
            public Context(string token) { request = new Request(token); User = new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]); }
            public override HttpRequestBase Request { get { return request; } }
            public override IPrincipal User { get; set; }
        }

        private class Filter : FlashCompatibleAuthorizeAttribute
        {
            /// <summary>
            /// Makes the protected AuthorizeCore callable from the test.
            /// </summary>
            public bool Authorize(HttpContextBase context) { return AuthorizeCore(context); }
        }

        // in this process, with its own machine key: a ticket that expired an hour ago
        [Fact]
        public void ExpiredTokenIsRefused()
        {
            // Mono's FormsAuthentication reads the application's virtual path, which only a host sets
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // Issued two hours ago and expired one hour ago; Encrypt uses this test process's
            // machine key, not the site's.
            FormsAuthenticationTicket old = new FormsAuthenticationTicket(1, "sari", DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1), false, string.Empty);
            Context context = new Context(FormsAuthentication.Encrypt(old));

            Assert.False(new Filter().Authorize(context));
            // Besides refusing, the filter must leave the context's user unauthenticated.
            Assert.False(context.User.Identity.IsAuthenticated);
        }
    }
}
