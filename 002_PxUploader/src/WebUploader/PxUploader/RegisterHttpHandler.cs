/*
 * Design-time support that adds an httpHandlers entry to the web application's web.config. The
 * entry maps pxuploadfile789.ashx, for any verb, to PxUploader.PxHttpHandler. Both
 * GetDesignTimeHtml and RunRegisterHttpHandler first look the entry up in a read-only copy of the
 * configuration. They write it only when that lookup fails, and neither writes anything when no
 * IWebApplication service is available.
 */
using System;
using System.Configuration;
using System.Security.Permissions;
using System.Web;
using System.Web.Configuration;
using System.Web.UI.Design;

namespace PxUploader
{
    /// <summary>
    /// Designer that registers the upload HttpHandler in web.config
    /// </summary>
    internal class RegisterHttpHandler : ControlDesigner
    {
        /// <summary>
        /// Exposed only through InterfaceWebApplication; the registration methods get the host from
        /// GetService instead of this field.
        /// </summary>
        private IWebApplication iWebApp = null;

        public RegisterHttpHandler()
        {
        }

        /// <summary>
        /// get or set IWebApplication 
        /// </summary>
        public IWebApplication InterfaceWebApplication
        {
            get { return iWebApp; }
            set { iWebApp = value; }
        }

        /// <summary>
        /// Modify web.config file to register HttpHandler
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void RegisterImageHttpHandler()
        {
            IWebApplication host = (IWebApplication) GetService(typeof (IWebApplication));
            if (host != null)
            {
                // Opened writable (isReadOnly false), unlike the read-only copy used for the
                // lookup.
                Configuration cfg = host.OpenWebConfiguration(false);
                if (cfg != null)
                {
                    var httpHandlers = (HttpHandlersSection) cfg.GetSection("system.web/httpHandlers");
                    if (httpHandlers == null)
                    {
                        httpHandlers = new HttpHandlersSection();
                        ConfigurationSectionGroup sys = cfg.GetSectionGroup("system.web");

                        if (sys == null)
                        {
                            cfg.SectionGroups.Add("system.web", new ConfigurationSectionGroup());
                        }
                        sys.Sections.Add("httpHandlers", httpHandlers);
                    }
                    // Action builds a new element on each read, so the element added here is a
                    // fresh instance.
                    httpHandlers.Handlers.Add(Action);

                    // Certain condictions can cause the section not to save now,
                    // so you may want to fix the launch condictions.
                    cfg.Save(ConfigurationSaveMode.Minimal);
                }
            }
        }

        /// <summary>
        /// Check if HttpHandler is Registered
        /// </summary>
        /// <returns></returns>
        private bool IsHttpHandlerRegistered()
        {
            IWebApplication host = (IWebApplication) GetService(typeof (IWebApplication));

            if (host != null)
            {
                // Read-only open; this path only checks the configuration and never changes it.
                Configuration cfg = host.OpenWebConfiguration(true);
                if (cfg != null)
                {
                    var httpHandlers = (HttpHandlersSection) cfg.GetSection("system.web/httpHandlers");
                    // A missing httpHandlers section counts as not registered.
                    if (httpHandlers != null && (httpHandlers.Handlers.IndexOf(Action) >= 0))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// HttpHandlerAction
        /// </summary>
        private static HttpHandlerAction Action
        {
            // Path, handler type name and verb ("*" for all verbs) for the entry that is looked up
            // and added.
            get { return new HttpHandlerAction("pxuploadfile789.ashx", "PxUploader.PxHttpHandler,PxUploader", "*"); }
        }

        public string RunRegisterHttpHandler()
        {
            // Returns the first message after writing the entry and the second when the lookup
            // already found it.
            if (IsHttpHandlerRegistered() == false)
            {
                RegisterImageHttpHandler();
                return "Handler is registered !!!!";
            }
            return "Handler not is registered !!!!";
        }

        public override String GetDesignTimeHtml(DesignerRegionCollection regions)
        {
            if (IsHttpHandlerRegistered() == false)
            {
                RegisterImageHttpHandler();
                return "Handler is registered !!!!";
            }
            return "Handler not is registered !!!!";
        }
    }
}
