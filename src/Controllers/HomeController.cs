/*
 * Answers the home page with a redirect to the Questions Index action, which then redirects to
 * Edit.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace Zendador.FlashCards.Website.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return RedirectToAction("Index", "Questions");
        }
    }
}
