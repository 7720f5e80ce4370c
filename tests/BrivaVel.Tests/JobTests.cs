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
            Assert.Contains(run.Start + " (200)\nnotification channel: lorritia_android_channel", run.ToString());
            Assert.Contains(run.Start + "&pushtoken=", run.Do("restart"));
        }

        [Fact]
        public void WrongUrlConfigToastsAndFinishes()
        {
            using var run = new Run("http://127.0.0.1:1/portal");
            Assert.EndsWith("toast: Wrong urlconfig!\nfinish: MainActivity\n", run.ToString());
        }

        [Fact]
        public void LinksHandedInOpenInThePageOrTheBrowser()
        {
            using var run = new Run();
            Assert.Matches(@"/news/1\?pushtoken=\w+ \(200\)", run.Do("open news/1"));
            Assert.Contains("/news/2?pushtoken=", run.Do("restart URL/news/2"));
            Assert.Contains("browser: https://www.example.org/", run.Do("open https://www.example.org/"));
        }

        [Fact]
        public void LinksInThePageStayOrLeaveByHost()
        {
            using var run = new Run();
            var web = run.Phone.App.FindViewById<WebView>(Resource.Id.web_view);
            Assert.Contains("/a (200)", run.Do("tap URL/a"));
            Assert.Contains("browser: https://www.example.org/", run.Do("tap https://www.example.org/"));
            Assert.Contains("start: android.intent.action.VIEW mailto:a@example.org", run.Do("tap mailto:a@example.org"));
            run.Do("tap https://accounts.google.com/signin");
            Assert.DoesNotContain("; wv", web.Settings.UserAgentString);
        }

        [Fact]
        public void KeyboardPauseAndResumeAreToldToThePage()
        {
            using var run = new Run();
            Assert.Equal("js: KeyboardShow('android');\n", run.Do("keyboard open", "keyboard open"));
            Assert.Equal("js: KeyboardHide('android');\n", run.Do("keyboard close"));
            Assert.Equal("js: DoAppDisconnect();\njs: DoAppReconnect();\n", run.Do("pause", "resume"));
        }

        [Fact]
        public void BackGoesBackInThePageThenLeaves()
        {
            using var run = new Run();
            Assert.Contains(run.Start, run.Do("tap URL/a", "back"));
            Assert.Equal("moved to back\n", run.Do("back"));
            Assert.Contains(run.Start, run.Do("tap URL/b", "longback"));
        }

        [Fact]
        public void PullToRefreshReloadsUnlessThePageTurnedItOff()
        {
            using var run = new Run();
            Assert.Matches(@"/a\?pushtoken=\w+ \(200\)\n$", run.Do("tap URL/a", "refresh", "refresh"));
            Assert.Equal("", run.Do("js SetSwipeRefreshEnabled false", "refresh"));
        }

        [Fact]
        public void ErrorScreenRetryLoadsTheStartPage()
        {
            using var run = new Run();
            Assert.Contains("screen: error_screen", run.Do("tap http://127.0.0.1:1/"));
            Assert.Contains("?isapp=android", run.Do("retry"));
        }

        [Fact]
        public void RecreatedActivityShowsTheSavedPage()
        {
            using var run = new Run();
            Assert.DoesNotContain("isapp", run.Do("tap URL/a", "recreate"));
            Assert.Contains(run.Start, run.Do("back"));
        }

        [Fact]
        public void SharedFilesAndTextReachThePortal()
        {
            using var run = new Run();
            run.Do($"share {run.File("a.txt", "alpha")} {run.File("BlockedFile.txt", "")} {run.File("b.png", "png")}", "sharetext hi");
            run.Wait("portal: received b.png (3 bytes, image/png) item 2 of 3");
            run.Wait("-0.txt (2 bytes, text/plain) item 0 of 1");
            Assert.DoesNotContain("BlockedFile", run.ToString());
            Assert.Equal("alpha", File.ReadAllText(run.Dir + "/phone-portal/a.txt"));
        }

        [Fact]
        public void DownloadIsSavedAndOpened()
        {
            using var run = new Run();
            File.WriteAllText(run.Dir + "/phone-portal/a.txt", "alpha");
            run.Do("tap URL/files/a.txt");
            run.Wait($"start: android.intent.action.VIEW file://{run.Dir}/phone/Download/a.txt text/plain");
            Assert.Equal("alpha", File.ReadAllText(run.Dir + "/phone/Download/a.txt"));
            var before = run.ToString();
            new DownloadBroadcastReceiver().OnReceive(run.Phone.App, new Intent(DownloadManager.ActionDownloadComplete).PutExtra(DownloadManager.ExtraDownloadId, 0));
            Assert.Equal(before, run.ToString());
        }

        [Fact]
        public void FileInputGetsPickedFilesOrThePhoto()
        {
            using var run = new Run();
            var a = run.File("a.txt", "a");
            Assert.Contains($"page got files: file://{a}\n", run.Do("upload", $"pick {a}"));
            Assert.Contains($"page got files: file://{a} file://{a}\n", run.Do("upload", $"pick {a} {a}"));
            Assert.Matches(@"files: content://com\.brivavel\.lorritia\.fileprovider/cache/photo_\d+\.jpg\n", run.Do("upload", "photo"));
            Assert.Contains("page got files: none\n", run.Do("upload", "cancel"));
        }

        [Fact]
        public void VideoGoesFullscreenAndBack()
        {
            using var run = new Run();
            Assert.Contains("WebChromClient: Visible\nview mySwipeRefreshlayout: Gone", run.Do("video", "look"));
            Assert.Contains("WebChromClient: Gone\nview mySwipeRefreshlayout: Visible", run.Do("endvideo", "look"));
        }

        [Fact]
        public void BiometricLockHidesThePageUntilAcceptedOrClosesTheApp()
        {
            using var run = new Run();
            Assert.Contains("web_view: Invisible", run.Do("js SetPreference BiometricEnabled 1", "restart", "look"));
            Assert.Contains("fingerprint: ", run.Do("finger fail"));
            Assert.Contains("web_view: Visible", run.Do("finger ok", "look"));
            Assert.Contains("[Cancel]", run.Do("finger none", "restart"));
            Assert.Contains("finish: MainActivity", run.Do("press"));
        }

        [Fact]
        public void NoFingerWithPasswordExpiryLogsOut()
        {
            using var run = new Run();
            run.Do("finger none", "js SetPreference BiometricEnabled 1", "js SetPreference BiometricFallbackPasswordExpireEnabled 1");
            Assert.Contains("js: DoAutoLogout('android');\ntoast: ", run.Do("restart"));
        }

        [Fact]
        public void TenantSetByTheSelectionPageIsLoadedOnRestart()
        {
            using var run = new Run("--select");
            Assert.Contains("/tenant1/?isapp=android", run.Do("js SetTenantUrl URL/tenant1/", "restart"));
            Assert.Contains(run.Start, run.Do("longback"));
            Assert.Contains(run.Start, run.Do("restart"));
        }

        [Fact]
        public void PageBridgeShowsLoadingAndDownloads()
        {
            using var run = new Run();
            Assert.Contains("progressBar: Visible", run.Do("js SetLoading true", "look"));
            Assert.Contains("VIEW_DOWNLOADS", run.Do("js ShowDownloads"));
        }

        [Fact]
        public void ScannedLinkIsLoadedWithTheToken()
        {
            using var run = new Run();
            Assert.Contains("screen: qr_scanner", run.Do("js ScanQrCode"));
            Camera.See(new byte[640 * 480 * 3 / 2]);
            Assert.Equal("finish: QrScannerActivity\njs: DoAppReconnect();\n", run.Do("qr no link"));
            Assert.Matches(@"/news/7\?pushtoken=\w+ \(200\)", run.Do("js ScanQrCode", "qr URL/news/7"));
        }
    }
}
