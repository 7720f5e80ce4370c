// Stand-in for Mono.Android, the Android host (API 33), on net10.0: only what the app, the phone and the tests call, doing the plain work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Uri = Android.Net.Uri;

namespace Android
{
    // Stand-in only: the phone's screen, a line a visible effect, its storage, and the main thread's queue.
    public static class Device
    {
        public static string DataDir = System.IO.Path.GetTempPath() + "brivavel-phone";
        public static bool Keyboard;
        static readonly Queue<Action> looper = new();
        public static void Show(string line) => Console.WriteLine(line);
        internal static void Post(Action action) => looper.Enqueue(action);
        public static void RunPosted() { while (looper.TryDequeue(out var action)) action(); }
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        internal static string App(string path) => AppContext.BaseDirectory + path;
        internal static XElement Manifest => XElement.Load(App("Properties/AndroidManifest.xml"));
        internal static string Data(string path) { var p = System.IO.Path.Combine(DataDir, path); Directory.CreateDirectory(System.IO.Path.GetDirectoryName(p)); return p; }
    }
    public class Manifest { public static class Permission { public const string PostNotifications = "android.permission.POST_NOTIFICATIONS", ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE", WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE"; } }
    public static class Resource { public static class Id { public const int Content = 16908290; } }
}

namespace Android.Runtime
{
    public static class ResourceIdManager { public static void UpdateIdValues() { } }
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
    public class Object
    {
        internal object[] Items;
        public static Object FromArray<T>(T[] array) => new Object { Items = array.Cast<object>().ToArray() };
        public static implicit operator Object(Object[] array) => FromArray(array);
    }
    public class String(string value) : Object { public override string ToString() => value; }
    public class Exception : System.Exception { }
}

namespace Java.Interop { public class ExportAttribute(string name) : Attribute { public readonly string Name = name; } }

namespace Android.Net
{
    public class Uri(string value) : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new(uriString);
        public string Host => value.Contains("://") ? new System.Uri(value).Host : null;
        public override string ToString() => value;
    }
}

namespace Android.OS
{
    public class Bundle { internal readonly Dictionary<string, object> Map = new(); public string GetString(string key) => Map.GetValueOrDefault(key) as string; }
    public enum BuildVersionCodes { Lollipop = 21, O = 26, Tiramisu = 33 }
    /// <summary>
    /// Fixed at API 33 here; on Android it is the version of the running device.
    /// </summary>
    public static class Build { public static class VERSION { public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.Tiramisu; } }
    public static class Environment { public const string DirectoryDownloads = "Download"; }
}

namespace Android.Util { public static class Log { public static int Error(string tag, string msg) { Console.Error.WriteLine(tag + ": " + msg); return 0; } } }

namespace Android.Graphics
{
    public struct Color { public Color(int argb) { } public static Color White => new Color(-1); }
    public class Rect { public int Bottom; }
    public class Bitmap { }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
    public class ColorDrawable : Drawable { public ColorDrawable(Color color) { } }
}

namespace Android.Content.PM
{
    public enum LaunchMode { SingleTask = 2 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res { public class Resources(Context context) { public string GetText(int id) => context.Value("String", id); } }

namespace Android.Content
{
    [Flags] public enum ActivityFlags { GrantReadUriPermission = 1, NewTask = 268435456 }
    public class DialogClickEventArgs : EventArgs { }
    public abstract class BroadcastReceiver { public abstract void OnReceive(Context context, Intent intent); }
    public class IntentFilter(string action) { internal readonly string Action = action; }

