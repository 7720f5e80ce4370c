// Stand-in for the AndroidX libraries (AppCompat, Core, SwipeRefreshLayout) on net10.0: only what the app and the phone call.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => Device.Show("permission request: " + string.Join(" ", permissions));
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Device.Manifest.Elements("uses-permission").Any(e => (string)e.Attribute(Device.A + "name") == permission) ? Permission.Granted : Permission.Denied;
        public static int GetColor(Context context, int id) { var hex = context.Value("Color", id).TrimStart('#'); return unchecked((int)Convert.ToUInt32(hex.Length == 6 ? "FF" + hex : hex, 16)); }
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse($"content://{authority}/{Path.GetRelativePath(Device.DataDir, file.AbsolutePath)}");
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public event EventHandler Refresh;
        public bool Refreshing { get; set; }
        // Stand-in only: the user pulls the page down.
        public void Pull() { if (Enabled) { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); } }
    }
}
