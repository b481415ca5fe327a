/*
 * Resets the locally stored PIN to "0000" once the user types a member ID that matches the one
 * saved under "MemberDetails" in the "User_Info" preferences. No network request is made. The
 * match ignores case and surrounding spaces, and accepts either the whole saved ID or its part
 * before the first hyphen. Hardware back is disabled, so the user leaves through the back image,
 * which reopens PasscodeSignInActivity, or through the success alert's OK button. OnStart and
 * OnStop adjust a counter shared through CustomBaseActivity.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Security;
using Javax.Crypto;
using Android.Util;
using Android.Security.Keystore;
using Javax.Crypto.Spec;
using Java.Math;
using Java.Security.Spec;
using Android.Views.InputMethods;
using System.Timers;
using IxteRel.Helper;
using Android.Content.PM;
using Newtonsoft.Json;

namespace IxteRel
{
    [Activity(Label = "PasscodeForgotActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class PasscodeForgotActivity : CustomBaseActivity
    {
        EditText etMemberID;
        Button btnVerifyButton;

        ImageView ivBack;

        /// <summary>
        /// The field initializer runs at construction and uses the application context rather than
        /// this activity.
        /// </summary>
        ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

        Dictionary<string, string> memberDetails;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityForgotPassCode);

            etMemberID = FindViewById<EditText>(Resource.Id.etMemberId);

            btnVerifyButton = FindViewById<Button>(Resource.Id.btnVerifyButton);

            btnVerifyButton.Click += btnSignPasscode_Click;

            ivBack = FindViewById<ImageView>(Resource.Id.ivBack);


            // Finish does not stop the rest of the delegate, so the sign-in screen is still
            // started.
            ivBack.Click += delegate
            {
                this.Finish();

                Intent backToPasscode = new Intent(this, typeof(PasscodeSignInActivity));

                StartActivity(backToPasscode);
            };

        }

        void tvForgotPasscode_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(PasscodeForgotActivity));

            StartActivity(intent);

            this.Finish();
        }

        void btnSignPasscode_Click(object sender, EventArgs e)
        {
            // Requires "MemberDetails" to hold a JSON object with a "MemberID" key. An empty
            // string deserializes to null and the lookup below throws, and nothing in this handler
            // catches it.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", String.Empty));
            var memberID = memberDetails["MemberID"];
            string[] memberIdParts = memberID.Split('-');
            // For a saved ID "ABC123-01", both " abc123-01 " (whole ID) and "abc123" (first part)
            // are accepted.
            if (memberID.Trim().ToLower().Equals(etMemberID.Text.Trim().ToLower()) || memberIdParts[0].Trim().ToLower().Equals(etMemberID.Text.Trim().ToLower()))
            {
                var prefEditor = prefs.Edit();

                // Also marks a passcode as set, so a stored PIN exists even if none did before.
                prefEditor.PutString("IsPasscodeSet", "True");
                prefEditor.PutString("Passcode", "0000");
                prefEditor.Apply();

                // This alert's OK button finishes the screen.
                this.ShowSuccessAlert("", "Your PIN has been reset to 0000, Please change once it is used.");
            }
            else
            {
                this.ShowAlert("Error!", "Please input a valid MemberID");
            }
        }

        /// <summary>
        /// Hides and then dismisses the given dialog, which must not be null.
        /// </summary>
        static void StopProgress(ProgressDialog progressDialog)
        {

            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void ShowAlert(string title, string alertMsg)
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
            catch (System.Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// Same as ShowAlert, except that OK closes this screen.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);

                alert.SetButton("OK", (s, ev) =>
                {
                    this.Finish();
                });
                alert.Show();
            }
            catch (System.Exception)
            {
                // If the success alert could not be shown, an error alert is tried instead, and
                // that one swallows its own failures.
                this.ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Left empty so the hardware back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        protected override void OnStop()
        {
            // Decrements the counter here and increments it in OnStart, which keeps the shared
            // count balanced across this screen's start and stop.
            CustomBaseActivity.s_activitycounter = CustomBaseActivity.s_activitycounter - 1;
            base.OnStop();
        }

        protected override void OnStart()
        {
            CustomBaseActivity.s_activitycounter = CustomBaseActivity.s_activitycounter + 1;
            base.OnStart();
        }

        protected override void OnResume()
        {
            // The flag is cleared before base.OnResume runs.
            if (CustomBaseActivity.m_isAppWentToBg)
            {
                CustomBaseActivity.m_isAppWentToBg = false;
            }
            base.OnResume();
        }
    }
}
