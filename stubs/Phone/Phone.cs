// Stand-in for the phone: plays the system's and the user's part around the app; the program's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.SwipeRefreshLayout.Widget;
using BrivaVel;
using Google.Android.Material.FloatingActionButton;
using Plugin.Fingerprint;
using Uri = Android.Net.Uri;

namespace StandIn
{
    public sealed class Phone : IDisposable
    {
        readonly Dictionary<string, Action<string[]>> commands;
        Portal portal;
        public MainActivity App;
        public string Url;
        WebView Web => App.FindViewById<WebView>(BrivaVel.Resource.Id.web_view);

        public static void Main(string[] args)
        {
            using var phone = Start(args, Device.DataDir);
            for (string line; (line = Console.ReadLine()) != null;) phone.Do(line);
        }

        public static Phone Start(string[] args, string dataDir)
        {
            (Device.DataDir, Device.Keyboard, FingerprintSensor.Enrolled) = (dataDir, false, true);
            var select = args.Contains("--select");
            var phone = new Phone { Url = args.FirstOrDefault(a => a != "--select") };
            phone.portal = phone.Url == null ? new Portal(dataDir + "-portal") : null;
            phone.Url ??= phone.portal.Url;
            Constants.AppUrls = Constants.AppUrls.Append(new System.Uri(phone.Url).Host).ToArray();
            Constants.MainUrl = select ? null : phone.Url;
            Constants.TenantSelectionUrl = select ? phone.Url : null;
            phone.Launch(null, null);
            Device.RunPosted();
            return phone;
        }

        /// <summary>
        /// back sends only OnKeyUp, and longback sends no OnKeyDown either; Android delivers
        /// OnKeyDown before a long press or a key up.
        /// </summary>
        Phone() => commands = new Dictionary<string, Action<string[]>>
        {
            ["open"] = a => App.NewIntent(Link(a.FirstOrDefault() ?? "")),
            ["restart"] = a => { App.Pause(); App.Destroy(); Launch(Link(a.FirstOrDefault()), null); },
            ["recreate"] = a => { App.Pause(); var state = App.Save(); App.Destroy(); Launch(App.Intent, state); },
            ["share"] = a => App.NewIntent(new Intent(a.Length > 1 ? Intent.ActionSendMultiple : Intent.ActionSend) { Type = App.ContentResolver.GetType(File(a[0])), ClipData = Clip(a.Select(File).ToArray()) }),
            ["sharetext"] = a => App.NewIntent(new Intent(Intent.ActionSend) { Type = "text/plain", ClipData = new ClipData("text", null, new ClipData.Item(a[0])) }.PutExtra(Intent.ExtraText, string.Join(" ", a))),
            ["tap"] = a => Web.Tap(a[0]),
            ["js"] = a => Web.CallJs("JSCS", a[0], a[1..]),
            ["pick"] = a => { Web.Upload(); App.Answer(a.Length > 0 ? Result.Ok : Result.Canceled, a.Length > 1 ? new Intent { ClipData = Clip(a.Select(File).ToArray()) } : new Intent { Data = a.Select(File).FirstOrDefault() }); },
            ["video"] = a => Web.Fullscreen(true),
            ["endvideo"] = a => Web.Fullscreen(false),
            ["keyboard"] = a => { Device.Keyboard = a[0] == "open"; App.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout(); },
            ["back"] = a => App.OnKeyUp(Keycode.Back, new KeyEvent()),
            ["longback"] = a => { App.OnKeyLongPress(Keycode.Back, new KeyEvent()); App.OnKeyUp(Keycode.Back, new KeyEvent { IsCanceled = true }); },
            ["refresh"] = a => App.FindViewById<SwipeRefreshLayout>(BrivaVel.Resource.Id.mySwipeRefreshlayout).Pull(),
            ["pause"] = a => App.Pause(),
            ["resume"] = a => App.Resume(),
            ["finger"] = a => { if (FingerprintSensor.Enrolled = a[0] != "none") FingerprintSensor.Answer(a[0] == "ok"); },
            ["press"] = a => Dialog.Press(),
            ["retry"] = a => App.FindViewById<FloatingActionButton>(BrivaVel.Resource.Id.fab).PerformClick(),
            ["look"] = a => { Device.Show("screen: " + App.Screen); Look(App.Window.DecorView); Device.Show("page: " + Web?.Url); },
        };

        public void Do(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try { commands[words[0]](words[1..]); }
            catch (Exception e) when (e is IndexOutOfRangeException or KeyNotFoundException) { Device.Show("commands: " + string.Join(" ", commands.Keys)); }
            Device.RunPosted();
        }

        void Launch(Intent intent, Bundle state) { App = new MainActivity(); App.Create(intent ?? new Intent(), state); }
        static Intent Link(string link) => link == null ? null : new Intent().PutExtra("rawopenurl", link);
        static Uri File(string path) => Uri.Parse("file://" + Path.GetFullPath(path));
        static ClipData Clip(Uri[] files)
        {
            var clip = new ClipData("files", null, new ClipData.Item(files[0]));
            foreach (var file in files.Skip(1)) clip.AddItem(new ClipData.Item(file));
            return clip;
        }

        static void Look(View view)
        {
            var id = typeof(BrivaVel.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == view.Id);
            if (id != null) Device.Show($"view {id.Name}: {view.Visibility}");
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++) Look(group.GetChildAt(i));
        }

        public void Dispose() => portal?.Dispose();
    }
}
