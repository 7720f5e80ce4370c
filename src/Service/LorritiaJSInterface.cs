/*
 * Exposes methods to the page's JavaScript. They write to app preferences and secure storage,
 * switch pull-to-refresh and the progress bar, and open the download view. Bridge calls arrive on
 * a background thread, so every UI change is posted to the activity's UI thread.
 */
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Xamarin.Essentials;

namespace BrivaVel.Service
{
    public class LorritiaJSInterface : Java.Lang.Object
    {
        private readonly MainActivity activity;
        private readonly ProgressBar progressBar;

        public LorritiaJSInterface(MainActivity activity, ProgressBar progressBar)
        {
            this.activity = activity;
            this.progressBar = progressBar;
        }

        [JavascriptInterface, Export("SetPreference")]
        public void SetPreference(string key, string value)
        {
            // The page can write any key, including the push token key that Helper reads.
            Preferences.Set(key, value);
        }

        [JavascriptInterface, Export("SetTenantUrl")]
        public void SetTenantUrl(string url)
        {
            // The task is not awaited, so the write may finish after this returns; GetUrlToLoad
            // reads this key when Constants.MainUrl is null.
            SecureStorage.SetAsync(Constants.SecureStorage_LastUrlKey, url);
        }

        [JavascriptInterface, Export("SetSwipeRefreshEnabled")]
        public void SetSwipeRefreshEnabled(bool onoff)
        {
            activity.RunOnUiThread(() => activity.SetSwipeRefreshEnabled(onoff));
        }

        [JavascriptInterface, Export("SetLoading")]
        public void SetLoading(bool loading)
        {
            activity.RunOnUiThread(() => progressBar.Visibility = loading ? ViewStates.Visible : ViewStates.Invisible);
        }

        [JavascriptInterface, Export("ShowDownloads")]
        public void ShowDownloads()
        {
            activity.RunOnUiThread(() => activity.showDownload(null));
        }
    }
}
