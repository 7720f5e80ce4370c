using System.IO;
using Android.App;
using Android.Content;
using Android.Webkit;
using BrivaVel.Service;
using Xunit;

namespace BrivaVel.Tests
{
    public class JobTests
    {
        // A job a row: the phone's commands, split at "|", and what they print, in that order.
        [Theory]
        [InlineData("restart", "notification channel: lorritia_android_channel|?isapp=android&cversion=1.0&cbuild=1&pushtoken=")]
        [InlineData("open news/1|restart URL/news/2|restart HTTP://x.y/|open HTTP://x.y/|open", "/news/1?pushtoken=|/news/2?pushtoken=|browser: HTTP://x.y/|browser: HTTP://x.y/\n$")]
        [InlineData("tap URL/a|tap https://www.example.org/|tap mailto:a@b.org", "/a (200)\nbrowser: https://www.example.org/\nstart: android.intent.action.VIEW mailto:a@b.org\n$")]
        [InlineData("keyboard open|keyboard open|keyboard close", "=js: KeyboardShow('android');\njs: KeyboardHide('android');\n")]
        [InlineData("pause|resume", "=js: DoAppDisconnect();\njs: DoAppReconnect();\n")]
        [InlineData("tap URL/a|back|back|tap URL/b|longback", "cbuild=1 (200)\nmoved to back\n|/b (200)|cbuild=1 (200)\n$")]
        [InlineData("tap URL/a|refresh|refresh", "/a?pushtoken=|!&pushtoken")]
        [InlineData("js SetSwipeRefreshEnabled false|refresh", "=")]
        [InlineData("tap http://127.0.0.1:1/|retry", "screen: error_screen|isapp=android&pushtoken=")]
        [InlineData("tap URL/a|recreate", "DoAppDisconnect();\nscreen: activity_main\n|/a (200)")]
        [InlineData("share DIR/a.txt DIR/BlockedFile DIR/b.png", "received a.txt (5 bytes, text/plain) item 0 of 3|b.png (3 bytes, image/png) item 2 of 3|!BlockedFile")]
        [InlineData("sharetext hé", "-0.txt (3 bytes, text/plain) item 0 of 1")]
        [InlineData("pick DIR/a.txt|pick DIR/a.txt DIR/b.png|pick", "start for result: android.intent.action.GET_CONTENT */*\n|files: file://|/a.txt\n|files: file://|/a.txt file://|/b.png\n|files: none\n")]
        [InlineData("video|look|endvideo|look", "WebChromClient: Visible\nview mySwipeRefreshlayout: Gone|WebChromClient: Gone\nview mySwipeRefreshlayout: Visible")]
        [InlineData("js SetPreference BiometricEnabled 1|restart|look|finger fail|finger ok|look|finger none|restart|press", "web_view: Invisible|fingerprint: |web_view: Visible|[Cancel]|finish: MainActivity\n$")]
        [InlineData("js SetTenantUrl URL/tenant1/|restart|longback|restart", "/tenant1/?isapp=|/?isapp=|/?isapp=", "--select")]
        [InlineData("finger none|js SetPreference BiometricEnabled 1|js SetPreference BiometricFallbackPasswordExpireEnabled 1|restart|look", "js: DoAutoLogout('android');\ntoast: |web_view: Visible")]
        [InlineData("js SetLoading true|look|js ShowDownloads", "progressBar: Visible|start: android.intent.action.VIEW_DOWNLOADS")]
        public void CommandsShowOnScreen(string commands, string shown, params string[] args)
        {
            // The args go to Phone.Start: with none, a fresh portal becomes the main URL, while
            // "--select" makes that URL the tenant selection page and leaves the main URL null.
            using var run = new Run(args);
            // Only output printed after this call begins is matched, polled up to 50 times 100 ms
            // apart. For "keyboard open|keyboard open|keyboard close" the "=" part requires
            // exactly one show and one hide, so the second open must print nothing.
            run.Do(shown, commands.Split('|'));
        }

        [Fact]
        public void WrongUrlConfigToastsAndFinishes()
        {
            // The URL is given, so no portal starts, and the output must end with the
            // wrong-urlconfig toast followed by the finish.
            using var run = new Run("http://127.0.0.1:1/portal");
            Assert.EndsWith("toast: Wrong urlconfig!\nfinish: MainActivity\n", run.ToString());
        }

        [Fact]
        public void GoogleSignInGetsTheBrowsersUserAgent()
        {
            using var run = new Run();
            var web = run.Phone.App.FindViewById<WebView>(Resource.Id.web_view);
            // Do waits for "error_screen" in the output; the user agent checked afterwards must
            // lack the WebView marker "; wv".
            run.Do("error_screen", "tap https://accounts.google.com/signin");
            Assert.DoesNotContain("; wv", web.Settings.UserAgentString);
        }

        [Fact]
        public void DownloadIsTheFileAndOnlyItsOwnCompletionOpensIt()
        {
            using var run = new Run();
            // The copy in phone/Download must hold the portal's "alpha", and its VIEW start must
            // carry text/plain.
            run.Do("download complete: a.txt\nstart: android.intent.action.VIEW file://|/phone/Download/a.txt text/plain\n", "tap URL/files/a.txt");
            Assert.Equal("alpha", File.ReadAllText(run.Dir + "/phone/Download/a.txt"));
            var shown = run.ToString();
            // A completion broadcast carrying download id 0 goes to a new receiver, and the output
            // must stay exactly as it was.
            new DownloadBroadcastReceiver().OnReceive(run.Phone.App, new Intent(DownloadManager.ActionDownloadComplete).PutExtra(DownloadManager.ExtraDownloadId, 0));
            Assert.Equal(shown, run.ToString());
        }
    }
}
