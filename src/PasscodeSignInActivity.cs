/*
 * Locks the app behind the passcode saved under "Passcode" in the "User_Info" preferences. A
 * correct entry sets "IsAppInBackground" to "False" and finishes, which reveals the screen that
 * launched the lock. A wrong entry shows an alert and keeps the user here. Back is ignored, so the
 * only ways out are the right passcode or the forgot-passcode link. Start and stop move the shared
 * activity counter kept by the base class.
 */
namespace IxteRel
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using System;

    [Activity(Label = "Passcode SignIn", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
              Theme = "@android:style/Theme.Holo.Light.NoActionBar",
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PasscodeSignInActivity : CustomBaseActivity
    {
        private EditText etPasscodeSign;
        private Button btnSignPasscode;
        private TextView tvForgotPasscode;
        /// <summary>
        /// Opened from the application context when the object is built, so it is ready before
        /// OnCreate runs; it is the same store the other screens read and write.
        /// </summary>
        private ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
       
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            // Create your application here
            SetContentView(Resource.Layout.PasscodeSignIn);

            etPasscodeSign = FindViewById<EditText>(Resource.Id.etPasscodeSign);
            btnSignPasscode = FindViewById<Button>(Resource.Id.btnSignPasscode);
            tvForgotPasscode = FindViewById<TextView>(Resource.Id.tvForgotPasscode);

            tvForgotPasscode.Click += tvForgotPasscode_Click;
            btnSignPasscode.Click += btnSignPasscode_Click;
        }

        private void tvForgotPasscode_Click(object sender, EventArgs e)
        {
            Intent forgotPasscodeIntent = new Intent(this, typeof(PasscodeForgotActivity));
            StartActivity(forgotPasscodeIntent);
            // Finishing here keeps the lock screen off the back stack once the forgot-passcode
            // flow takes over.
            Finish();
        }

        void btnSignPasscode_Click(object sender, EventArgs e)
        {
            // Exact, case-sensitive match against the stored value. If nothing is stored, the
            // default is an empty string, so an empty entry then matches. Stored "1234" with typed
            // "1234 " fails.
            if (prefs.GetString("Passcode", "").Equals(etPasscodeSign.Text))
            {
                ISharedPreferencesEditor edit = prefs.Edit();
                
                edit.PutString("IsAppInBackground", "False");
                // Apply updates the in-memory preferences at once and writes to disk in the
                // background, so the next screen that reads the flag sees the new value.
                edit.Apply();
               this.Finish();
            }
            else
            {
                ShowAlert("Error!", "Wrong PIN !");
            }
        }

        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                // The OK handler is empty: pressing it only closes the dialog, leaving the user on
                // the lock screen to try again.
                alert.SetButton("OK", (s, ev) =>
                {
                });
                alert.Show();
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }


        public override void OnBackPressed()
        {

        }

        protected override void OnStop()
        {

            s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            s_activitycounter++;
            base.OnStart();
        }

        protected override void OnResume()
        {
            // Only clears the flag; unlike the other screens, this one does not launch a lock
            // screen on top of itself.
            if (m_isAppWentToBg)
            {
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
      }
}