    public class Context
    {
        public const string NotificationService = "notification", DownloadService = "download";
        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> receivers = new();
        public Context BaseContext => this;
        public Res.Resources Resources => new Res.Resources(this);
        public readonly ContentResolver ContentResolver = new();
        /// <summary>
        /// Any name other than the download service gives a notification manager here; Android
        /// returns the service for that name, or null for an unknown name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == DownloadService ? DownloadManager.Instance : new NotificationManager();
        public virtual void StartActivity(Intent intent) => Device.Show("start: " + intent);
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { lock (receivers) receivers.Add((receiver, filter, this)); return null; }
        public void UnregisterReceiver(BroadcastReceiver receiver) { lock (receivers) receivers.RemoveAll(r => r.Receiver == receiver); }
        /// <summary>
        /// Receivers run on the broadcasting thread, which for downloads is the download task's.
        /// Android calls OnReceive on the main thread unless a handler is given at registration.
        /// </summary>
        internal static void Broadcast(Intent intent) { lock (receivers) foreach (var r in receivers.Where(r => r.Filter.Action == intent.Action).ToList()) r.Receiver.OnReceive(r.Context, intent); }
        internal Type R(string type) => GetType().Assembly.GetType(GetType().Namespace + ".Resource+" + type);
        internal string Name(string type, int id) => R(type).GetFields().First(f => (int)f.GetValue(null) == id).Name;
        internal string Value(string type, int id) => Directory.GetFiles(Device.App("Resources/values")).SelectMany(f => XElement.Load(f).Elements(type.ToLower())).First(e => (string)e.Attribute("name") == Name(type, id)).Value;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND", ActionSendMultiple = "android.intent.action.SEND_MULTIPLE", ActionView = "android.intent.action.VIEW", ActionGetContent = "android.intent.action.GET_CONTENT", CategoryDefault = "android.intent.category.DEFAULT", ExtraText = "android.intent.extra.TEXT";
        public Intent(string action = null, Uri uri = null) { Action = action; Data = uri; }
        public string Action, Type;
        public Uri Data;
        public ClipData ClipData;
        public readonly Bundle Extras = new();
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetDataAndType(Uri data, string type) { Data = data; Type = type; return this; }
        /// <summary>
        /// Flags are dropped and the same intent is returned, unlike Android, which stores them on
        /// the intent.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        Intent Put(string name, object value) { Extras.Map[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);
        public long GetLongExtra(string name, long defaultValue) => Extras.Map.GetValueOrDefault(name) as long? ?? defaultValue;
        public override string ToString() => string.Join(" ", new[] { Action, Data?.ToString(), Type }.Where(s => s != null));
    }

    public class ClipData
    {
        readonly List<Item> items = new();
        public ClipData(string label, string[] mimeTypes, Item item) { items.Add(item); }
        public void AddItem(Item item) => items.Add(item);
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];
        public class Item { public Item(string text) { } public Item(Uri uri) { Uri = uri; } public readonly Uri Uri; }
    }

    public class ContentResolver
    {
        static string PathOf(Uri uri) => uri.ToString().Substring(7);
        public Database.ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => new Database.Row(System.IO.Path.GetFileName(PathOf(uri)));
        public string GetType(Uri uri) => MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(PathOf(uri)).TrimStart('.')) ?? "application/octet-stream";
        public Stream OpenInputStream(Uri uri) => File.OpenRead(PathOf(uri));
    }
}

namespace Android.Database
{
    public interface ICursor { bool MoveToFirst(); int GetColumnIndex(string columnName); string GetString(int columnIndex); }
    class Row(string displayName) : ICursor
    {
        public bool MoveToFirst() => true;
        public int GetColumnIndex(string columnName) => columnName == Provider.IOpenableColumns.DisplayName ? 0 : -1;
        public string GetString(int columnIndex) => displayName;
    }
}

namespace Android.Provider
{
    public interface IOpenableColumns { const string DisplayName = "_display_name"; }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum WindowManagerFlags { Fullscreen = 1024 }
    public enum Keycode { Back = 4 }
    public class KeyEvent { public bool IsCanceled { get; set; } }
    public interface IMenu { }
    public interface IMenuItem { }
    public class ViewTreeObserver { public event EventHandler GlobalLayout; public void DispatchOnGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty); }

    public class View
    {
        readonly ViewTreeObserver observer = new();
        internal View Parent;
        public int Id;
        public ViewStates Visibility;
        public bool Enabled = true;
        /// <summary>
        /// Fixed value here; Android reports the laid-out height.
        /// </summary>
        public int Height => 2400;
        public View RootView => Parent?.RootView ?? this;
        public ViewTreeObserver ViewTreeObserver => RootView.observer;
        public event EventHandler Click;
        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Only Bottom is set: 1500 while Device.Keyboard is on, 2400 otherwise. Android fills
        /// every side of the rectangle from the window.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect) => outRect.Bottom = Device.Keyboard ? 1500 : 2400;
        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new();
        public int ChildCount => children.Count;
        public View GetChildAt(int index) => children[index];
        public void AddView(View child) { children.Add(child); child.Parent = this; }
        /// <summary>
        /// Children keep their Parent link here, so their RootView still leads to this group;
        /// Android detaches removed children.
        /// </summary>
        public void RemoveAllViews() => children.Clear();
        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    // Stand-in for the window: it keeps its content view; flags and colours are not drawn.
    public class Window
    {
        internal readonly ViewGroup Content = new ViewGroup { Id = Android.Resource.Id.Content };
        public Window() { DecorView.AddView(Content); }
        public readonly ViewGroup DecorView = new();
        public void ClearFlags(WindowManagerFlags flags) { }
        public void SetBackgroundDrawable(Graphics.Drawables.Drawable drawable) { }
        public void SetStatusBarColor(Color color) { }
    }
}

