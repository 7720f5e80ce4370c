using System.IO;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Webkit;
using BrivaVel.Service;
using Xunit;

namespace BrivaVel.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartLoadsThePortalAndKeepsThePushToken()
        {
            using var run = new Run();
            Assert.Contains(run.Start + " (200)\nnotification channel: lorritia_android_channel", run.Screen);
            Assert.Contains(run.Start + "&pushtoken=", run.Do("restart"));
        }

        [Fact]
        public void WrongUrlConfigToastsAndFinishes()
        {
            using var run = new Run("http://127.0.0.1:1/portal");
            Assert.Contains("toast: Wrong urlconfig!\nfinish: MainActivity", run.Screen);
            Assert.DoesNotContain("page:", run.Screen);
        }

        [Fact]
        public void LinksHandedInOpenInThePageOrTheBrowser()
        {
            using var run = new Run();
            Assert.Matches(@"page: http://127\.0\.0\.1:\d+/news/1\?pushtoken=\w+ \(200\)", run.Do("open news/1"));
            Assert.Contains($"page: {run.Url}news/2?pushtoken=", run.Do("open URL/news/2"));
            Assert.Contains("browser: https://www.example.org/", run.Do("open https://www.example.org/"));
            Assert.Contains($"page: {run.Url}news/3?pushtoken=", run.Do("restart news/3"));
        }

        [Fact]
        public void LinksInThePageStayOrLeaveByHost()
        {
            using var run = new Run();
            var web = run.Phone.App.FindViewById<WebView>(Resource.Id.web_view);
            Assert.Contains($"page: {run.Url}a (200)", run.Do("tap URL/a"));
            Assert.Contains("browser: https://www.example.org/", run.Do("tap https://www.example.org/"));
            Assert.Contains("start: android.intent.action.VIEW mailto:info@example.org", run.Do("tap mailto:info@example.org"));
            run.Do("tap https://accounts.google.com/signin");
            Assert.DoesNotContain("; wv", web.Settings.UserAgentString);
            web.Tap(run.Url + "b");
            Assert.Contains("; wv", web.Settings.UserAgentString);
        }

        [Fact]
        public void KeyboardPauseAndResumeAreToldToThePage()
        {
            using var run = new Run();
            Assert.Contains("js: KeyboardShow('android');", run.Do("keyboard open"));
            Assert.Equal("", run.Do("keyboard open"));
            Assert.Contains("js: KeyboardHide('android');", run.Do("keyboard close"));
            Assert.Contains("js: DoAppDisconnect();", run.Do("pause"));
            Assert.Contains("js: DoAppReconnect();", run.Do("resume"));
        }

        [Fact]
        public void BackGoesBackInThePageThenLeaves()
        {
            using var run = new Run();
            run.Do("tap URL/a");
            Assert.Contains(run.Start + " (200)", run.Do("back"));
            Assert.Contains("moved to back", run.Do("back"));
            run.Do("tap URL/b");
            var longBack = run.Do("longback");
            Assert.Contains(run.Start + " (200)", longBack);
            Assert.DoesNotContain("moved to back", longBack);
        }

        [Fact]
        public void PullToRefreshReloadsUnlessThePageTurnedItOff()
        {
            using var run = new Run();
            run.Do("tap URL/a");
            Assert.Matches(@"/a\?pushtoken=\w+ \(200\)", run.Do("refresh"));
            Assert.DoesNotContain("&pushtoken", run.Do("refresh"));
            run.Do("js SetSwipeRefreshEnabled false");
            Assert.Equal("", run.Do("refresh"));
        }

        [Fact]
        public void ErrorScreenRetryLoadsTheStartPage()
        {
            using var run = new Run();
            Assert.Contains("screen: error_screen", run.Do("tap http://127.0.0.1:1/"));
            Assert.Contains($"page: {run.Url}?isapp=android", run.Do("retry"));
        }

        [Fact]
        public void RecreatedActivityShowsTheSavedPage()
        {
            using var run = new Run();
            run.Do("tap URL/a");
            var recreated = run.Do("recreate");
            Assert.Contains($"page: {run.Url}a (200)", recreated);
            Assert.DoesNotContain("isapp", recreated);
            Assert.Contains(run.Start + " (200)", run.Do("back"));
        }

        [Fact]
        public void SharedFilesAndTextReachThePortal()
        {
            using var run = new Run();
            var a = run.File("a.txt", "alpha");
            Assert.Contains("/appsendto/", run.Do($"share {a} {run.File("BlockedFile.txt", "x")} {run.File("b.png", "png!")}"));
            run.Wait("portal: received b.png (4 bytes, image/png) item 2 of 3");
            Assert.Contains("portal: received a.txt (5 bytes, text/plain) item 0 of 3", run.Screen);
            Assert.DoesNotContain("BlockedFile", run.Screen);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(run.Dir, "phone-portal", "a.txt")));
            run.Do("sharetext hello");
            run.Wait("-0.txt (5 bytes, text/plain) item 0 of 1");
        }

        [Fact]
        public void DownloadIsSavedAndOpened()
        {
            using var run = new Run();
            File.WriteAllText(Path.Combine(run.Dir, "phone-portal", "a.txt"), "alpha");
            run.Do("tap URL/files/a.txt");
            run.Wait($"start: android.intent.action.VIEW file://{run.Dir}/phone/Download/a.txt text/plain");
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(run.Dir, "phone", "Download", "a.txt")));
            var other = new Intent(DownloadManager.ActionDownloadComplete).PutExtra(DownloadManager.ExtraDownloadId, MainActivity.LastDownloadID + 1);
            Assert.Equal("", Run(run, () => new DownloadBroadcastReceiver().OnReceive(run.Phone.App, other)));
        }

        [Fact]
        public void FileInputGetsPickedFilesOrThePhoto()
        {
            using var run = new Run();
            var a = run.File("a.txt", "a");
            var b = run.File("b.txt", "b");
            Assert.Contains("start for result: android.intent.action.CHOOSER", run.Do("upload"));
            Assert.Contains($"page got files: file://{a}\n", run.Do($"pick {a}"));
            Assert.Contains($"page got files: file://{a} file://{b}\n", run.Do("upload", $"pick {a} {b}"));
            Assert.Matches(@"page got files: content://com\.brivavel\.lorritia\.fileprovider/cache/photo_\d+\.jpg", run.Do("upload", "photo"));
            Assert.Single(Directory.GetFiles(Path.Combine(run.Dir, "phone", "cache")));
            Assert.Contains("page got files: none", run.Do("upload", "cancel"));
        }

        [Fact]
        public void VideoGoesFullscreenAndBack()
        {
            using var run = new Run();
            Assert.Contains("view myLinearLayoutWebChromClient: Visible\nview mySwipeRefreshlayout: Gone", run.Do("video", "look"));
            Assert.Contains("view myLinearLayoutWebChromClient: Gone\nview mySwipeRefreshlayout: Visible", run.Do("endvideo", "look"));
        }

        [Fact]
        public void BiometricLockHidesThePageUntilTheFingerIsAccepted()
        {
            using var run = new Run();
            run.Do("js SetPreference BiometricEnabled 1");
            Assert.Contains("fingerprint: Unlock Lorritia", run.Do("restart"));
            Assert.Contains("web_view: Invisible", run.Do("look"));
            Assert.Contains("fingerprint: Unlock Lorritia", run.Do("finger fail"));
            run.Do("finger ok");
            Assert.Contains("web_view: Visible", run.Do("look"));
        }

        [Fact]
        public void NoFingerEnrolledClosesTheAppOrLogsOut()
        {
            using var run = new Run();
            run.Do("js SetPreference BiometricEnabled 1", "finger none");
            Assert.Contains("dialog: No fingerprint is enrolled on this device. Biometric unlock is required for this portal. [Cancel]", run.Do("restart"));
            Assert.Contains("finish: MainActivity", run.Do("press"));
            run.Do("restart", "js SetPreference BiometricFallbackPasswordExpireEnabled 1", "js SetPreference BiometricFallbackPasswordExpireTime 0");
            var expired = run.Do("restart", "look");
            Assert.Contains("js: DoAutoLogout('android');\ntoast: You were logged out", expired);
            Assert.Contains("web_view: Visible", expired);
        }

        [Fact]
        public void TenantSetByTheSelectionPageIsLoadedOnRestart()
        {
            using var run = new Run("--select");
            Assert.Contains(run.Start + " (200)", run.Screen);
            run.Do("js SetTenantUrl URL/tenant1/");
            Assert.Contains($"page: {run.Url}tenant1/?isapp=android&cversion=1.0&cbuild=1&pushtoken=", run.Do("restart"));
            Assert.Contains(run.Start + " (200)", run.Do("longback"));
            Assert.Contains(run.Start + "&pushtoken=", run.Do("restart"));
        }

        [Fact]
        public void PageBridgeShowsLoadingAndDownloads()
        {
            using var run = new Run();
            Assert.Contains("view progressBar: Visible", run.Do("js SetLoading true", "look"));
            Assert.Contains("start: android.intent.action.VIEW_DOWNLOADS", run.Do("js ShowDownloads"));
        }

        [Fact]
        public void ScannedLinkIsLoadedWithTheToken()
        {
            using var run = new Run();
            Assert.Contains("screen: qr_scanner", run.Do("js ScanQrCode"));
            Assert.Equal("", Run(run, () => Camera.See(new byte[640 * 480 * 3 / 2])));
            var noLink = run.Do("qr no link here");
            Assert.Contains("finish: QrScannerActivity", noLink);
            Assert.DoesNotContain("page:", noLink);
            run.Do("js ScanQrCode");
            Assert.Matches(@"page: http://127\.0\.0\.1:\d+/news/7\?pushtoken=\w+ \(200\)", run.Do("qr URL/news/7"));
        }

        private static string Run(Run run, System.Action action)
        {
            var from = run.Screen.Length;
            action();
            return run.Screen.Substring(from);
        }
    }
}
