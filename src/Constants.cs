/*
 * Holds the app-wide settings that MainActivity reads: the start URL, the host list that decides
 * which links stay inside the WebView, and the notification channel ID.
 */
namespace BrivaVel;

public static class Constants
{
    // SharedPreferences variables (used throughout the app)
    public const string SecureStorage_LastUrlKey = "lasttenanturl";

    // Lorritia URL's
    public static string MainUrl = "https://tenant.cloud.webportal.example/";
    /// <summary>
    /// OnCreate refuses to start when this and MainUrl are both non-null, or when either non-null
    /// value lacks a trailing slash.
    /// </summary>
    public static string TenantSelectionUrl = null;
    public static string[] AppUrls = { ".webportal.example", ".webportal-at.example", ".webportal-app.example", ".microsoftonline.com", ".webportal2go.example", ".msauth.net", "login.live.com", "accounts.google.com", "accounts.google.at", "accounts.google.de", "accounts.google.ch", "accounts.youtube.com", "www.gstatic.com", "ssl.gstatic.com", "fonts.gstatic.com" };


    // Helper variables
    public static string IsApp = "isapp=android";

    // Notification config
    public static readonly string CHANNEL_ID = "lorritia_android_channel";

}
