// Stand-in for Google Play services (Base, Tasks) on net10.0: the phone has them, and a task is done when it is handed out.
namespace Android.Gms.Common
{
    public class ConnectionResult { public const int Success = 0; }

    public class GoogleApiAvailability
    {
        public static readonly GoogleApiAvailability Instance = new();
        public int IsGooglePlayServicesAvailable(Content.Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => errorCode != ConnectionResult.Success;
        public string GetErrorString(int errorCode) => "Google Play services error " + errorCode;
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener { void OnComplete(Task task); }

    public class Task(Java.Lang.Object result, Java.Lang.Exception exception)
    {
        public bool IsSuccessful => Exception == null;
        public Java.Lang.Object Result => result;
        public Java.Lang.Exception Exception => exception;
        public Task AddOnCompleteListener(IOnCompleteListener listener) { listener.OnComplete(this); return this; }
    }
}
