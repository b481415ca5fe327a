using Android.App;

namespace IxteRel
{
    /// <summary>
    /// Base of the app's screens. Subclasses count themselves in s_activitycounter in OnStart and
    /// OnStop; when no screen is left started and the sign-in screen is not visible, the app has
    /// gone to the background and the next OnResume asks for the PIN again.
    /// </summary>
    public class CustomBaseActivity : Activity
    {
        public static int s_activitycounter = 0;
        public static bool m_isAppWentToBg = false;
        public static bool s_mainactivityvisible = false;

        /// <summary>Subclasses call base.OnStop() after their decrement, so the check runs here.</summary>
        protected override void OnStop()
        {
            base.OnStop();
            if (!s_mainactivityvisible && s_activitycounter < 1)
            {
                m_isAppWentToBg = true;
            }
        }
    }
}