namespace Android.Widget
{
    public class ProgressBar : View { }
    public class LinearLayout : ViewGroup { }
    public enum ToastLength { Short = 0, Long = 1 }
    public class Toast(string text)
    {
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);
        public void Show() => Device.Show("toast: " + text);
    }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute { public string Label, Theme; public bool MainLauncher; public Content.PM.LaunchMode LaunchMode; public Content.PM.ConfigChanges ConfigurationChanges; }
    public class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { } public string[] Categories, DataMimeTypes; }
    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        public Intent Intent;
        public readonly Window Window = new();
        // Stand-in only: what the system does with the activity, and what the phone reads of it.
        public string Screen;
        int requestCode;
        public void Create(Intent intent, Bundle state) { Intent = intent; OnCreate(state); if (Intent == null) return; if (state != null) OnRestoreInstanceState(state); OnResume(); }
        public void Pause() => OnPause();
        /// <summary>
        /// OnRestart runs before every resume here, even after a pause alone; Android calls it only
        /// for a stopped activity. Answer also delivers the result before OnRestart, while Android
        /// delivers it just before OnResume.
        /// </summary>
        public void Resume() { OnRestart(); OnResume(); }
        public void NewIntent(Intent intent) => OnNewIntent(intent);
        public Bundle Save() { var state = new Bundle(); OnSaveInstanceState(state); return state; }
        public void Destroy() => OnDestroy();
        public void Answer(Result result, Intent data) { OnActivityResult(requestCode, result, data); Resume(); }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnRestart() { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnKeyLongPress(Keycode keyCode, KeyEvent e) => false;
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void SetTheme(int resid) { }
        /// <summary>
        /// Runs the action at once on the calling thread, even off the UI thread. Android posts it
        /// to the UI thread's queue unless the caller is already on that thread.
        /// </summary>
        public void RunOnUiThread(Action action) => action();
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public bool MoveTaskToBack(bool nonRoot) { Device.Show("moved to back"); return true; }

        public void SetContentView(int layoutResID)
        {
            Screen = Name("Layout", layoutResID);
            Window.Content.RemoveAllViews();
            Window.Content.AddView(Inflate(XElement.Load(Device.App("Resources/layout/" + Screen + ".xml"))));
            Device.Show("screen: " + Screen);
        }

        View Inflate(XElement e)
        {
            var view = (View)Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == e.Name.LocalName.Split('.').Last()));
            var id = (string)e.Attribute(Device.A + "id");
            if (id != null) view.Id = (int)R("Id").GetField(id.Split('/')[1]).GetValue(null);
            view.Visibility = Enum.Parse<ViewStates>((string)e.Attribute(Device.A + "visibility") ?? "visible", true);
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Inflate(child));
            return view;
        }

        public void StartActivityForResult(Intent intent, int requestCode) { Pause(); this.requestCode = requestCode; Device.Show("start for result: " + intent); }

        /// <summary>
        /// OnDestroy runs at once and OnPause is skipped; Android finishes asynchronously, pausing
        /// and stopping the activity first.
        /// </summary>
        public void Finish() { Intent = null; Device.Show("finish: " + GetType().Name); OnDestroy(); }
    }

    public enum NotificationImportance { Default = 3 }
    public class NotificationChannel { public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; } public readonly string Id; public string Description; }
    public class NotificationManager : Java.Lang.Object { public void CreateNotificationChannel(NotificationChannel channel) => Device.Show("notification channel: " + channel.Id); }

    public class Dialog
    {
        internal string Message, Button;
        internal EventHandler<DialogClickEventArgs> Click;
        static Dialog shown;
        public void Show() { shown = this; Device.Show($"dialog: {Message} [{Button}]"); }
        // Stand-in only: the user presses the shown dialog's button.
        public static void Press() { var d = shown; shown = null; d?.Click?.Invoke(d, new DialogClickEventArgs()); }
    }

    public class AlertDialog : Dialog
    {
        public class Builder(Context context)
        {
            readonly AlertDialog dialog = new();
            public void SetMessage(string message) => dialog.Message = message;
            public void SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { dialog.Button = context.Resources.GetText(textId); dialog.Click = handler; }
            public AlertDialog Create() => dialog;
        }
    }

    public enum DownloadVisibility { VisibleNotifyCompleted = 1 }
    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE", ActionViewDownloads = "android.intent.action.VIEW_DOWNLOADS", ExtraDownloadId = "extra_download_id";
        internal static readonly DownloadManager Instance = new();
        readonly List<Request> requests = new();

        public long Enqueue(Request request)
        {
            long id;
            // Ids count up from 1 in enqueue order and index the list, hence the minus one below;
            // Android takes ids from its download database.
            lock (requests) { requests.Add(request); id = requests.Count; }
            Task.Run(() =>
            {
                var message = new HttpRequestMessage(HttpMethod.Get, request.Uri.ToString());
                foreach (var h in request.Headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // A failed request throws inside the task, and no completion broadcast is sent;
                // Android broadcasts completion for failed downloads too.
                using (var body = new HttpClient(new HttpClientHandler { UseCookies = false }).Send(message).EnsureSuccessStatusCode().Content.ReadAsStream())
                using (var file = File.Create(Device.Data(request.Path))) body.CopyTo(file);
                Device.Show("download complete: " + request.Title);
                Context.Broadcast(new Intent(ActionDownloadComplete).PutExtra(ExtraDownloadId, id));
            });
            return id;
        }

        public Uri GetUriForDownloadedFile(long id) { lock (requests) return Uri.Parse("file://" + Device.Data(requests[(int)id - 1].Path)); }
        public string GetMimeTypeForDownloadedFile(long id) { lock (requests) return requests[(int)id - 1].MimeType; }

        public class Request(Uri uri)
        {
            internal readonly Uri Uri = uri;
            internal readonly Dictionary<string, string> Headers = new();
            internal string MimeType, Title, Path;
            public void AllowScanningByMediaScanner() { }
            public void SetMimeType(string mimeType) => MimeType = mimeType;
            /// <summary>
            /// A repeated header name replaces the earlier value here; Android keeps each added
            /// pair.
            /// </summary>
            public void AddRequestHeader(string header, string value) => Headers[header] = value;
            public void SetTitle(string title) => Title = title;
            public void SetDestinationInExternalPublicDir(string dirType, string subPath) => Path = dirType + "/" + subPath;
            public void SetNotificationVisibility(DownloadVisibility visibility) { }
        }
    }
}

