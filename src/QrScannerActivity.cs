using Android.App;
using Android.Content;
using Android.Hardware;
using Android.OS;
using Android.Views;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace BrivaVel
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme1")]
    public class QrScannerActivity : Activity, Camera.IPreviewCallback
    {
        private Camera camera;
        private Camera.Size size;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.qr_scanner);
            camera = Camera.Open();
            size = camera.GetParameters().PreviewSize;
            camera.SetPreviewDisplay(FindViewById<SurfaceView>(Resource.Id.qr_surface).Holder);
            camera.SetPreviewCallback(this);
            camera.StartPreview();
        }

        public void OnPreviewFrame(byte[] data, Camera camera)
        {
            var frame = new PlanarYUVLuminanceSource(data, size.Width, size.Height, 0, 0, size.Width, size.Height, false);
            var text = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(frame)))?.Text;
            if (text != null)
            {
                SetResult(Android.App.Result.Ok, new Intent().PutExtra("scaneddata", text));
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            camera.StopPreview();
            camera.Release();
            base.OnDestroy();
        }
    }
}
