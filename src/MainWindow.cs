using System;
using System.IO;
using System.Windows;
using CefSharp;
using CefSharp.SchemeHandler;
using CefSharp.Wpf;
using DalbeVik.Services;

namespace DalbeVik
{
    /// <summary>
    ///     The program's window: an embedded Chromium browser showing the pages of the Content folder
    ///     under dalbevik://content/, with WebGuiService bound for their script as webGuiService.
    /// </summary>
    internal class MainWindow : Window
    {
        // The scheme and host of the OAuth redirect that BriroRenService names
        // (dalbevik://Content/authorize.html); Chromium lower-cases the host.
        private const string Scheme = "dalbevik";
        private const string Host = "content";

        /// <summary>
        ///     Starts Chromium with the dalbevik scheme served from the Content folder beside the
        ///     program. Runs once, on the UI thread, before the window is made.
        /// </summary>
        public static void InitializeBrowser()
        {
            var settings = new CefSettings();
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = Scheme,
                DomainName = Host,
                SchemeHandlerFactory = new FolderSchemeHandlerFactory(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"), Scheme, Host, "index.html")
            });
            Cef.Initialize(settings);
        }

        public MainWindow()
        {
            Title = "DalbeVik";
            Width = 1200;
            Height = 800;
            var browser = new ChromiumWebBrowser { Address = Scheme + "://" + Host + "/index.html" };
            browser.JavascriptObjectRepository.Register("webGuiService", new WebGuiService(), isAsync: true);
            Content = browser;
        }
    }
}
