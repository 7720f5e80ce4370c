/*
 * Decides where each followed link opens, and shows the progress bar while a page loads. Non-web
 * schemes go to the system as a view intent, and web addresses outside the app's hosts go to an
 * external app. App-host addresses load in place, with a user agent chosen per host. Load errors
 * go to the activity's callback.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace BrivaVel.Service
{
    public class LorritiaWebViewClient : WebViewClient
    {
        public delegate void WebViewError();

        private readonly MainActivity activity;
        private readonly WebViewError onError;
        private readonly ProgressBar progressBar;
        private string userAgent;

        public LorritiaWebViewClient(MainActivity activity, WebViewError onError, ProgressBar progressBar)
        {
            this.activity = activity;
            this.onError = onError;
            this.progressBar = progressBar;
        }

        public void SetUA(string ua)
        {
            userAgent = ua;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // Catches links such as tel: or mailto:; both http and https start with "http", so
            // they pass on.
            if (!url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                activity.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
                return true;
            }
            if (!MainActivity.IsAppHost(url))
            {
                activity.LoadUrlInExternalApp(url);
                return true;
            }
            var googleSignIn = Android.Net.Uri.Parse(url).Host.ToLower().StartsWith("accounts.google.");
            // Google sign-in pages get the user agent without its "; wv" marker. SetUA must have
            // been called before the first in-app link.
            view.Settings.UserAgentString = googleSignIn ? userAgent.Replace("; wv", "") : userAgent;
            return false;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            progressBar.Visibility = ViewStates.Visible;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            progressBar.Visibility = ViewStates.Invisible;
        }

        public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
        {
            onError();
        }
    }
}
