using Android.App;
using Android.Support.V4.Widget;

namespace IxteRel.Helper
{
    /// <summary>
    /// Ties the toolbar's home button to the left drawer of the screens that have one.
    /// </summary>
    public class MyDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
    {
        public MyDrawerToggle(Activity host, DrawerLayout drawerLayout, int openedResource, int closedResource)
            : base(host, drawerLayout, openedResource, closedResource)
        {
        }
    }
}
