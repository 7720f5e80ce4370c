/*
 * Handles the web view's file picker and full-screen video requests. A file request hands the
 * page's callback to the activity through the upload delegate and a static field. It then starts
 * the system chooser, whose result comes back to the activity under REQUESTCODE_FileChooser.
 * Full-screen video swaps the page layout for the video layout, and back again.
 */
using System;
using Android.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

namespace BrivaVel.Service
{
    public class LorritiaWebChromeClient : WebChromeClient
    {
        public const int FILECHOOSER_RESET = 0;
        public const int FILECHOOSER_RESULTCODE = 1;

        private readonly Activity activity;
        private readonly Action<int, IValueCallback> upload;
        private readonly LinearLayout videoLayout;
        private readonly SwipeRefreshLayout pageLayout;

        public LorritiaWebChromeClient(Activity activity, Action<int, IValueCallback> upload, LinearLayout videoLayout, SwipeRefreshLayout pageLayout)
        {
            this.activity = activity;
            this.upload = upload;
            this.videoLayout = videoLayout;
            this.pageLayout = pageLayout;
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            upload(FILECHOOSER_RESET, null);
            upload(FILECHOOSER_RESULTCODE, filePathCallback);
            MainActivity.mFilePathCallback = filePathCallback;
            activity.StartActivityForResult(fileChooserParams.CreateIntent(), MainActivity.REQUESTCODE_FileChooser);
            // Returning true tells the web view that the app will answer filePathCallback itself.
            return true;
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            videoLayout.AddView(view);
            videoLayout.Visibility = ViewStates.Visible;
            pageLayout.Visibility = ViewStates.Gone;
        }

        public override void OnHideCustomView()
        {
            // Only the custom view is removed; the page layout was hidden, not removed, so it
            // reappears as it was.
            videoLayout.RemoveAllViews();
            videoLayout.Visibility = ViewStates.Gone;
            pageLayout.Visibility = ViewStates.Visible;
        }
    }
}
