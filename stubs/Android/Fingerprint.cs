// Stand-in for Plugin.Fingerprint on net10.0: the prompt is shown on the phone's screen and waits for the user's finger.
using System;
using System.Threading.Tasks;
using Android;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration(string title, string reason)
    {
        public readonly string Title = title, Reason = reason;
        public bool AllowAlternativeAuthentication;
    }

    public class FingerprintAuthenticationResult { public bool Authenticated; }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static readonly FingerprintSensor Current = new();
        public static void SetCurrentActivityResolver(Func<Android.App.Activity> resolver) { }
    }

    // The phone has a screen lock; the phone's user says whether a finger is enrolled and answers the prompt.
    public class FingerprintSensor
    {
        public static bool Enrolled = true;
        static TaskCompletionSource<FingerprintAuthenticationResult> prompt;
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication) => Task.FromResult(Enrolled || allowAlternativeAuthentication);
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            prompt = new();
            Device.Show($"fingerprint: {config.Title} - {config.Reason}");
            return prompt.Task;
        }
        public static void Answer(bool ok) => prompt?.TrySetResult(new() { Authenticated = ok });
    }
}
