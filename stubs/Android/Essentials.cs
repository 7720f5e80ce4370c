// Stand-in for Xamarin.Essentials on net10.0 (the served 1.8.1 throws off-platform): preferences and secure storage in files under the phone's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    static class Store
    {
        static readonly object gate = new object();
        public static string Get(string name, string key, string defaultValue) { lock (gate) return Read(name).GetValueOrDefault(key, defaultValue); }
        public static bool Change(string name, Func<Dictionary<string, string>, bool> change)
        {
            lock (gate)
            {
                var values = Read(name);
                var changed = change(values);
                File.WriteAllText(Device.Data(name), JsonSerializer.Serialize(values));
                return changed;
            }
        }
        static Dictionary<string, string> Read(string name) => File.Exists(Device.Data(name)) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Device.Data(name))) : new Dictionary<string, string>();
    }

    public static class Preferences
    {
        public static string Get(string key, string defaultValue) => Store.Get("preferences.json", key, defaultValue);
        public static void Set(string key, string value) => Store.Change("preferences.json", v => { v[key] = value; return true; });
    }

    public static class SecureStorage
    {
        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get("securestorage.json", key, null));
        public static Task SetAsync(string key, string value) { Store.Change("securestorage.json", v => { v[key] = value; return true; }); return Task.CompletedTask; }
        public static bool Remove(string key) => Store.Change("securestorage.json", v => v.Remove(key));
    }

    public static class VersionTracking
    {
        public static void Track() { }
        public static string CurrentVersion => (string)Device.Manifest.Attribute(Device.A + "versionName");
        public static string CurrentBuild => (string)Device.Manifest.Attribute(Device.A + "versionCode");
    }

    public static class MainThread { public static void BeginInvokeOnMainThread(Action action) => action(); }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) { Device.Show("browser: " + uri); return Task.CompletedTask; }
    }
}
