// Stand-in for Google's Material components on net10.0: only what the app calls.
namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : global::Android.Views.View { }
}
