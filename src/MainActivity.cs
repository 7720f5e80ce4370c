/*
 * Hosts the whole app inside one WebView activity: OnCreate checks the URL config and builds the
 * start URL with version info, and InitialLoad wires the WebView to the custom web and chrome
 * clients, a JavaScript bridge, downloads and pull-to-refresh. Links whose host is not in
 * Constants.AppUrls go to an external browser, both at launch and when a new intent arrives.
 * Lifecycle callbacks tell the page about pause, resume and keyboard changes through JavaScript
 * calls, and OnResume may lock the view behind a biometric prompt. Shared files are uploaded in
 * the background with the WebView's cookies, and file chooser and QR scanner results come back
 * through OnActivityResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Gms.Common;
using Firebase.Messaging;
using Android;
using Android.Content;
using Android.Widget;
using System.Threading.Tasks;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.FloatingActionButton;
using Android.Database;
using Android.Provider;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Essentials;
using BrivaVel.Service;

namespace BrivaVel
{
    /// <summary>
    /// SingleTask makes a relaunch reuse this instance and go through OnNewIntent. Listing screen
    /// size and orientation here means rotation does not recreate the activity or reload the page.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Splash", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Android.Content.Intent.ActionSend, Android.Content.Intent.ActionSendMultiple }, Categories = new[] { Android.Content.Intent.CategoryDefault }, DataMimeTypes = new[] { "image/*", "video/*", "application/*", "text/plain" })]
    public class MainActivity : AppCompatActivity
    {
        private WebView web_view;
        private ProgressBar progressBar;
        // Assigned in InitialLoad; SetSwipeRefreshEnabled must only be called after that.
        private SwipeRefreshLayout mySwipeRefresh;

        private static readonly string TAG = "X:" + typeof(MainActivity).Name;

        // OnActivityResult uses these request codes to tell scanner results from file chooser
        // results, so they must stay distinct.
        public const int REQUESTCODE_QrScanner = 14;
        public const int REQUESTCODE_FileChooser = 15;

        // Last keyboard state seen by the layout listener, so KeyboardShow and KeyboardHide are
        // sent only on a change and not on every layout pass.
        private bool KeyboardIsOpen = false;

        // Set while the biometric dialog is open so OnResume does not start a second prompt on top
        // of it.
        private bool BiometricInProgress = false;

        // Filled from VersionTracking in OnCreate and appended to the start URL; they stay empty
        // if tracking throws on a fresh process.
        public static string cversion = "";
        public static string cbuild = "";

        // Download file and open in internal dirs
        protected BroadcastReceiver onDownloadComplete = new Service.DownloadBroadcastReceiver();
        // Holds -1 until the first download is enqueued in Web_view_Download; after that it holds
        // the DownloadManager ID of the latest one.
        public static long LastDownloadID = -1;

        // LastResume drives the three-second window in OnResume; LastAction is the reference time
        // for the password-expiry check in GetBiometricAuth.
        private DateTime LastResume = DateTime.MinValue;
        public DateTime LastAction = DateTime.MinValue;

        //Check Google Play Services
        public bool IsPlayServicesAvailable()
        {
            // Any non-success code returns false. A user-resolvable error only shows its error
            // text, while any other error also finishes the activity. OnCreate ignores the return
            // value, so a resolvable error leaves the app running.
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Toast.MakeText(this, GoogleApiAvailability.Instance.GetErrorString(resultCode), ToastLength.Short).Show();
                else
                {
                    Toast.MakeText(this, "Notifications: This device is not supported", ToastLength.Short).Show();
                    Finish();
                }
                return false;
            }
            return true;
        }

        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // The channel ID comes from Constants.CHANNEL_ID. Creating a channel that already
            // exists with the same ID does not duplicate it, so this can run on every OnCreate.
            var channel = new NotificationChannel(Constants.CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        //Check Google Play Services END

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Check Url
            if (!(Constants.MainUrl?.EndsWith("/")).GetValueOrDefault(true) || (!(Constants.TenantSelectionUrl?.EndsWith("/")).GetValueOrDefault(true) || Constants.MainUrl != null && Constants.TenantSelectionUrl != null))
            {
                // Reached when a non-null MainUrl or TenantSelectionUrl lacks a trailing slash, or
                // when both are set; if both are null the check passes. Example: MainUrl ending in
                // "/" with TenantSelectionUrl null makes all three parts false, so startup
                // continues.
                Toast.MakeText(this, "Wrong urlconfig!", ToastLength.Long).Show();
                Finish();
                return;
            }

            // Workaround for white initial screen, => theme switch needs be here before first activity:
            SetTheme(Resource.Style.AppTheme1);
            Window.ClearFlags(WindowManagerFlags.Fullscreen);

            // Workaround for ui flickering on keyboard close
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The white window background and the primary dark status bar colour are applied
                // only from API 21, which is where SetStatusBarColor exists.
                Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.White));
                int color = ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark);
                Window.SetStatusBarColor(new Android.Graphics.Color(color));
            }

            // The fingerprint plugin finds its dialog host through this resolver, so it must be
            // set before GetBiometricAuth can run.
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            try
            {
                // Track records the current version before it is read.
                VersionTracking.Track();
                cversion = VersionTracking.CurrentVersion;
                cbuild = VersionTracking.CurrentBuild;
            }
            catch (System.Exception ex)
            {
                Log.Error(MainActivity.TAG, "VersionTracking: " + ex.Message + ex.StackTrace);
            }

            var urlToLoad = Helper.GetUrlToLoad(true) + "&cversion=" + MainActivity.cversion + "&cbuild=" + MainActivity.cbuild;
            // A rawopenurl extra, when present, overrides the start URL. An external http(s) link
            // still loads the start URL in the WebView and opens the link in a browser. Anything
            // else, including a relative path, is loaded in the WebView, where InitialLoad
            // prefixes relative paths with the base URL.
            var openurl = Intent.GetStringExtra("rawopenurl");
            if (openurl == null) openurl = urlToLoad;
            if (openurl.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) && !IsAppHost(openurl))
            {
                InitialLoad(urlToLoad, savedInstanceState);
                LoadUrlInExternalApp(openurl);
            }
            else
            {
                InitialLoad(openurl, savedInstanceState);
            }

            IsPlayServicesAvailable();
            try
            {
                // check notify permission for android 13
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                {
                    if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted)
                    {
                        ActivityCompat.RequestPermissions(
               this,
               new string[] { Android.Manifest.Permission.PostNotifications },
               101
           );
                    }
                }
                // Fetches the Firebase token and hands the result to MyFirebaseIIDService. Any
                // exception here, including one from the permission request, only shows a toast.
                FirebaseMessaging.Instance?.GetToken()?.AddOnCompleteListener(new MyFirebaseIIDService(this));
            }
            catch (Exception e) { Toast.MakeText(this, "Push-registration-failed: " + e.Message, ToastLength.Short).Show(); }
            CreateNotificationChannel();

            // Add a global layout listener to detect keyboard open/close
            View contentView = Window.DecorView.FindViewById(Android.Resource.Id.Content);
            // Compares the visible frame with the root height on every layout pass. Example: a
            // 2000 px root with a visible bottom of 1200 gives 800 px, which is above the 300 px
            // (15%) threshold, so the keyboard counts as open. Small insets such as a navigation
            // bar stay under the threshold.
            contentView.ViewTreeObserver.GlobalLayout += (sender, args) =>
            {
                // Calculate the visibility of the keyboard
                Rect r = new Rect();
                contentView.GetWindowVisibleDisplayFrame(r);
                int screenHeight = contentView.RootView.Height;
                int keypadHeight = screenHeight - r.Bottom;

                if (keypadHeight > screenHeight * 0.15)
                {
                    // Keyboard is open
                    if (!KeyboardIsOpen)
                    {
                        KeyboardIsOpen = true;
                        web_view?.EvaluateJavascript("KeyboardShow('android');", null);
                    }
                }
                else
                {
                    // Keyboard is closed
                    if (KeyboardIsOpen)
                    {
                        KeyboardIsOpen = false;
                        web_view?.EvaluateJavascript("KeyboardHide('android');", null);
                    }
                }
            };

            // A share that launched the app is handled here, after InitialLoad has set up
            // web_view, which HandleShares needs.
            HandleShares(this.Intent);
            // Paired with the UnregisterReceiver call in OnDestroy.
            RegisterReceiver(onDownloadComplete, new IntentFilter(DownloadManager.ActionDownloadComplete));
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Tells the page the app is going to the background; OnResume sends the matching
            // DoAppReconnect.
            web_view.EvaluateJavascript("DoAppDisconnect();", null);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            web_view.EvaluateJavascript("DoAppReconnect();", null);

            // Check if Last resume is longer ago than 3 second => probabably rotate
            if (DateTime.Now.Subtract(LastResume) > new TimeSpan(0, 0, 3)
                && Preferences.Get("BiometricEnabled", "0") == "1" && !BiometricInProgress)
            {
                // The prompt runs only if more than three seconds have passed since the last
                // resume, biometrics are enabled in Preferences and no prompt is already open. A
                // resume within three seconds, as after a quick rotation or right after the dialog
                // closed, skips it.
                await GetBiometricAuth();
            }
            // Both timestamps are set only after any prompt finishes, so GetBiometricAuth still
            // sees the LastAction from before this resume.
            LastResume = DateTime.Now;
            LastAction = DateTime.Now;
        }

        private async Task GetBiometricAuth()
        {
            // The fallback preference both widens the availability check and lets the dialog offer
            // device credentials instead of a biometric.
            var allowAlt = Preferences.Get("BiometricFallbackEnabled", "0") == "1";
            if (await CrossFingerprint.Current.IsAvailableAsync(allowAlt) == true)
            {
                var title = Resources.GetText(Resource.String.BiometricTitle);
                var authReason = Resources.GetText(Resource.String.BiometricReason);
                var dialogConfig = new AuthenticationRequestConfiguration(title, authReason);
                dialogConfig.AllowAlternativeAuthentication = allowAlt;
                BiometricInProgress = true;
                // The page stays hidden while the dialog is up and is shown again only after a
                // successful authentication.
                web_view.Visibility = Android.Views.ViewStates.Invisible;
                var fpAuth = await CrossFingerprint.Current.AuthenticateAsync(dialogConfig);
                BiometricInProgress = false;
                // Updated right after the dialog closes, so the OnResume that follows it falls
                // inside the three-second window and does not prompt again.
                LastResume = DateTime.Now;

                if (fpAuth.Authenticated)
                {
                    web_view.Visibility = Android.Views.ViewStates.Visible;
                    return;
                }
                else
                {
                    // A failed or cancelled attempt starts a new prompt. The loop ends only on
                    // success, and the page stays hidden in the meantime.
                    await GetBiometricAuth();
                    return;
                }
            }
            else
            {
                var msg = Resources.GetText(Resource.String.BiometricNotReg) + " " + Resources.GetText(Resource.String.BiometricNotOptional);
                var msgAutoLogout = Resources.GetText(Resource.String.AutoLogoutBecauseOfPassword);

                // When biometrics are unavailable, the password-expiry setting decides between an
                // auto logout check and closing the app.
                if (Preferences.Get("BiometricFallbackPasswordExpireEnabled", "0") == "1")
                {
                    int timeout = 0;
                    // A missing or unparsable value leaves timeout at 0 minutes.
                    int.TryParse(Preferences.Get("BiometricFallbackPasswordExpireTime", "0"), out timeout);

                    // Check for auto pass logout
                    if (DateTime.Now > LastAction.AddMinutes(timeout))
                    {
                        // Example: with timeout 5 and LastAction at 10:00, any check after 10:05
                        // asks the page to log out. The page is shown again either way.
                        web_view?.EvaluateJavascript("DoAutoLogout('android');", null);
                        Toast.MakeText(this, msgAutoLogout, ToastLength.Long).Show();
                    }
                    web_view.Visibility = Android.Views.ViewStates.Visible;

                }
                else
                {
                    // Without the expiry setting, the page stays hidden and the dialog's only
                    // button finishes the activity.
                    web_view.Visibility = Android.Views.ViewStates.Invisible;
                    var builder = new Android.App.AlertDialog.Builder(this);
                    builder.SetMessage(msg);
                    builder.SetPositiveButton(Resource.String.cancel, (c, ev) =>
                    {
                        Finish();
                        return;
                    });
                    Dialog dialog = builder.Create();
                    dialog.Show();
                }
            }
        }

        private void HandleShares(Android.Content.Intent intent)
        {
            // Only send and send-multiple intents that carry a MIME type are processed. Other
            // intents, such as a launcher start or a rawopenurl intent, pass through untouched.
            if (Intent.ActionSend.Equals(intent.Action) || Intent.ActionSendMultiple.Equals(intent.Action))
            {
                if (intent.Type != null)
                {
                    // Items are read from ClipData and capped at 20; the same count is used for
                    // the page URL and for the upload loop.
                    int itemCount = intent.ClipData.ItemCount;
                    if (itemCount > 20)
                        itemCount = 20; // max

                    // A fresh GUID ties the page opened below to the uploads posted under the same
                    // ID.
                    String guid = Guid.NewGuid().ToString();

                    var url = new Uri(string.IsNullOrWhiteSpace(web_view.Url) ? Helper.GetUrlToLoad(false) : web_view.Url).GetLeftPart(UriPartial.Authority);
                    web_view.LoadUrl(string.Format("{0}/appsendto/{1}?itemCount={2}", url, guid, itemCount));
                    // Uploads run on a worker thread because Android disallows network calls on
                    // the main thread. The page load above starts first and does not wait for
                    // them.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            var wb = new WebClient();
                            // The WebView's cookies for the site are copied into the request so
                            // the uploads carry the same session as the page.
                            var cookies = Android.Webkit.CookieManager.Instance.GetCookie(url);
                            wb.Headers.Add(HttpRequestHeader.Cookie, cookies);
                            for (var i = 0; i < itemCount; i++)
                            {
                                var item = intent.ClipData.GetItemAt(i);

                                // The shared text is read from the intent extras rather than from
                                // the item. When present, it is posted once per item index with an
                                // empty file name.
                                var extraText = intent.Extras.GetString(Intent.ExtraText);
                                if (!string.IsNullOrWhiteSpace(extraText))
                                {
                                    var filename = "";
                                    wb.Headers[HttpRequestHeader.ContentType] = "text/plain";
                                    wb.UploadData(string.Format("{0}/api/appsendto/{1}/{2}/{3}?filename={4}", url, guid, i, itemCount, filename), "POST", Encoding.UTF8.GetBytes(extraText));
                                }
                                // Items without a URI, or whose URI contains BlockedFile in any
                                // letter case, are skipped.
                                if (item.Uri != null && !item.Uri.ToString().Contains("BlockedFile", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var filename = "file";
                                    // The provider's display name becomes the file name; it stays
                                    // "file" when the query returns no cursor or no such column.
                                    ICursor cursor = ContentResolver.Query(item.Uri, null, null, null, null);
                                    if (cursor != null)
                                    {
                                        cursor.MoveToFirst();
                                        int nameIndex = cursor.GetColumnIndex(IOpenableColumns.DisplayName);
                                        if (nameIndex >= 0) filename = cursor.GetString(nameIndex);
                                    }
                                    var mime = ContentResolver.GetType(item.Uri);
                                    wb.Headers[HttpRequestHeader.ContentType] = mime;
                                    // The whole content is copied into memory and sent in one
                                    // POST, with the provider's MIME type as content type and the
                                    // escaped file name in the query.
                                    using var stream = ContentResolver.OpenInputStream(item.Uri);

                                    MemoryStream memStream = new MemoryStream();
                                    stream.CopyTo(memStream);
                                    wb.UploadData(string.Format("{0}/api/appsendto/{1}/{2}/{3}?filename={4}", url, guid, i, itemCount, Uri.EscapeDataString(filename)), "POST", memStream.ToArray());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure stops the remaining uploads. The message is posted back
                            // to the main thread because the toast is UI work.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                            });
                        }
                    });
                }
            }
        }

        protected override void OnDestroy()
        {
            // Undoes the registration from OnCreate before the activity goes away.
            UnregisterReceiver(onDownloadComplete);
            base.OnDestroy();
        }



        protected override void OnNewIntent(Intent intent)
        {
            // The system calls this method when an activity, that is launching mode is "singleTask",
            // is re-launched while at the top of the activity stack instead of a new instance of the activity being started.

            base.OnNewIntent(intent);

            // A relative rawopenurl is prefixed with the base URL, and the result then follows the
            // same host rule as at launch: external hosts open in a browser, and app hosts load in
            // the WebView through LoadUrl.
            var openurl = intent.GetStringExtra("rawopenurl");
            if (!string.IsNullOrWhiteSpace(openurl))
            {
                if (!openurl.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                {
                    openurl = Helper.GetUrlToLoad(false) + openurl;
                }
                if (openurl.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) && !IsAppHost(openurl))
                {
                    LoadUrlInExternalApp(openurl);
                }
                else
                {
                    LoadUrl(openurl);
                }
            }
            // Shares delivered to the running instance are handled the same way as at launch.
            HandleShares(intent);
        }

        private void InitialLoad(string urlToLoad, Bundle savedInstanceState)
        {
            if (!urlToLoad.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                urlToLoad = Helper.GetUrlToLoad(false) + urlToLoad;
            }
            // Inflates the main layout and rebuilds every client. Calling this again, as
            // FabOnClick does, sets up the WebView from scratch.
            SetContentView(Resource.Layout.activity_main);
            // The chrome client reports file chooser events through this callback.
            // FILECHOOSER_RESET answers any pending callback with null and drops it;
            // FILECHOOSER_RESULTCODE stores the new callback for OnActivityResult.
            var chromeClient = new Service.LorritiaWebChromeClient(this,
            (resultcode, uploadMsg) => { if (resultcode == Service.LorritiaWebChromeClient.FILECHOOSER_RESET) { mUploadMessage?.OnReceiveValue(null); mUploadMessage = null; } if (resultcode == Service.LorritiaWebChromeClient.FILECHOOSER_RESULTCODE) { mUploadMessage = uploadMsg; } },
            FindViewById<Android.Widget.LinearLayout>(Resource.Id.myLinearLayoutWebChromClient),
            FindViewById<SwipeRefreshLayout>(Resource.Id.mySwipeRefreshlayout));
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            web_view = FindViewById<WebView>(Resource.Id.web_view);
            web_view.Settings.JavaScriptEnabled = true;
            web_view.Settings.JavaScriptCanOpenWindowsAutomatically = true;
            web_view.Settings.DomStorageEnabled = true;
            web_view.Settings.AllowContentAccess = true;
            web_view.Settings.AllowFileAccess = true;
            web_view.Settings.CacheMode = CacheModes.Normal;
            // ShowErrorPage is handed to the web client, which can switch the layout to the error
            // screen. SetUA receives the WebView's default user agent string.
            var webViewClient = new Service.LorritiaWebViewClient(this, ShowErrorPage, progressBar);
            webViewClient.SetUA(web_view.Settings.UserAgentString);
            web_view.SetWebViewClient(webViewClient);
            web_view.SetWebChromeClient(chromeClient);

            // Enable communication between web_site and Android
            web_view.AddJavascriptInterface(new Service.LorritiaJSInterface(this, progressBar), "JSCS");

            // With a saved state the page is not loaded here, because OnRestoreInstanceState
            // restores the WebView history afterwards.
            if (savedInstanceState == null)
            {
                LoadUrl(urlToLoad);
            }

            // Downloads started by the page go to Web_view_Download.
            web_view.Download += Web_view_Download;
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Third-party cookies are allowed from API 21, where this per-WebView setting
                // exists; older versions only get cookies enabled globally.
                CookieManager.Instance.SetAcceptThirdPartyCookies(web_view, true);
            }
            else
            {
                CookieManager.Instance.SetAcceptCookie(true);
            }

            mySwipeRefresh = FindViewById<SwipeRefreshLayout>(Resource.Id.mySwipeRefreshlayout);
            // A pull reloads the current URL through LoadUrl, so the token merge is applied again.
            // The spinner stops at once instead of waiting for the page.
            mySwipeRefresh.Refresh += (sender, e) =>
            {
                // re-download your data here
                LoadUrl(web_view.Url);
                mySwipeRefresh.Refreshing = false;
            };
        }

        public void SetSwipeRefreshEnabled(bool onoff)
        {
            mySwipeRefresh.Enabled = onoff;
        }

        private void LoadUrl(string url)
        {
            // Every in-app load goes through Helper.MergeUrlWithToken before it reaches the
            // WebView.
            url = Helper.MergeUrlWithToken(this, url, false);
            web_view.LoadUrl(url);
        }

        private bool hasWritePermissions()
        {
            if (ContextCompat.CheckSelfPermission(BaseContext, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool hasReadPermissions()
        {
            if (ContextCompat.CheckSelfPermission(BaseContext, Android.Manifest.Permission.ReadExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private void Web_view_Download(object sender, DownloadEventArgs e)
        {
            // Below API 33, a missing write permission triggers a request and drops this download,
            // so the user has to start it again after granting. From API 33 the check is skipped.
            if (!hasWritePermissions() && Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
            {
                string[] permissions = { Android.Manifest.Permission.WriteExternalStorage };
                ActivityCompat.RequestPermissions(this, permissions, 01);
                progressBar.Visibility = Android.Views.ViewStates.Invisible;
                return;
            }
            var downloadUrl = e.Url;

            var request = new DownloadManager.Request(Android.Net.Uri.Parse(downloadUrl));
            request.AllowScanningByMediaScanner();
            request.SetMimeType(e.Mimetype);
            //------------------------COOKIE!!------------------------
            var cookies = CookieManager.Instance.GetCookie(downloadUrl);
            // DownloadManager makes its own HTTP request, so the WebView's cookies and user agent
            // are copied to it for downloads that need the session.
            request.AddRequestHeader("cookie", cookies);
            //------------------------COOKIE!!------------------------
            request.AddRequestHeader("User-Agent", e.UserAgent);
            //------------------------Filename etc------------------------
            var fileName = URLUtil.GuessFileName(e.Url, e.ContentDisposition, e.Mimetype);
            // Everything from the first semicolon is cut from the guessed name, so "report.pdf;x"
            // becomes "report.pdf".
            var fileName2 = fileName;
            if (fileName.Contains(";"))
            {
                fileName2 = fileName.Substring(0, fileName.IndexOf(";"));
            }
            request.SetTitle(fileName2);
            //------------------------Filename etc------------------------
            request.SetDestinationInExternalPublicDir(Android.OS.Environment.DirectoryDownloads, fileName2);
            // The system shows progress and a completion notification, and the file lands in the
            // public Downloads folder.
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);

            DownloadManager dm = (DownloadManager)GetSystemService(DownloadService);
            // The queue ID is kept in the static LastDownloadID. The progress bar is hidden on
            // both the permission path and the enqueue path.
            LastDownloadID = dm.Enqueue(request);
            progressBar.Visibility = Android.Views.ViewStates.Invisible;
        }

        // Opens the system list of downloads.
        public void showDownload(View view)
        {
            Intent intent = new Intent();
            intent.SetAction(DownloadManager.ActionViewDownloads);
            StartActivity(intent);
        }

        private void ShowErrorPage()
        {
            // Replaces the whole layout, so web_view and the other views from InitialLoad leave
            // the screen until FabOnClick rebuilds them.
            SetContentView(Resource.Layout.error_screen);
            FloatingActionButton fab = FindViewById<FloatingActionButton>(Resource.Id.fab);
            fab.Click += FabOnClick;
        }

        // Pending WebView file chooser callback, set through the chrome client's callback in
        // InitialLoad. It must be answered exactly once, with URIs or with null.
        private IValueCallback mUploadMessage;
        // Read as a fallback when mUploadMessage is null, and cleared at the end of every
        // OnActivityResult.
        public static IValueCallback mFilePathCallback = null;
        // URI of a camera capture, used when the chooser returns no data.
        public static Android.Net.Uri mCameraPhotoPath = null;

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (REQUESTCODE_FileChooser == requestCode)
            {
                if (resultCode == Result.Ok)
                {
                    if (null == mUploadMessage) mUploadMessage = mFilePathCallback;
                    if (null != mUploadMessage)
                    {
                        // A result can arrive in three ways, checked in order. Several items in
                        // ClipData become a URI array; a single Data URI goes through
                        // FileChooserParams.ParseResult; otherwise the camera URI is sent alone.
                        if (data != null && data.ClipData != null && data.ClipData.ItemCount > 0)
                        {
                            List<Android.Net.Uri> results = new List<Android.Net.Uri>();
                            for (int i = 0; i < data.ClipData.ItemCount; i++)
                            {
                                var item = data.ClipData.GetItemAt(i);
                                if (item.Uri != null) results.Add(item.Uri);
                            }
                            mUploadMessage.OnReceiveValue(Java.Lang.Object.FromArray(results.ToArray()));
                            mUploadMessage = null;
                            mCameraPhotoPath = null;
                        }
                        else if (data != null && data.Data != null)
                        {
                            mUploadMessage.OnReceiveValue(Android.Webkit.WebChromeClient.FileChooserParams.ParseResult(
                                (int)resultCode, data));
                            mUploadMessage = null;
                        }else if (mCameraPhotoPath != null)
                        {
                            Android.Net.Uri[] results = { mCameraPhotoPath };
                            mUploadMessage.OnReceiveValue(Java.Lang.Object.FromArray(results));
                            mUploadMessage = null;
                            mCameraPhotoPath = null;
                        }
                    }
                }
            }
            if (REQUESTCODE_QrScanner == requestCode)
            {
                if (resultCode == Result.Ok)
                {
                    // Only a non-empty http URL on an app host is loaded from a scan; other scans
                    // are ignored.
                    var openurl = data.GetStringExtra("scaneddata");
                    if (!string.IsNullOrWhiteSpace(openurl) && openurl.StartsWith("http") && IsAppHost(openurl))
                    {
                        var urlWithToken = Helper.MergeUrlWithToken(this, openurl, false);
                        web_view.LoadUrl(urlWithToken);
                    }
                }

            }
            // If something went wrong
            if (mUploadMessage != null)
            {
                // Any callback still pending here is answered with null, so the WebView can open a
                // chooser again. This covers a cancelled or failed chooser and an OK result with
                // nothing to return.
                mUploadMessage.OnReceiveValue(null);
                mUploadMessage = null;
            }
            mFilePathCallback = null;
        }

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back walks the WebView history. At the first page it moves the task to the
            // background instead of finishing, so the activity and page stay alive.
            if (keyCode == Keycode.Back && web_view.CanGoBack() && !e.IsCanceled)
            {
                web_view.GoBack();
                return true;
            }
            else if (keyCode == Keycode.Back && !web_view.CanGoBack() && !e.IsCanceled)
            {
                MoveTaskToBack(true);
                return true;
            }

            return base.OnKeyUp(keyCode, e);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning true without inflating anything shows an empty options menu.
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        private void FabOnClick(object sender, EventArgs eventArgs)
        {
            SetContentView(Resource.Layout.activity_main);
            // Rebuilds the WebView from the start URL, and the null state makes InitialLoad load
            // it. The cversion and cbuild parameters that OnCreate appends are not added here.
            InitialLoad(Helper.GetUrlToLoad(true), null);
        }


        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Saves the WebView history so OnRestoreInstanceState can restore it and InitialLoad
            // can skip its own load.
            web_view?.SaveState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            web_view?.RestoreState(savedInstanceState);
        }

        internal static bool IsAppHost(string url)
        {
            // The host is lower-cased and compared with each AppUrls entry, and a URL without a
            // host returns false. An entry starting with a dot matches any host ending in it or
            // the bare name: ".msauth.net" matches "msauth.net" and "x.msauth.net". Other entries
            // match exactly or as a parent domain: "login.live.com" matches itself and
            // "a.login.live.com".
            var host = Android.Net.Uri.Parse(url)?.Host?.ToLower();
            if (string.IsNullOrEmpty(host)) return false;
            return Constants.AppUrls.Any(s => s.StartsWith(".")
                ? host.EndsWith(s) || host == s.Substring(1)
                : host == s || host.EndsWith("." + s));
        }

        public void LoadUrlInExternalApp(string url)
        {
            try
            {
                // Opens the system preferred browser without waiting for it. If the call throws, a
                // plain ACTION_VIEW intent is started instead.
                Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred).ConfigureAwait(false);
            }
            catch (Exception)
            {
                Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
                StartActivity(browserIntent);
            }
        }

        public override bool OnKeyLongPress([Android.Runtime.GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // A long press on Back forgets the stored last URL and reloads the start URL with
            // version info, going straight to the WebView rather than through LoadUrl's token
            // merge.
            if (keyCode == Keycode.Back)
            {
                // Remove last url from encryptedstorage
                SecureStorage.Remove(Constants.SecureStorage_LastUrlKey);
                var url = Helper.GetUrlToLoad(true) + "&cversion=" + MainActivity.cversion + "&cbuild=" + MainActivity.cbuild;
                web_view.LoadUrl(url);
                return true;
            }
            return base.OnKeyLongPress(keyCode, e);
        }
    }
}
