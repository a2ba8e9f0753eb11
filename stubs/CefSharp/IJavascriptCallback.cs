// Stand-in for CefSharp (the embedded Chromium browser), which no package registry serves.
// Only the members DalbeVik calls. On Windows the real CefSharp packages replace this folder.
using System;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// A script function handed from the page to a bound .NET method; ExecuteAsync calls it back.
    /// </summary>
    public interface IJavascriptCallback : IDisposable
    {
        Task ExecuteAsync(params object[] parms);
    }
}
