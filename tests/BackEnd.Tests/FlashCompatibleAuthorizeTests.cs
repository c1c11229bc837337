using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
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
            string cookie = login.Headers.GetValues("Set-Cookie").Single(c => c.StartsWith(".MONOAUTH="));
            return Uri.EscapeDataString(cookie.Substring(10, cookie.IndexOf(';') - 10));
        }

        private static void AssertRefused(HttpResponseMessage response)
        {
            Assert.True(response.StatusCode == HttpStatusCode.Unauthorized ||
                (response.StatusCode == HttpStatusCode.Found && response.Headers.Location.ToString().StartsWith("/Login.aspx")),
                response.StatusCode.ToString());
        }

        [Fact]
        public void TokenWithoutCookieReachesTheActionAsItsUser()
        {
            HttpResponseMessage response = site.Get("upload?AuthenticationToken=" + Token("sari", "sari123"));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("sari", site.Text(response));
        }

        [Fact]
        public void RolesComeFromTheRoleManager()
        {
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
    }
}
