/*
 * Replaces the password held in the stored member details with one the member chooses. OnCreate
 * loads the details from the "User_Info" preferences, pre-fills the temporary-password field from
 * their "Password" value, and wires the update button. A tap runs IsValidForm, then posts the
 * typed temporary password, the AES-encrypted new password and the member's name and email. A
 * successful reply stores the new password and opens LandingActivity. A 401 reply clears the
 * session through NavigateToLoginScreen, and the back key asks for confirmation before leaving.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using IxteRel.Helper;
using Newtonsoft.Json;
using static Android.Manifest;
using Android.Content.PM;

namespace IxteRel
{
    [Activity(Label = "MemberTempPasswordActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MemberTempPasswordActivity : CustomBaseActivity
    {
        private Dictionary<string, string> memberDetails;
        /// <summary>
        /// First holds the request body for one tap, then holds the parsed reply.
        /// </summary>
        private Dictionary<string, string> changePassword;

        //Fields
        EditText etTempPassword;
        EditText etNewPassword;
        EditText etConfirmPassword;
        Button btnUpdatePWD;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Create your application here
            SetContentView(Resource.Layout.MemberTempInfo);
            var pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // MemberDetails must be a JSON object with userName, emailaddress, FirstName, LastName
            // and Password; the indexer throws KeyNotFoundException for any missing key.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", ""));

          //Controls initilisation
            etTempPassword = FindViewById<EditText>(Resource.Id.edtTempPassword);
            etNewPassword = FindViewById<EditText>(Resource.Id.edtNewPassword);
            etConfirmPassword = FindViewById<EditText>(Resource.Id.edtConfirmpwd);

            // Passing null with Normal gives each password field the default typeface in normal
            // style.
            etTempPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            etNewPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            etConfirmPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            btnUpdatePWD = FindViewById<Button>(Resource.Id.btnSubmit);
            // The temporary password is pre-filled from memberDetails["Password"], so the member
            // normally only enters and confirms the new one.
            AssignValuetoControl();
            btnUpdatePWD.Click += async delegate
            {
              // Nothing is sent unless IsValidForm passes. The encryptor, a new IV and the derived
              // key are prepared on every tap before the progress dialog opens.
              if (IsValidForm())
              {
                  AESEcryptor encryptor = new AESEcryptor();
                  string initVector = AESEcryptor.GenerateRandomIV(16);
                  string secretKey = AESEcryptor.getHashSha256("YOUR_ENCRYPTION_KEY", 31);
                  Android.App.ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, "Please wait...", "Updating password.", true);
                  try
                  {
                    // A fresh dictionary on each tap means Add never meets a key that is already
                    // there.
                    changePassword = new Dictionary<string, string>();
                    changePassword.Add("CurrentPassword", etTempPassword.Text);
                 
                    changePassword.Add("NewPassword", encryptor.encrypt(etNewPassword.Text, secretKey, initVector));
                    changePassword.Add("userName", memberDetails["userName"]);
                    changePassword.Add("emailaddress", memberDetails["emailaddress"]);
                    changePassword.Add("FirstName", memberDetails["FirstName"]);
                    changePassword.Add("LastName", memberDetails["LastName"]);
                    var response = await ServicePostDetails.ServiceSecurePostAPIData(changePassword, "https://view.example/simplicityapi/api/MemberAccountSettings/ChangePasswordAction");
                    string jsonResponse = string.Empty;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                      // The reply is read as a flat string-to-string JSON object.
                      jsonResponse = response.Content.ReadAsStringAsync().Result;
                      changePassword = new Dictionary<string, string>();
                      changePassword = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonResponse);

                      if (changePassword != null)
                      {
                        // "Success" is compared ignoring case. A reply without the key throws and
                        // ends in the catch below with the network error.
                        if (changePassword["Success"].Equals("True", System.StringComparison.OrdinalIgnoreCase))
                        {
                          StopProgress(progressDialog);
                          // The new password replaces the temporary one in memberDetails, the
                          // separate top-level "Password" preference is emptied, and MemberDetails
                          // is rewritten. Apply updates the preferences in memory before
                          // LandingActivity starts.
                          memberDetails["Password"] = etNewPassword.Text;
                          var editor = pref.Edit();
                          editor.PutString("Password", string.Empty);
                          editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                          editor.Apply();
                          Intent intent = new Intent(this, typeof(LandingActivity));
                          this.StartActivity(intent);
                          Finish();
                        }
                        else
                        {
                          StopProgress(progressDialog);
                          // A reply that is not successful is shown as a wrong temporary password,
                          // and the member stays on the form to try again.
                          ShowAlert("Failed!", "Provided temporary password not correct.");
                        }
                      }
                      else
                      {
                        // A body of JSON null parses to a null dictionary and is reported as a
                        // network error.
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                      }
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                      StopProgress(progressDialog);
                      // A 401 clears the stored session and moves to HomeActivity.
                      NavigateToLoginScreen();
                    }
                    else
                    {
                      StopProgress(progressDialog);
                      ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }
                  }
                  catch (Exception)
                  {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                  }
                }
            };
        }
        private void StopProgress(Android.App.ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// Returns false at the first failed check, after showing its alert. The order is:
        /// temporary password blank, temporary password format, new password format, confirm blank,
        /// confirm format, new different from confirm. The new password has no separate blank
        /// check; Validator.IsValidPassword alone decides it. For example, if new and confirm both
        /// pass the format check but differ by one character, only the last check fails.
        /// </summary>
        private bool IsValidForm()
        {
            if (string.IsNullOrEmpty(etTempPassword.Text))
            {
                ShowAlert("Warning!", "Temporary Password* can not be blank.");
                return false;
            }
            else if (!Validator.IsValidPassword(etTempPassword.Text))
            {
                ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                return false;
            }
            else if (!Validator.IsValidPassword(etNewPassword.Text))
            {
                ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                return false;
            }
            else if (string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                ShowAlert("Warning!", "Confirm Password* can not be blank.");
                return false;
            }
            else if (!Validator.IsValidPassword(etConfirmPassword.Text))
            {
                ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                return false;
            }
            else if (etNewPassword.Text != etConfirmPassword.Text)
            {
                ShowAlert("Warning!", "The password entered does not match.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Touching outside the dialog does not close it, and OK only dismisses it.
        /// </summary>
        void ShowAlert(string title, string alertMsg)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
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
        private void AssignValuetoControl()
        {
            // Any missing "Password" key throws here, during OnCreate.
            etTempPassword.Text = memberDetails["Password"];
        }

        /// <summary>
        /// Back asks first: Yes finishes this screen, and No only closes the dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
            alert.SetMessage("Do you want to exit?");
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton("Yes", (s, ev) =>
            {
                Finish();

            });
            alert.SetButton2("No", (s, ev) =>
            {

            });
            alert.Show();
        }
        protected override void OnStop()
        {
            // Each OnStop removes the one that OnStart added, keeping s_activitycounter balanced.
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
            // When m_isAppWentToBg is set, PasscodeSignInActivity opens first, and the flag is
            // cleared so it is asked once per return.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
        /// <summary>
        /// The next screen is started and this one finished before the session keys are emptied.
        /// Apply updates the in-memory preferences at once, so later reads see the cleared values.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var sharedPref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            this.StartActivity(intent);
            Finish();
            var editor = sharedPref.Edit();
            editor.PutString("IsAppInBackground", "False");
            editor.PutString("MemberDetails", string.Empty);
            editor.PutString("Username", string.Empty);
            editor.PutString("Password", string.Empty);
            editor.PutString("IsLogout", "True");
            editor.PutString("AuthToken", string.Empty);
            editor.Apply();
        }
    }
}
