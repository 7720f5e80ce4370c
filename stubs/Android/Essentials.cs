// Stand-in for Xamarin.Essentials on net10.0 (the served 1.8.1 throws off-platform): a file a key under the phone's data folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        public static string Get(string key, string defaultValue) => File.Exists(Device.Data("preferences/" + key)) ? File.ReadAllText(Device.Data("preferences/" + key)) : defaultValue;
        public static void Set(string key, string value) => File.WriteAllText(Device.Data("preferences/" + key), value);
    }

    /// <summary>
    /// Values are kept as plain files; Xamarin.Essentials encrypts them with a key held in the
    /// Android Keystore.
    /// </summary>
    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult(File.Exists(Device.Data("secure/" + key)) ? File.ReadAllText(Device.Data("secure/" + key)) : null);
        public static Task SetAsync(string key, string value) { File.WriteAllText(Device.Data("secure/" + key), value); return Task.CompletedTask; }
        public static bool Remove(string key) { var kept = File.Exists(Device.Data("secure/" + key)); File.Delete(Device.Data("secure/" + key)); return kept; }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// Records no version history, unlike Xamarin.Essentials.
        /// </summary>
        public static void Track() { }
        public static string CurrentVersion => (string)Device.Manifest.Attribute(Device.A + "versionName");
        public static string CurrentBuild => (string)Device.Manifest.Attribute(Device.A + "versionCode");
    }

    public static class MainThread { public static void BeginInvokeOnMainThread(Action action) => action(); }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser { public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) { Device.Show("browser: " + uri); return Task.CompletedTask; } }
}
