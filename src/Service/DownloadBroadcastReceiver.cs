/*
 * Opens a finished download in a viewer app when the system reports that the download the main
 * activity last started is complete.
 */
using Android.App;
using Android.Content;

namespace BrivaVel.Service
{
    public class DownloadBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var id = intent.GetLongExtra(DownloadManager.ExtraDownloadId, -1);
            // Completions of any other download are ignored; an intent without an id reads as -1.
            if (intent.Action != DownloadManager.ActionDownloadComplete || id != MainActivity.LastDownloadID)
            {
                return;
            }
            var dm = (DownloadManager)context.GetSystemService(Context.DownloadService);
            var view = new Intent(Intent.ActionView).SetDataAndType(dm.GetUriForDownloadedFile(id), dm.GetMimeTypeForDownloadedFile(id));
            context.StartActivity(view.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask));
        }
    }
}
