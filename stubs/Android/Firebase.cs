// Stand-in for Firebase Cloud Messaging on net10.0: the device's token is made once and kept in its data folder.
using System;
using System.IO;
using Android;

namespace Firebase.Messaging
{
    public class FirebaseMessaging
    {
        public static readonly FirebaseMessaging Instance = new();

        public Android.Gms.Tasks.Task GetToken()
        {
            var file = Device.Data("firebase-token");
            if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return new(new Java.Lang.String(File.ReadAllText(file)), null);
        }
    }
}
