/*
 * Shows a document whose address arrives in the PDF_PATH extra by loading it in a WebView through
 * the Google Docs viewer. Backslashes in the address become forward slashes first, and the view is
 * set up for zooming and fitting the page width. A nested client keeps all navigation inside the
 * WebView and retries failing loads up to three times in total before showing an inline error
 * page. The screen stays in portrait and ignores the hardware back key.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace IxteRel
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, they do not recreate
    /// the activity or reload the document.
    /// </summary>
    [Activity(Label = "DocumentViewerActivity", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class DocumentViewerActivity : CustomBaseActivity
    {
        WebView _documentWebViewer;
        ImageView backButton;
        private string pdfUrl = string.Empty;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_document_viewer);

            // The PDF_PATH extra is required; ToString is called on it directly.
            pdfUrl = preparePDFUrl(Intent.GetStringExtra("PDF_PATH").ToString());

            backButton = FindViewById<ImageView>(Resource.Id.ivAPBack);
            // Any load in progress is stopped before finishing. The WebView field is assigned
            // below, before any tap can arrive.
            backButton.Click += delegate (object sender, EventArgs e)
            {
                _documentWebViewer.StopLoading();
                Finish();
            };

            _documentWebViewer = FindViewById<WebView>(Resource.Id.webview);
            _documentWebViewer.SetWebViewClient(new MyWebViewClient());

            // The document is shown through the Google Docs viewer and not by the WebView itself;
            // its address is passed as an escaped query value.
            string finalURL = "https://docs.google.com/gview?embedded=true&url=" + Uri.EscapeDataString(pdfUrl);

            _documentWebViewer.Settings.JavaScriptEnabled = true;
            _documentWebViewer.Settings.SetSupportZoom(true);

            // Zoom in
            _documentWebViewer.ZoomIn();

            // Zoom out
            _documentWebViewer.ZoomOut();

            _documentWebViewer.Settings.LoadWithOverviewMode = true;
            _documentWebViewer.Settings.UseWideViewPort = true;

            _documentWebViewer.Settings.BuiltInZoomControls = true;
            _documentWebViewer.Settings.DisplayZoomControls = false;
            _documentWebViewer.SetPadding(0, 0, 0, 0);
            // An initial scale of 0 leaves the starting zoom to the WebView. Together with
            // LoadWithOverviewMode and UseWideViewPort, this fits the page to the screen width.
            _documentWebViewer.SetInitialScale(0);

            _documentWebViewer.LoadUrl(finalURL);
        }

        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// For example, "docs\\2024\\file.pdf" becomes "docs/2024/file.pdf"; no other character is
        /// changed.
        /// </summary>
        private string preparePDFUrl(string pdfString)
        {
            return pdfString.Replace("\\", "/");
        }

        public class MyWebViewClient : WebViewClient

        {
            /// <summary>
            /// Counts retries across all failures for the life of this client, not per address, and
            /// is never reset.
            /// </summary>
            int count;
            /// <summary>
            /// The URL is loaded in the same view and true is returned, so links open inside this
            /// WebView instead of another app.
            /// </summary>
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

                // Errors seen at counts 0, 1 and 2 reload failingUrl. The fourth error, and every
                // one after it, replaces the page with the inline message.
                if (count < 3)
                {
                    view.LoadUrl(failingUrl);
                    count++;
                }
                else
                {
                    var errorMessage = "<!DOCTYPE html>\n<html lang=\"en\">\n   <head>\n      <meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\" />\n      <title>EOB Error</title>\n   </head>\n   <body>\n      <form method=\"POST\" id=\"payment-form\">\n         <span class=\"payment-errors\"></span>\n         <table cellpadding='4' cellspacing='4' style='padding: inherit; margin: auto;width: 500px; table-layout: auto; border-spacing: inherit; background-color: white;'>\n            <tr>\n               <label>\n                  <td>\n                     <span>Unable to load the EOB. Please try again later.</span>\n                  </td>\n               </label>\n            </tr>\n         </table>\n      </form>\n   </body>\n</html>";
                    // The error page is loaded from the string itself with an empty base URL.
                    view.LoadDataWithBaseURL(string.Empty, errorMessage, "text/html", "UTF-8", null);
                }
            }
        }

        /// <summary>
        /// Decrements the inherited s_activitycounter that OnStart increments, keeping the two
        /// balanced.
        /// </summary>
        protected override void OnStop()
        {
            s_activitycounter--;
            base.OnStop();

        }

        protected override void OnStart()
        {
            s_activitycounter++;
            base.OnStart();
        }

        /// <summary>
        /// Here base.OnResume runs first. When m_isAppWentToBg is set, the passcode screen is then
        /// started on top and the flag is cleared.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (m_isAppWentToBg)
            {
                Intent i = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(i);
                m_isAppWentToBg = false;

            }
        }
    }
}
