/*
 * Shows the signed-in member's stored profile read-only and lets them change their password.
 * OnCreate loads the member details JSON from the "User_Info" preferences into memberDetails,
 * fills the fields from it, and wires the back icon, the Edit label and the save button. The save
 * button stays hidden until the Edit label is tapped. Saving checks the typed passwords against
 * memberDetails, fills _mProfileInformation with the new password encrypted, and posts it; on
 * success the new password is written back into the stored details. A 401 reply clears the stored
 * session and moves to HomeActivity, and unaccepted terms send the member to
 * TermsConditionActivity first.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Newtonsoft.Json;
using Android.Views;
using System.Net.Http;
using IxteRel.Helper;
using Android.Content.PM;
using Android.Runtime;

namespace IxteRel
{
    /// <summary>
    /// Listing ScreenSize and Orientation in ConfigurationChanges means the activity handles those
    /// changes itself and is not recreated, so typed text and memberDetails stay in place.
    /// </summary>
    [Activity(Label = "MemberInfromationActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MemberInfromationActivity : CustomBaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView(Resource.Layout.MyInfo);
            var pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // MemberDetails must hold a JSON object with the keys userName, FirstName, LastName,
            // MemberID, Groupnumber, Password and emailaddress, and InsuredRid when terms are
            // unaccepted; the dictionary indexer used below throws KeyNotFoundException for any
            // missing key.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", ""));


            ivBack = FindViewById<ImageView>(Resource.Id.ivProfileBack);
            tvEdit = FindViewById<TextView>(Resource.Id.tvEdit);
            //**** Controls initilisation
            etUserName = FindViewById<EditText>(Resource.Id.edtUserName);
            // The identity fields are made non-focusable so they cannot be edited;
            // EnableControlForEdit later makes only the current-password field focusable again.
            etUserName.Focusable = false;
            etFirstName = FindViewById<EditText>(Resource.Id.edtFirstName);
            etFirstName.Focusable = false;
            etLastName = FindViewById<EditText>(Resource.Id.edtLastName);
            etLastName.Focusable = false;
            etMemberId = FindViewById<EditText>(Resource.Id.edtMemberId);
            etMemberId.Focusable = false;
            etGrpNumber = FindViewById<EditText>(Resource.Id.edtGrpNumber);
            etGrpNumber.Focusable = false;
            etPassword = FindViewById<EditText>(Resource.Id.edtetPassword);
            etPassword.Focusable = false;
            // Passing null with Normal selects the default typeface in normal style for each of
            // the three password fields.
            etPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            etNewPassword = FindViewById<EditText>(Resource.Id.edtNewPassword);
            etNewPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            etConirmPassword = FindViewById<EditText>(Resource.Id.edtConfirmpwd);
            etConirmPassword.SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            btnSaveProfile = FindViewById<Button>(Resource.Id.btnSubmitProfile);
            // While the button is invisible, no save can start from the read-only view.
            btnSaveProfile.Visibility = Android.Views.ViewStates.Invisible;
            // This runs only after every field has been found, because it writes into them. It
            // also copies the stored password into the current-password field, which
            // EnableControlForEdit then clears.
            AssignvaluesToControls();
            // The back icon is the only way out besides a successful save, because OnBackPressed
            // is left empty.
            ivBack.Click += delegate
            {
                Finish();
            };

            tvEdit.Click += delegate
            {
                EnableControlForEdit();
            };
            // The checks run in this order, and the first one that fails shows an alert and stops:
            // current password not blank; current password valid and equal to the stored one; new
            // password different from the stored one; new and confirm both valid; new equal to
            // confirm. For example, if the member types the stored password both as current and as
            // new, the handler stops at the same-as-current check before any network call.
            btnSaveProfile.Click += async delegate
            {
                if (etPassword.Text == null || string.IsNullOrWhiteSpace(etPassword.Text))
                {
                    ShowAlert("Warning!", "Please enter your Current Password");
                    return;
                }
                // Activation keeps no password in the stored details; then the service alone checks the current one.
                else if (!Validator.IsValidPassword(etPassword.Text) || (memberDetails["Password"] != string.Empty && etPassword.Text != memberDetails["Password"]))
                {
                    ShowAlert("Warning!", "Invalid Password. ");
                    return;
                }
                if (etNewPassword.Text == memberDetails["Password"])
                {
                    ShowAlert("Error!", "New password is same as current password");
                    return;
                }
                // Both fields must pass Validator.IsValidPassword before they are compared, so two
                // invalid entries that differ get the format message, not the mismatch message.
                if (Validator.IsValidPassword(etNewPassword.Text) && Validator.IsValidPassword(etConirmPassword.Text))
                {
                    if (etNewPassword.Text != etConirmPassword.Text)
                    {
                        ShowAlert("Warning!", "The password entered does not match.");
                        return;
                    }
                }
                else
                {
                    ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                    return;
                }
                // The dialog opens only after validation passes. Every branch below, and the
                // exception handler, calls StopProgress before it shows an alert or leaves the
                // screen.
                Android.App.ProgressDialog progressDialog = Android.App.ProgressDialog.Show(this, "Please wait...", "Updating profile..", true);
                try
                {
                    //Send details to service

                    AssignValuesToDictionary();
                    // AssignValuesToDictionary runs just before the post, so the request carries
                    // whatever is in the fields at the moment of the tap.
                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(_mProfileInformation, "https://view.example/simplicityapi/api/MemberAccountSettings/ChangePasswordAction");
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The reply body is read as a flat string-to-string JSON object. Its
                        // "Success" value is compared ignoring case, so "true" and "TRUE" both
                        // count as success. A reply without that key throws and ends in the catch
                        // below.
                        Dictionary<string, string> dictDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                        StopProgress(progressDialog);
                        if (dictDetails != null)
                        {
                            if (dictDetails["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                            {
                                // The stored details are updated before the success alert appears;
                                // that alert's OK button finishes the screen.
                                updateMemberDetails();
                                ShowSuccessAlert("Success!", "Your password has been updated.");
                            }
                            else
                            {
                                ShowAlert("Failed!", "System Error, please contact our customer care team.");

                            }
                        }
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // A 401 means the service no longer accepts the session, so
                        // NavigateToLoginScreen clears the stored session and leaves for
                        // HomeActivity.
                        StopProgress(progressDialog);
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
                    // Any exception from the post, from reading the reply or from parsing it is
                    // shown as the same network error as a non-OK status.
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            };
            // This check runs after all handlers are wired. If the terms are unaccepted,
            // TermsConditionActivity starts for a result with request code 0 and the member's
            // InsuredRid as the "Insured" extra.
            if (!pref.GetBoolean("TermsConditionsAccepted", false))
            {
                var intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(intent, 0);
            }
        }
        /// <summary>
        /// The request code is not checked. Any canceled result closes this activity and those
        /// below it in the same task through FinishAffinity; any other result leaves the screen
        /// open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        //**** Member Information
        private void updateMemberDetails()
        {
            // Only memberDetails and the MemberDetails JSON change. Apply updates the preferences
            // in memory at once and writes them to disk in the background, so later reads of
            // MemberDetails see the new password.
            var sharedPref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails["Password"] = etNewPassword.Text;
            var editor = sharedPref.Edit();
            editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            editor.Apply();
        }
        /// <summary>
        /// Touching outside the dialog does not close it, and its OK button only dismisses it.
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
            catch (Exception Ex)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }
        /// <summary>
        /// This works like ShowAlert, except that OK finishes the screen. If the dialog cannot be
        /// shown, ShowAlert is tried with the network error text instead.
        /// </summary>
        void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (s, ev) =>
                {
                    Finish();
                });
                alert.Show();
            }
            catch (Exception Ex)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }
        /// <summary>
        /// Hide followed by Dismiss removes the dialog and releases its window.
        /// </summary>
        private void StopProgress(Android.App.ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// The indexer is used instead of Add, so repeated saves on the same screen overwrite the
        /// keys in the reused _mProfileInformation instead of throwing on duplicates. Each call
        /// generates a new IV and derives the key with AESEcryptor.getHashSha256. Only the new
        /// password is encrypted; the current password goes as typed. The name and email values
        /// come from memberDetails, not from the fields.
        /// </summary>
        private void AssignValuesToDictionary()
        {
            AESEcryptor encryptor = new AESEcryptor();
            string iv = AESEcryptor.GenerateRandomIV(16);
            string hashString = AESEcryptor.getHashSha256("YOUR_ENCRYPTION_KEY", 31);
            _mProfileInformation["NewPassword"] = encryptor.encrypt(etNewPassword.Text, hashString, iv);
            _mProfileInformation["CurrentPassword"] = etPassword.Text;
            _mProfileInformation["userName"] = memberDetails["userName"];
            _mProfileInformation["FirstName"] = memberDetails["FirstName"];
            _mProfileInformation["LastName"] = memberDetails["LastName"];
            _mProfileInformation["emailaddress"] = memberDetails["emailaddress"];
        }
        /// <summary>
        /// Clearing the current-password field makes the member type it again instead of reusing
        /// the prefilled stored value. The new, confirm and save controls become visible only here.
        /// </summary>
        private void EnableControlForEdit()
        {
            etPassword.Text = "";
            etPassword.Focusable = true;
            etPassword.FocusableInTouchMode = true;
            etPassword.Clickable = true;

            etNewPassword.Visibility = ViewStates.Visible;
            etConirmPassword.Visibility = ViewStates.Visible;

            btnSaveProfile.Visibility = ViewStates.Visible;
        }
        private void AssignvaluesToControls()
        {
            etUserName.Text = memberDetails["userName"];
            etLastName.Text = memberDetails["LastName"];
            etFirstName.Text = memberDetails["FirstName"];
            etMemberId.Text = memberDetails["MemberID"];
            etGrpNumber.Text = memberDetails["Groupnumber"];
            etPassword.Text = memberDetails["Password"];
        }
        /// <summary>
        /// This is left empty, so the hardware back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        protected override void OnStop()
        {
            // Each OnStop removes the one that OnStart added, so s_activitycounter stays balanced
            // over every start-stop cycle of this screen.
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
            // When m_isAppWentToBg is set, PasscodeSignInActivity opens on top before the resume.
            // The flag is cleared so the passcode is asked only once per return.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
        /// <summary>
        /// HomeActivity is started and this screen finished before the session keys are cleared.
        /// Apply updates the in-memory preferences at once, so later reads see MemberDetails,
        /// Username, Password and AuthToken empty and IsLogout as "True".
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
        /// <summary>
        /// The dictionary is created once per activity instance and reused by every save.
        /// </summary>
        Dictionary<string, string> _mProfileInformation = new Dictionary<string, string>();
        //**** Private fields 
        EditText etFirstName;
        EditText etLastName;
        EditText etMemberId;
        EditText etGrpNumber;
        EditText etUserName;
        EditText etPassword;
        EditText etNewPassword;
        EditText etConirmPassword;
        Button btnSaveProfile;
        /// <summary>
        /// Holds the parsed MemberDetails preference; the save checks read it, and
        /// updateMemberDetails changes its "Password" entry.
        /// </summary>
        Dictionary<string, string> memberDetails;
        TextView tvEdit;
        ImageView ivBack;
    }
}
