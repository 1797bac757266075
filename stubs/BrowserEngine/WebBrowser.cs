// Stand-in for the HTML engine behind Windows Forms' WebBrowser, which Mono lacks here (MONO_BROWSER_ENGINE=webkit
// makes Mono load this assembly, mono-webkit). It renders nothing: Navigation.Go fetches the URL, follows its
// redirects and, on the UI thread, reports the page it lands on (LoadStarted, LoadCommited, LoadFinished), so the
// control raises Navigated with that page's address.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private CancellationTokenSource loading = new CancellationTokenSource();

        public bool Initialized { get; private set; }
        /// <summary>
        /// Always null here, whereas a real engine exposes the loaded page's window and DOM
        /// document.
        /// </summary>
        public IWindow Window => null;
        public IDocument Document => null;
        public bool Offline { get; set; }
        public INavigation Navigation => this;
        /// <summary>
        /// No history is kept: CanGoBack and CanGoForward stay false and HistoryCount stays 0 after
        /// any navigation, unlike a real engine.
        /// </summary>
        public bool CanGoBack => false;
        public bool CanGoForward => false;
        public int HistoryCount => 0;

        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;

        public bool Load(IntPtr handle, int width, int height) => Initialized = true;
        public void Shutdown() => Stop();
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { }
        public void Render(string html) { }
        public void Render(string html, string uri, string contentType) { }
        /// <summary>
        /// Scripts are dropped without running, unlike a real engine, which runs them in the page.
        /// </summary>
        public void ExecuteScript(string script) { }

        public bool Back() => false;
        public bool Forward() => false;
        public void Home() { }
        public void Reload() { }
        public void Reload(ReloadOption option) { }
        public void Go(int index) { }
        public void Go(int index, bool relative) { }
        public void Go(string url, LoadFlags flags) => Go(url);

        public void Stop()
        {
            loading.Cancel();
            loading = new CancellationTokenSource();
        }

        public void Go(string url)
        {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return;
            var ui = SynchronizationContext.Current;
            var cancel = loading.Token;
            Task.Run(async () =>
            {
                var uri = new Uri(url);
                for (var hop = 0; hop < 10; hop++)
                {
                    try
                    {
                        using (var response = await http.GetAsync(uri, cancel))
                        {
                            if (response.Headers.Location == null) break;
                            uri = new Uri(uri, response.Headers.Location);
                        }
                    }
                    catch (HttpRequestException)
                    {
                        break; // an unreachable page still commits, as an error page would
                    }
                }
                return uri.ToString();
            }, cancel).ContinueWith(t =>
            {
                if (t.Status != TaskStatus.RanToCompletion) return;
                SendOrPostCallback report = _ =>
                {
                    if (cancel.IsCancellationRequested) return;
                    LoadStarted?.Invoke(this, new LoadStartedEventArgs(t.Result, null));
                    LoadCommited?.Invoke(this, new LoadCommitedEventArgs(t.Result));
                    LoadFinished?.Invoke(this, new LoadFinishedEventArgs(t.Result));
                };
                if (ui != null) ui.Post(report, null); else report(null);
            });
        }
    }
}
