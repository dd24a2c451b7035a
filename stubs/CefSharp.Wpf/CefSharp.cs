// Stand-in for CefSharp (the Chromium browser control, not served by NuGet here): a plain
// stand-in with only the members the plug-in calls. It renders nothing and runs no script:
// no page ever reports loaded and every script evaluation answers unsuccessful.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp
{
    public class CefSettings
    {
        public string CachePath { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(CefSettings settings)
        {
            IsInitialized = true;
        }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control
    {
        public string Address { get; set; }

#pragma warning disable CS0067 // a stand-in loads no page
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
#pragma warning restore CS0067

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse());
        }
    }
}
