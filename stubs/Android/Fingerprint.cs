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
        public string Title { get; }
        public string Reason { get; }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public enum FingerprintAuthenticationResultStatus { Unknown, Succeeded, Failed }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }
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
        // Stand-in only: whether a finger is enrolled, and the user's answer to the shown prompt.
        public static bool Enrolled = true;
        public const bool ScreenLock = true;
        static TaskCompletionSource<FingerprintAuthenticationResult> prompt;

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Enrolled || allowAlternativeAuthentication && ScreenLock);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
        {
            prompt = new TaskCompletionSource<FingerprintAuthenticationResult>();
            Device.Show($"fingerprint: {authRequestConfig.Title} - {authRequestConfig.Reason}");
            return prompt.Task;
        }

        public static void Answer(bool ok)
        {
            var p = prompt;
            prompt = null;
            p?.SetResult(new FingerprintAuthenticationResult { Status = ok ? FingerprintAuthenticationResultStatus.Succeeded : FingerprintAuthenticationResultStatus.Failed, ErrorMessage = ok ? null : "Fingerprint not recognized" });
        }
    }
}
