// Stand-in for the Android host: Android.Webkit (a WebView that records what it is given and renders nothing).
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidHost;

namespace Android.Webkit
{
    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }

    public class WebView : ViewGroup
    {
        WebViewClient client;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        internal string Shown;

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        /// <summary>
        /// Always true and the zoom never changes; Android's WebView returns false once the zoom
        /// limit is reached.
        /// </summary>
        public bool ZoomIn() => true;
        public bool ZoomOut() => true;
        public void SetInitialScale(int scaleInPercent) { }
        public void StopLoading() { }

        // Records the URL; the client hears the page start and finish (or an error when the device is offline).
        public void LoadUrl(string url)
        {
            Shown = url;
            var session = Session.Current;
            session?.Post(() =>
            {
                client?.OnPageStarted(this, url, null);
                if (!session.NetworkOn) client?.OnReceivedError(this, ClientError.HostLookup, "net::ERR_INTERNET_DISCONNECTED", url);
                client?.OnPageFinished(this, url);
            });
        }

        /// <summary>
        /// The base URL, MIME type, encoding and history URL are ignored, and no client callback
        /// fires, unlike Android's WebView, which reports page start and finish for data loads too.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var text = Android.Text.Html.FromHtml(data).ToString();
            Shown = "(html) " + (text.Length > 80 ? text.Substring(0, 80) + "..." : text);
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public void SetSupportZoom(bool support) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
    }
}
