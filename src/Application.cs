using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Security;

namespace Zendador.FlashCards.Website
{
    /// <summary>
    /// Application class for the site; startup registers areas, global filters, routes and then the
    /// default roles.
    /// </summary>
    public class Application : HttpApplication
    {
        /// <summary>The name of the administrator role.</summary>
        internal const string ROLE_ADMINISTRATOR = "Administrator";

        /// <summary>The name of the author role.</summary>
        internal const string ROLE_AUTHOR = "Author";

        /// <summary>The name of the tester role.</summary>
        internal const string ROLE_TESTER = "Tester";

        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();

            RegisterGlobalFilters(GlobalFilters.Filters);

            RegisterRoutes(RouteTable.Routes);

            // Runs last, after routing is set up; it needs the configured role provider to be
            // reachable at startup.
            RegisterRoles();
        }

        /// <summary>
        /// Adds the error-handling filter to every controller action.
        /// </summary>
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }

        /// <summary>
        /// Registers application routes.
        /// </summary>
        /// <param name="routes">
        /// The collection of routes to register our routes with.
        /// </param>
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Only controller and action are in the pattern, so an id travels as a query string
            // value rather than a path segment.
            routes.MapRoute(
                "Default",                                              // Route name
                "{controller}/{action}",                           // URL with parameters
                new { controller = "Home", action = "Index" }  // Parameter defaults
            );
        }

        private void RegisterRoles()
        {
            // Roles are created only when the store holds none, so an existing set of roles is
            // never added to or altered on later starts.
            if (Roles.GetAllRoles().Length == 0)
            {
                Roles.CreateRole(ROLE_ADMINISTRATOR);
                Roles.CreateRole(ROLE_AUTHOR);
                Roles.CreateRole(ROLE_TESTER);
            }
        }
    }
}
