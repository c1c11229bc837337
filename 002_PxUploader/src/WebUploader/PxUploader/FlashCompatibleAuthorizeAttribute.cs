/*
 * Authorizes MVC requests that carry the forms-authentication ticket as a request parameter named
 * by TOKEN_KEY. An unexpired ticket replaces httpContext.User with a principal that holds the
 * user's roles, and the standard AuthorizeAttribute check then runs.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Security.Principal;

namespace PxUploader
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public class FlashCompatibleAuthorizeAttribute : AuthorizeAttribute
    {
        private const string TOKEN_KEY = "AuthenticationToken";

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            string authenticationToken = httpContext.Request.Params[TOKEN_KEY];
            if (authenticationToken != null)
            {
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(authenticationToken);
                if (ticket != null && !ticket.Expired)
                {
                    FormsIdentity identity = new FormsIdentity(ticket);
                    string[] roles = System.Web.Security.Roles.GetRolesForUser(identity.Name);
                    GenericPrincipal gp = new GenericPrincipal(identity, roles);
                    httpContext.User = gp;
                }
            }

            // Runs whether or not a token was found, so Users and Roles settings are checked
            // against either the replaced user or the original one.
            return base.AuthorizeCore(httpContext);
        }
    }
}
