// Stand-in for CefSharp and CefSharp.Wpf (the embedded Chromium browser), which no package registry
// serves: the members the window calls, under the real names and shapes. They only keep what they
// are given; no browser runs. On Windows the real CefSharp.Wpf packages replace this folder.
using System.Collections.Generic;
using System.Windows.Controls;

namespace CefSharp
{
    public static class Cef
    {
        private static CefSettingsBase initializedWith;

        public static bool Initialize(CefSettingsBase settings)
        {
            if (initializedWith != null) return false;
            initializedWith = settings;
            return true;
        }
    }

    public abstract class CefSettingsBase
    {
        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public string DomainName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public interface ISchemeHandlerFactory
    {
    }

    public interface IJavascriptObjectRepository
    {
        void Register(string name, object objectToBind, bool isAsync = true);
    }
}

namespace CefSharp.SchemeHandler
{
    /// <summary>Serves the files under rootFolder for its scheme and host.</summary>
    public class FolderSchemeHandlerFactory : ISchemeHandlerFactory
    {
        public FolderSchemeHandlerFactory(string rootFolder, string schemeName = null, string hostName = null,
            string defaultPage = "index.html")
        {
            this.rootFolder = rootFolder;
            this.schemeName = schemeName;
            this.hostName = hostName;
            this.defaultPage = defaultPage;
        }

        private readonly string rootFolder;
        private readonly string schemeName;
        private readonly string hostName;
        private readonly string defaultPage;
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control
    {
        public string Address { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new ObjectRepository();

        private class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

            public void Register(string name, object objectToBind, bool isAsync = true)
            {
                objects.Add(name, objectToBind);
            }
        }
    }
}