namespace Android.Webkit
{
    public class JavascriptInterfaceAttribute : Attribute { }
    public enum CacheModes { Normal = 0 }
    public enum ClientError { Connect = -6 }
    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

    public class WebSettings
    {
        public bool JavaScriptEnabled, JavaScriptCanOpenWindowsAutomatically, DomStorageEnabled, AllowContentAccess, AllowFileAccess;
        public CacheModes CacheMode;
        public string UserAgentString = "Mozilla/5.0 (Linux; Android 13; Phone; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0.0.0 Mobile Safari/537.36";
    }

    public class DownloadEventArgs(string url, string userAgent, string contentDisposition, string mimetype) : EventArgs
    {
        public readonly string Url = url, UserAgent = userAgent, ContentDisposition = contentDisposition, Mimetype = mimetype;
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl) { }
    }

    public class WebChromeClient
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
        public interface ICustomViewCallback { }
        public class FileChooserParams { public Intent CreateIntent() => new Intent(Intent.ActionGetContent) { Type = "*/*" }; public static Uri[] ParseResult(int resultCode, Intent data) => resultCode == (int)Result.Ok && data?.Data != null ? new[] { data.Data } : null; }
    }

    public class CookieManager
    {
        public static readonly CookieManager Instance = new();
        internal readonly System.Net.CookieContainer Jar = new();
        public string GetCookie(string url) => Jar.GetCookieHeader(new System.Uri(url));
        public void SetAcceptCookie(bool accept) { }
        public void SetAcceptThirdPartyCookies(WebView webview, bool accept) { }
    }

    public static class URLUtil
    {
        /// <summary>
        /// Ignores mimeType and adds no extension; Android may append one from the MIME type when
        /// the name has none.
        /// </summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType) => System.Net.Http.Headers.ContentDispositionHeaderValue.TryParse(contentDisposition, out var d) && d.FileName != null ? d.FileName.Trim('"') : new System.Uri(url).Segments.Last();
    }

    public class MimeTypeMap
    {
        /// <summary>
        /// Knows only five extensions, and others give null; Android's map covers many more.
        /// </summary>
        static readonly Dictionary<string, string> types = new() { ["txt"] = "text/plain", ["html"] = "text/html", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["pdf"] = "application/pdf" };
        public static readonly MimeTypeMap Singleton = new();
        public string GetMimeTypeFromExtension(string extension) => types.GetValueOrDefault(extension.ToLower());
    }

    public class WebView : ViewGroup, IValueCallback
    {
        static readonly HttpClient http = new(new HttpClientHandler { CookieContainer = CookieManager.Instance.Jar }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly List<string> history = new();
        readonly Dictionary<string, Java.Lang.Object> bridges = new();
        WebViewClient client = new();
        WebChromeClient chrome;
        int at = -1;
        public readonly WebSettings Settings = new();
        public string Url => at < 0 ? null : history[at];
        public event EventHandler<DownloadEventArgs> Download;
        public void SetWebViewClient(WebViewClient c) => client = c;
        public void SetWebChromeClient(WebChromeClient c) => chrome = c;
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => bridges[interfaceName] = obj;
        /// <summary>
        /// Only prints the script: nothing runs and the callback is never called. Android runs the
        /// script in the page and passes its result to the callback.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Device.Show("js: " + script);
        /// <summary>
        /// The load waits in Device's queue until RunPosted runs it on the calling thread;
        /// Android's web view loads on its own.
        /// </summary>
        public void LoadUrl(string url) => Device.Post(() => Open(url, true));
        public bool CanGoBack() => at > 0;
        public void GoBack() => Device.Post(() => Open(history[--at], false));
        public void SaveState(Bundle outState) => outState.Map["webview"] = (history.ToList(), at);
        public void RestoreState(Bundle inState) { (var h, at) = ((List<string>, int))inState.Map["webview"]; history.AddRange(h); Device.Post(() => Open(history[at], false)); }

        // Stand-in only: what the page and its user do.
        public void Tap(string url) { if (!client.ShouldOverrideUrlLoading(this, url)) LoadUrl(url); }
        public void Upload() => chrome.OnShowFileChooser(this, this, new WebChromeClient.FileChooserParams());
        public void OnReceiveValue(Java.Lang.Object value) => Device.Show("page got files: " + (value?.Items.Length > 0 ? string.Join(" ", value.Items) : "none"));
        public void Fullscreen(bool on) { if (on) chrome.OnShowCustomView(new View(), null); else chrome.OnHideCustomView(); }
        public void CallJs(string interfaceName, string method, string[] args)
        {
            var bridge = bridges[interfaceName];
            var m = bridge.GetType().GetMethods().FirstOrDefault(x => x.IsDefined(typeof(JavascriptInterfaceAttribute)) && x.GetCustomAttribute<Java.Interop.ExportAttribute>()?.Name == method);
            m?.Invoke(bridge, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray());
        }

        void Open(string url, bool push)
        {
            client.OnPageStarted(this, url, null);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.TryAddWithoutValidation("User-Agent", Settings.UserAgentString);
            HttpResponseMessage response;
            try { response = http.Send(request); }
            catch (System.Exception e) { client.OnReceivedError(this, ClientError.Connect, e.Message, url); return; }
            var content = response.Content.Headers;
            if (content.ContentDisposition?.DispositionType == "attachment") { Download?.Invoke(this, new DownloadEventArgs(url, Settings.UserAgentString, content.ContentDisposition.ToString(), content.ContentType?.MediaType)); return; }
            if (push) { history.RemoveRange(at + 1, history.Count - at - 1); history.Add(url); at++; }
            Device.Show($"page: {url} ({(int)response.StatusCode})");
            client.OnPageFinished(this, url);
        }
    }
}
