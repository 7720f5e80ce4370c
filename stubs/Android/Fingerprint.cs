// Stand-in for Plugin.Fingerprint on net10.0: the prompt is shown on the phone's screen and waits for the user's finger.
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason) { Title = title; Reason = reason; }
        public readonly string Title, Reason;
        public bool AllowAlternativeAuthentication;
    }

    public class FingerprintAuthenticationResult { public bool Authenticated; public string Status, ErrorMessage; }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static FingerprintSensor Current { get; } = new FingerprintSensor();
        public static void SetCurrentActivityResolver(Func<Activity> resolver) { }
    }

    public class FingerprintSensor
    {
        // Stand-in only: whether a finger is enrolled (the phone has a screen lock), and the user's answer to the shown prompt.
        public static bool Enrolled = true;
        static TaskCompletionSource<FingerprintAuthenticationResult> prompt;
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication) => Task.FromResult(Enrolled || allowAlternativeAuthentication);
        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            prompt = new TaskCompletionSource<FingerprintAuthenticationResult>();
            Device.Show($"fingerprint: {config.Title} - {config.Reason}");
            return prompt.Task;
        }
        public static void Answer(bool ok) => prompt?.TrySetResult(new FingerprintAuthenticationResult { Authenticated = ok, Status = ok ? "Succeeded" : "Failed", ErrorMessage = ok ? null : "Not recognized" });
    }
}
