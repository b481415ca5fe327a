/*
 * Asks the user to enter and confirm a PIN and checks both fields. On success it stores the PIN in
 * the "User_Info" preferences and marks it as set. The stored member details then decide the next
 * screen: an active member in the forgot-password flow goes to the temporary-password screen, and
 * any other member goes to the landing screen. The back key is disabled, so submitting is the only
 * way on.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Text;

namespace IxteRel
{
	[Activity(Label = "SetAppPasscodeActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
	public class SetAppPasscodeActivity : CustomBaseActivity
	{
		EditText etSetpasscode, etConfirmPasscode;
		TextView txtAppPIN;
        Button btnSubmitButton;
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SetPasscodeLayout);

            etSetpasscode = FindViewById<EditText>(Resource.Id.etSetpasscode);
            etConfirmPasscode = FindViewById<EditText>(Resource.Id.etConfirmPasscode);
            txtAppPIN = FindViewById<TextView>(Resource.Id.txtAppPIN);

            var summary = "Please create an easy access PIN to allow for quick access to your <i>SIMPLICITY</i> account.";
            txtAppPIN.TextFormatted = Html.FromHtml(summary);

            btnSubmitButton = FindViewById<Button>(Resource.Id.btnSetPasscode);
            // All work happens in this handler when the button is pressed.
            btnSubmitButton.Click += btnSubmitButton_Click;
        }
        /// <summary>
        /// Member details are read only after validation passes. Both "IsActive" and
        /// "ForgotPassword" must be present, and both must equal "True" ignoring case, for the
        /// temporary-password route. For example, IsActive "true" with ForgotPassword "False" goes
        /// to the landing screen.
        /// </summary>
        void btnSubmitButton_Click(object sender, EventArgs e)
        {
            if(ValidateForm())
            {
                ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));

                ISharedPreferencesEditor editor = prefs.Edit();
                editor.PutString("IsPasscodeSet", "True");
                // Stores the trimmed text of the first field.
                editor.PutString("Passcode", etSetpasscode.Text.Trim());
                editor.Apply();

                if(memberDetails["IsActive"].Equals("True",StringComparison.OrdinalIgnoreCase) && memberDetails["ForgotPassword"].Equals("True", StringComparison.OrdinalIgnoreCase))
                {
                    var tempPasswordIntent = new Intent(this, typeof(MemberTempPasswordActivity));
                    this.StartActivity(tempPasswordIntent);
                    Finish();
                }
                else
                {
                    var landingIntent = new Intent(this, typeof(LandingActivity));
                    this.StartActivity(landingIntent);
                    Finish();
                }
            }
        }

        /// <summary>
        /// Checks in this order and stops at the first failure, each with its own alert: PIN empty,
        /// PIN shorter than four characters, confirmation empty, confirmation shorter than four,
        /// then a mismatch. Only a minimum length is checked, so "12345" typed twice passes, while
        /// "123" fails at the second step.
        /// </summary>
        private bool ValidateForm()
        {
            if (etSetpasscode.Text.Equals(string.Empty))
            {
                ShowAlert("Alert!", "Please provide PIN.");
                return false;
            }
            if (etSetpasscode.Text.Length < 4)
            {
                ShowAlert("Alert!", "Please provide four digit PIN.");
                return false;
            }
            if (etConfirmPasscode.Text.Equals(string.Empty))
            {
                ShowAlert("Alert!", "Please provide Confirm PIN.");
                return false;
            }
            if (etConfirmPasscode.Text.Length < 4)
            {
                ShowAlert("Alert!", "Please provide four digit Confirm PIN.");
                return false;
            }

            // Compares the untrimmed texts with ordinal string equality.
            if ((etSetpasscode.Text) != (etConfirmPasscode.Text))
            {
                ShowAlert("Alert!", "PIN does not match.");
                return false;
            }
            return true;
        }

        void ShowAlert(String title, String alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);

                alert.SetButton("OK", (s, ev) =>
                {

                });

                alert.Show();
            }
            catch
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }
        /// <summary>
        /// The hardware back key does nothing.
        /// </summary>
        public override void OnBackPressed()
        {

        }
        /// <summary>
        /// Paired with OnStart: the base-class counter goes up when this screen starts and down
        /// when it stops.
        /// </summary>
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
        /// <summary>
        /// Only clears the background flag; no PIN sign-in screen is opened over the screen that
        /// creates the PIN.
        /// </summary>
        protected override void OnResume()
        {
            if (m_isAppWentToBg)
            {
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
    }
}
