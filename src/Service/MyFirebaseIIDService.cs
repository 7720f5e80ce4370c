/*
 * Receives the result of a token task. On success it stores the result text under the push token
 * key that Helper appends to page addresses; on failure it shows a short toast with the error
 * message.
 */
using Android.App;
using Android.Gms.Tasks;
using Android.Widget;
using Xamarin.Essentials;

namespace BrivaVel.Service
{
    public class MyFirebaseIIDService : Java.Lang.Object, IOnCompleteListener
    {
        private readonly Activity activity;

        public MyFirebaseIIDService(Activity activity)
        {
            this.activity = activity;
        }

        public void OnComplete(Task task)
        {
            if (task.IsSuccessful)
            {
                Preferences.Set(Helper.PushTokenKey, task.Result.ToString());
            }
            else
            {
                Toast.MakeText(activity, "Push-registration-failed: " + task.Exception?.Message, ToastLength.Short).Show();
            }
        }
    }
}
