// Stand-in for the phone: plays the system's and the user's part around the app. The program's start.
using System;
using System.IO;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Webkit;
using AndroidX.SwipeRefreshLayout.Widget;
using BrivaVel;
using Google.Android.Material.FloatingActionButton;
using Plugin.Fingerprint;

using ZXing.QrCode;

namespace StandIn
{
    public sealed class Phone : IDisposable
    {
        private Portal portal;

        public MainActivity App { get; private set; }

        public string Url { get; private set; }

        public static void Main(string[] args)
        {
            using (var phone = Start(args, Device.DataDir))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    phone.Do(line);
                }
            }
        }

        public static Phone Start(string[] args, string dataDir)
        {
            Device.DataDir = dataDir;
            var phone = new Phone { Url = args.FirstOrDefault(a => a != "--select") };
            if (phone.Url == null)
            {
                phone.portal = new Portal(dataDir + "-portal");
                phone.Url = phone.portal.Url;
            }
            Constants.AppUrls = Constants.AppUrls.Append(new Uri(phone.Url).Host).ToArray();
            Constants.MainUrl = args.Contains("--select") ? null : phone.Url;
            Constants.TenantSelectionUrl = args.Contains("--select") ? phone.Url : null;
            phone.Launch(new Intent());
            return phone;
        }

        private void Launch(Intent intent)
        {
            App = new MainActivity();
            App.Create(intent, null);
        }

        public void Do(string line)
        {
            var word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var rest = word.Skip(1).ToArray();
            var web = App.FindViewById<WebView>(BrivaVel.Resource.Id.web_view);
            switch (word.FirstOrDefault())
            {
                case "open":
                    App.NewIntent(new Intent().PutExtra("rawopenurl", rest[0]));
                    break;
                case "restart":
                    App.Pause();
                    App.Destroy();
                    Launch(rest.Length > 0 ? new Intent().PutExtra("rawopenurl", rest[0]) : new Intent());
                    break;
                case "recreate":
                    App.Pause();
                    var state = App.Save();
                    App.Destroy();
                    var intent = App.Intent;
                    App = new MainActivity();
                    App.Create(intent, state);
                    break;
                case "share":
                    var uris = rest.Select(f => Android.Net.Uri.Parse("file://" + Path.GetFullPath(f))).ToArray();
                    var share = new Intent(uris.Length > 1 ? Intent.ActionSendMultiple : Intent.ActionSend) { Type = App.ContentResolver.GetType(uris[0]), ClipData = Clip(uris) };
                    if (uris.Length > 1) share.PutExtra(Intent.ExtraStream, uris.ToArray<IParcelable>()); else share.PutExtra(Intent.ExtraStream, uris[0]);
                    App.NewIntent(share);
                    break;
                case "sharetext":
                    var text = string.Join(" ", rest);
                    App.NewIntent(new Intent(Intent.ActionSend) { Type = "text/plain", ClipData = new ClipData("text", new[] { "text/plain" }, new ClipData.Item(text)) }.PutExtra(Intent.ExtraText, text));
                    break;
                case "tap":
                    web?.Tap(rest[0]);
                    break;
                case "js":
                    web?.CallJs("JSCS", rest[0], rest.Skip(1).ToArray());
                    break;
                case "upload":
                    web?.Upload();
                    break;
                case "pick":
                    var picked = rest.Select(f => Android.Net.Uri.Parse("file://" + Path.GetFullPath(f))).ToArray();
                    App.Answer(Result.Ok, picked.Length > 1 ? new Intent { ClipData = Clip(picked) } : new Intent { Data = picked[0] });
                    break;
                case "photo":
                    var camera = (Intent)App.Pending.GetParcelableArrayExtra(Intent.ExtraInitialIntents)[0];
                    using (var photo = App.ContentResolver.OpenOutputStream((Android.Net.Uri)camera.GetParcelableExtra(MediaStore.ExtraOutput)))
                    {
                        photo.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0xFF, 0xD9 });
                    }
                    App.Answer(Result.Ok, null);
                    break;
                case "cancel":
                    App.Answer(Result.Canceled, null);
                    break;
                case "qr":
                    Camera.See(Frame(string.Join(" ", rest)));
                    break;
                case "video":
                case "endvideo":
                    web?.Fullscreen(word[0] == "video");
                    break;
                case "keyboard":
                    Device.Keyboard = rest[0] == "open";
                    App.Window.DecorView.ViewTreeObserver.DispatchOnGlobalLayout();
                    break;
                case "back":
                    App.OnKeyUp(Keycode.Back, new KeyEvent());
                    break;
                case "longback":
                    App.OnKeyLongPress(Keycode.Back, new KeyEvent());
                    App.OnKeyUp(Keycode.Back, new KeyEvent { IsCanceled = true });
                    break;
                case "refresh":
                    App.FindViewById<SwipeRefreshLayout>(BrivaVel.Resource.Id.mySwipeRefreshlayout)?.Pull();
                    break;
                case "pause":
                    App.Pause();
                    break;
                case "resume":
                    App.Resume();
                    break;
                case "finger":
                    FingerprintSensor.Enrolled = rest[0] != "none";
                    if (FingerprintSensor.Enrolled) FingerprintSensor.Answer(rest[0] == "ok");
                    break;
                case "press":
                    Dialog.Press();
                    break;
                case "retry":
                    App.FindViewById<FloatingActionButton>(BrivaVel.Resource.Id.fab)?.PerformClick();
                    break;
                case "look":
                    Device.Show("screen: " + App.Screen);
                    Look(App.Window.DecorView);
                    Device.Show("page: " + web?.Url);
                    break;
                default:
                    Device.Show("commands: open restart recreate share sharetext tap js upload pick photo cancel qr video endvideo keyboard back longback refresh pause resume finger press retry look");
                    break;
            }
        }

        private static ClipData Clip(Android.Net.Uri[] uris)
        {
            var clip = new ClipData("files", new string[0], new ClipData.Item(uris[0]));
            foreach (var uri in uris.Skip(1))
            {
                clip.AddItem(new ClipData.Item(uri));
            }
            return clip;
        }

        private static byte[] Frame(string text)
        {
            var size = new Camera.Parameters().PreviewSize;
            var matrix = new QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, size.Width, size.Height);
            var frame = new byte[size.Width * size.Height * 3 / 2];
            for (var i = 0; i < frame.Length; i++)
            {
                frame[i] = i >= size.Width * size.Height ? (byte)128 : matrix[i % size.Width, i / size.Width] ? (byte)0 : (byte)255;
            }
            return frame;
        }

        private static void Look(View view)
        {
            var id = typeof(BrivaVel.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == view.Id);
            if (id != null)
            {
                Device.Show($"view {id.Name}: {view.Visibility}");
            }
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
            {
                Look(group.GetChildAt(i));
            }
        }

        public void Dispose()
        {
            portal?.Dispose();
        }
    }
}
