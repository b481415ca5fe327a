/*
 * Displays a PDF whose address arrives in the PDF_PATH extra by loading an online viewer page that
 * embeds it in a WebView. OnCreate turns backslashes in the address into forward slashes, escapes
 * it into the viewer's query string, sets up zoom and wide-viewport behaviour, and loads the page.
 * The nested client keeps every followed link inside the same WebView. The hardware back key does
 * nothing, so the on-screen back button, which stops loading and finishes, is the way out.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Graphics;
using Android.Runtime;
using Android.Webkit;
using Android.Views;
using Android.Widget;

namespace IxteRel
{
    [Activity(Label = "RegDocumentViewer", Theme = ("@android:style/Theme.Holo.Light.NoActionBar"), ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RegDocumentViewer : Activity
    {
        /// <summary>
        /// Only ShouldOverrideUrlLoading changes behaviour: loading the link itself and returning
        /// true keeps navigation inside this WebView. The other overrides just call the base.
        /// </summary>
        public class MyWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.LoadUrl(url);
                return true;
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }

            public override void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl)
            {
                base.OnReceivedError(view, errorCode, description, failingUrl);
            }

        }

        WebView _documentWebViewer;
        private string pdfUrl = string.Empty;
        private ImageView backButton;
        private string callFrom;


        private string preparePDFUrl(string pdfString)
        {
            // For example, a\b\c.pdf becomes a/b/c.pdf; no other character is touched.
            return pdfString.Replace('\\', '/');

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.regDocViewer);

            pdfUrl = preparePDFUrl(Intent.GetStringExtra("PDF_PATH").ToString());

            backButton = FindViewById<ImageView>(Resource.Id.backBtn);
            backButton.Click += (object sender, EventArgs e) =>
            {
                _documentWebViewer.StopLoading();
                Finish();
            };

            _documentWebViewer = FindViewById<WebView>(Resource.Id.webView1);
            _documentWebViewer.SetWebViewClient(new MyWebViewClient());
            
            // The PDF is shown through the Google Docs viewer, which needs JavaScript; the
            // document address is passed to it as an escaped query value.
            string pdfurlfinal = "https://docs.google.com/gview?embedded=true&url=" + Uri.EscapeDataString(pdfUrl);

            _documentWebViewer.Settings.JavaScriptEnabled = true;
            _documentWebViewer.Settings.SetSupportZoom(true);

            _documentWebViewer.ZoomIn();
            _documentWebViewer.ZoomOut();
            _documentWebViewer.Settings.LoadWithOverviewMode = true;
            _documentWebViewer.Settings.UseWideViewPort = true;
            _documentWebViewer.Settings.BuiltInZoomControls = true;
            _documentWebViewer.Settings.DisplayZoomControls = false;
            _documentWebViewer.SetPadding(0, 0, 0, 0);          
            // A scale of 0 leaves the initial zoom to the WebView default, which together with
            // LoadWithOverviewMode and UseWideViewPort fits the page width to the screen.
            _documentWebViewer.SetInitialScale(0);

            _documentWebViewer.LoadUrl(pdfurlfinal);
        }

        public override void OnBackPressed()
        {
        }

    }


}
