/*
 * Starts a no-action-bar activity that only shows the AlertCustomLayout layout and is not the
 * launcher.
 */
using Android.App;
using Android.OS;

namespace IxteRel.Activities
{
    [Activity(Theme = "@android:style/Theme.Holo.Light.NoActionBar", Label = "TestActivity",MainLauncher = false)]
    public class TestActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AlertCustomLayout);
        }
    }
}
