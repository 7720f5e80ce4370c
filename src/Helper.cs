/*
 * Picks the address the web view starts on, and appends the saved push token to page addresses as
 * a query parameter.
 */
using Android.Content;
using Xamarin.Essentials;

namespace BrivaVel
{
    public static class Helper
    {
        public const string PushTokenKey = "pushtoken";

        public static string GetUrlToLoad(bool withIsApp)
        {
            // Constants.MainUrl, else the address saved through SetTenantUrl, else tenant
            // selection; .Result blocks until secure storage answers.
            var url = Constants.MainUrl ?? SecureStorage.GetAsync(Constants.SecureStorage_LastUrlKey).Result ?? Constants.TenantSelectionUrl;
            return withIsApp ? url + "?" + Constants.IsApp : url;
        }

        public static string MergeUrlWithToken(Context context, string url, bool always)
        {
            var token = Preferences.Get(PushTokenKey, null);
            if (string.IsNullOrEmpty(token) || !always && url.Contains(PushTokenKey + "="))
            {
                return url;
            }
            return url + (url.Contains("?") ? "&" : "?") + PushTokenKey + "=" + token;
        }
    }
}
