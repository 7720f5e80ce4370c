// Stand-in for AndroidX (AppCompat, Core, SwipeRefreshLayout) on net10.0.
using System;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App { public class AppCompatActivity : Activity { } }

namespace AndroidX.Core.App
{
    /// <summary>
    /// Only prints the request; unlike Android, no dialog appears and no result reaches the
    /// activity's permission callback.
    /// </summary>
    public static class ActivityCompat { public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => Device.Show("permission request: " + string.Join(" ", permissions)); }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => Device.Manifest.Elements("uses-permission").Any(e => (string)e.Attribute(Device.A + "name") == permission) ? Permission.Granted : Permission.Denied;
        public static int GetColor(Context context, int id) => Convert.ToInt32(context.Value("Color", id).Replace("#", "FF"), 16);
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : Android.Views.ViewGroup
    {
        public event EventHandler Refresh;
        public bool Refreshing;
        public void Pull() { if (Enabled) Refresh?.Invoke(this, EventArgs.Empty); }
    }
}
