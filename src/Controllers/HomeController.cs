/*
 * MVC controller whose actions each render their default view; About and Contact also pass a fixed
 * message through ViewData.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace torriRo.Controllers
{
    public class HomeController : Controller
    {
        public IActionResult Index()
        {
            return View();
        }

        public IActionResult About()
        {
            ViewData["Message"] = "Your application description page.";

            return View();
        }

        public IActionResult Contact()
        {
            ViewData["Message"] = "Your contact page.";

            return View();
        }

        /// <summary>
        /// Renders the Error view without a model or any details of the failure.
        /// </summary>
        public IActionResult Error()
        {
            return View();
        }
    }
}
