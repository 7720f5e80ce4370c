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
        // Phone commands, split at "|", and what the screen must then show (a regular expression).
        [Theory]
        [InlineData("restart", @"cbuild=1&pushtoken=\w+ \(200\)")]
        [InlineData("open news/1", @"/news/1\?pushtoken=\w+ \(200\)")]
        [InlineData("restart URL/news/2", @"/news/2\?pushtoken=\w+ \(200\)")]
        [InlineData("open https://www.example.org/", "^browser: https://www.example.org/\n$")]
        [InlineData("tap URL/a|tap https://www.example.org/|tap mailto:a@example.org", @"/a \(200\)\nbrowser: https://www.example.org/\nstart: android.intent.action.VIEW mailto:a@example.org\n$")]
        [InlineData("keyboard open|keyboard open|keyboard close", @"^js: KeyboardShow\('android'\);\njs: KeyboardHide\('android'\);\n$")]
        [InlineData("pause|resume", @"^js: DoAppDisconnect\(\);\njs: DoAppReconnect\(\);\n$")]
        [InlineData("tap URL/a|back|back", @"cbuild=1 \(200\)\nmoved to back\n$")]
        [InlineData("tap URL/a|longback", @"/a \(200\)\n(.|\n)*cbuild=1 \(200\)\n$")]
        [InlineData("tap URL/a|refresh|refresh", @"/a\?pushtoken=\w+ \(200\)\n$")]
        [InlineData("js SetSwipeRefreshEnabled false|refresh", "^$")]
        [InlineData("tap http://127.0.0.1:1/|retry", @"screen: error_screen\n(.|\n)*isapp=android&pushtoken=\w+ \(200\)")]
        [InlineData("tap URL/a|recreate", @"DoAppDisconnect\(\);\nscreen: activity_main\n(.|\n)*/a \(200\)\n")]
        [InlineData("video|look|endvideo|look", "WebChromClient: Visible\nview mySwipeRefreshlayout: Gone\n(.|\n)*WebChromClient: Gone\nview mySwipeRefreshlayout: Visible")]
        [InlineData("js SetLoading true|look|js ShowDownloads", "progressBar: Visible(.|\n)*start: android.intent.action.VIEW_DOWNLOADS")]
        [InlineData("finger none|js SetPreference BiometricEnabled 1|js SetPreference BiometricFallbackPasswordExpireEnabled 1|restart", @"js: DoAutoLogout\('android'\);\ntoast: ")]
        public void CommandShowsOnScreen(string commands, string shown)
        {
            using var run = new Run();
            Assert.Matches(shown, run.Do(commands.Split('|')));
        }

        [Fact]
        public void StartLoadsThePortalAndMakesTheChannel()
        {
            using var run = new Run();
            Assert.Contains("notification channel: lorritia_android_channel", run.ToString());
            Assert.Contains(run.Start + " (200)", run.ToString());
        }

        [Fact]
        public void WrongUrlConfigToastsAndFinishes()
        {
            using var run = new Run("http://127.0.0.1:1/portal");
            Assert.EndsWith("toast: Wrong urlconfig!\nfinish: MainActivity\n", run.ToString());
        }

        [Fact]
        public void GoogleSignInGetsTheBrowsersUserAgent()
        {
            using var run = new Run();
            var web = run.Phone.App.FindViewById<WebView>(Resource.Id.web_view);
            run.Do("tap https://accounts.google.com/signin");
            Assert.DoesNotContain("; wv", web.Settings.UserAgentString);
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
        public void TenantSetByTheSelectionPageIsLoadedOnRestart()
        {
            using var run = new Run("--select");
            Assert.Contains("/tenant1/?isapp=android", run.Do("js SetTenantUrl URL/tenant1/", "restart"));
            Assert.Contains(run.Start, run.Do("longback", "restart"));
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
