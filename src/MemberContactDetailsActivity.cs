/*
 * Shows the member's stored contact details as read-only fields, then unlocks them for editing
 * when the Edit label is tapped. The details come from the "MemberDetails" JSON in the shared
 * "User_Info" preferences. Saving validates the fields and copies them into the same dictionary,
 * which is posted to the profile service. On success the dictionary is written back to preferences
 * and the screen closes. An Unauthorized reply clears the stored login and returns to
 * HomeActivity. Like the landing screen, it gates on accepted terms and counts itself in the
 * shared started-screen counter.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Runtime;
using Android.Graphics;
using IxteRel.Helper;
using System.Net.Http;
using System.Text;
using System;
using static Android.Widget.SeekBar;
using Android.Text;


namespace IxteRel
{
    [Activity(Label = "MemberContactDetailsActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
            Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MemberContactDetailsActivity : CustomBaseActivity, StateListDialog.StateListDialogListener
    {
        EditText etemail;
        EditText etNewemail;
        EditText etConfirmemail;
        EditText etStreetAddress1;
        EditText etStreetAddress2;
        EditText etCity;
        TextView etState;
        EditText etPostalCode;
        EditText etPhone;
        EditText etMobile;
        Button btnSaveContact;
        TextView tvEdit;
        ImageView ivBack;
        /// <summary>
        /// Serves both as the source of the displayed values and as the request body. A failed save
        /// leaves edited values in memory, but preferences change only after the server reports
        /// success.
        /// </summary>
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.MemberContactDetailsLayout);

            ISharedPreferences preferences = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(preferences.GetString("MemberDetails",""));

            ivBack = FindViewById<ImageView>(Resource.Id.ivBack);
            tvEdit = FindViewById<TextView>(Resource.Id.tvEdit);
            etemail = FindViewById<EditText>(Resource.Id.etEmail);
            // The current email is never made editable, including in EnableControlForEdit. A
            // change goes through the new and confirm fields instead.
            etemail.FocusableInTouchMode = false;
            etNewemail = FindViewById<EditText>(Resource.Id.etNewEmail);
            etConfirmemail = FindViewById<EditText>(Resource.Id.etConfirmEmail);
            etStreetAddress2 = FindViewById<EditText>(Resource.Id.etStreetAddress2);
            etStreetAddress2.FocusableInTouchMode = false;
            etStreetAddress1 = FindViewById<EditText>(Resource.Id.etStreetAddress1);
            etStreetAddress1.FocusableInTouchMode = false;
            etCity = FindViewById<EditText>(Resource.Id.etCity);
            etCity.FocusableInTouchMode = false;
            etState = FindViewById<TextView>(Resource.Id.etState);
            // The Focusable flag doubles as the edit-mode marker that the click handler below
            // checks before opening the picker.
            etState.Focusable = false;
            etPostalCode = FindViewById<EditText>(Resource.Id.etPostalCode);
            etPostalCode.FocusableInTouchMode = false;
            etPhone = FindViewById<EditText>(Resource.Id.etPhone);
            etPhone.FocusableInTouchMode = false;
            etMobile = FindViewById<EditText>(Resource.Id.etMobile);
            etMobile.FocusableInTouchMode = false;
            btnSaveContact = FindViewById<Button>(Resource.Id.btnSaveContactInfo);
            // Hidden until EnableControlForEdit runs, so nothing can be saved in read-only mode.
            btnSaveContact.Visibility = ViewStates.Invisible;



            // Every key read there must exist in the stored dictionary, or the indexer throws
            // KeyNotFoundException.
            AssignvaluesToControls();

            ivBack.Click += (sender, e) => 
            {
                Finish();
            };

            tvEdit.Click += (sender, e) => 
            {
                EnableControlForEdit();
            };

            // The picker is only offered in edit mode. The chosen state returns through
            // onFinishEditDialog, which this class implements for StateListDialogListener.
            etState.Click += (sender, e) =>
            {
                if (etState.Focusable)
                {
                    var trans = FragmentManager.BeginTransaction();
                    var dialog = new StateListDialog();
                    dialog.Show(trans, null);
                }
            };

            // Checks run in this order: mandatory fields, the email pair, phone, then mobile. The
            // first failure shows one alert and stops before any network call.
            btnSaveContact.Click += async(sender, e) =>
            {
                if (validateMandatoryFields())
                {
                    // If either email box has visible text, both must be valid and identical.
                    // Otherwise both are blank, but they must still match exactly. For example, "
                    // " against "" is reported as a mismatch.
                    if (!string.IsNullOrWhiteSpace(etNewemail.Text) || !string.IsNullOrWhiteSpace(etConfirmemail.Text))
                    {
                        if (!Validator.IsValidEmail(etNewemail.Text) || !Validator.IsValidEmail(etConfirmemail.Text))
                        {
                            ShowAlert("Warning!", "Please enter valid email address.");
                            return;
                        }

                        if (etNewemail.Text != etConfirmemail.Text)
                        {
                            ShowAlert("Warning!", "The email address entered does not match. ");
                            return;
                        }
                    }
                    else if (etNewemail.Text != etConfirmemail.Text)
                    {
                        ShowAlert("Warning!", "The email address entered does not match. ");
                        return;
                    }

                    if (!Validator.IsValidPhoneNumber(etPhone.Text))
                    {
                        ShowAlert("Warning!", "Invalid Phone Number!");
                        return;
                    }

                    // Mobile is optional and is validated only when something was typed. Phone is
                    // required.
                    if (etMobile.Text.Length > 0 && !Validator.IsValidPhoneNumber(etMobile.Text))
                    {
                        ShowAlert("Warning!", "Invalid Mobile Number!");
                        return;
                    }

                    // Each path out of the try, including the catch, dismisses this dialog through
                    // StopProgress.
                    ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating contact details..", true);
                    try
                    {
                        AssignValuesToDictionary();

                        // Posts the whole dictionary, so keys loaded from preferences travel along
                        // with the edited ones.
                        HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(memberDetails, "https://view.example/simplicityapi/api/MemberAccountSettings/ProfileDetails");

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // If the body parses to null, the progress dialog is dismissed and no
                            // alert is shown.
                            var accountDetailsDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                            StopProgress(progressDialog);

                            if (accountDetailsDictionary != null)
                            {
                                // The comparison ignores case, so "true" and "TRUE" both count as
                                // success. A reply without a Success key throws and ends in the
                                // catch below.
                                if (accountDetailsDictionary["Success"].Equals("True", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    // Preferences are only rewritten after the server confirms the
                                    // update.
                                    updateMemberDetails();
                                    ShowSuccessAlert("Success!", "Your contact information has been updated.");

                                }
                                else
                                {
                                    ShowAlert("Failed!", "System Error, please contact our customer care team.");
                                }
                            }
                        }

                        else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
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
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }

                }
            };

            // Same terms gate as the landing screen, and OnActivityResult below handles the
            // cancelled case the same way.
            if (!preferences.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsconditions = new Intent(this, typeof(TermsConditionActivity));
                termsconditions.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsconditions, 0);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        private bool validateMandatoryFields()
        {
            if (string.IsNullOrWhiteSpace(etStreetAddress1.Text))
            {
                ShowAlert("Error", "Address line 1 field cannot be blank");
                return false;
            }
            if (string.IsNullOrWhiteSpace(etCity.Text))
            {
                ShowAlert("Error", "City field cannot be blank");
                return false;
            }
            if (string.IsNullOrWhiteSpace(etState.Text))
            {
                ShowAlert("Error", "State field cannot be blank");
                return false;
            }
            if (string.IsNullOrWhiteSpace(etPostalCode.Text))
            {
                ShowAlert("Error", "ZIP field cannot be blank");
                return false;
            }

            if (!Validator.IsValidZip(etPostalCode.Text))
            {
                ShowAlert("Error", "Invalid Zip.");
                return false;
            }
            if (string.IsNullOrWhiteSpace(etPhone.Text))
            {
                ShowAlert("Error", "Phone number field cannot be blank");
                return false;
            }
            return true;
        }

        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var dialog = new AlertDialog.Builder(this).Create();
                dialog.SetTitle(title);
                dialog.SetMessage(alertMsg);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.SetButton("OK", (s, ev) =>
                {
                    return;
                });
                dialog.Show();
            }catch(Exception ex)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }

        }

        /// <summary>
        /// Tapping OK closes the screen. If the dialog cannot be shown, it falls back to the
        /// generic network alert.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                var dialog = new AlertDialog.Builder(this).Create();
                dialog.SetTitle(title);
                dialog.SetMessage(alertMsg);
                dialog.SetCanceledOnTouchOutside(false);
                dialog.SetButton("OK", (s, ev) =>
                {
                    Finish();
                });
                dialog.Show();
            }
            catch (Exception ex)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }

        }

        private void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void AssignValuesToDictionary()
        {
            memberDetails["emailaddress"] = etemail.Text;
            // A blank new email is sent as null, so only a real change carries a value.
            memberDetails["newEmailaddress"] = string.IsNullOrWhiteSpace(etNewemail.Text) ? null : etNewemail.Text;
            memberDetails["Addressline1"] = etStreetAddress1.Text; 
            memberDetails["Addressline2"] = etStreetAddress2.Text;
            memberDetails["City"] = etCity.Text;
            // Keeps only the first two characters, so the state text needs at least two. For
            // example, "TX" stays "TX".
            memberDetails["State"] = etState.Text.Substring(0, 2);
            memberDetails["Zip"] = etPostalCode.Text;
            memberDetails["phoneNumber"] = etPhone.Text;
            memberDetails["mobileNumber"] = etMobile.Text;
        }

        private void updateMemberDetails()
        {
            ISharedPreferences preferences = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // After success, the confirmed new email replaces the stored one. A blank new email
            // keeps the old address.
            memberDetails["emailaddress"] = string.IsNullOrWhiteSpace(etNewemail.Text) ? memberDetails["emailaddress"] : etNewemail.Text;
           
            ISharedPreferencesEditor editor = preferences.Edit();
            editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
            editor.Apply();
        }

        /// <summary>
        /// There is no way back to read-only except leaving the screen.
        /// </summary>
        private void EnableControlForEdit()
        {
            etNewemail.Visibility = ViewStates.Visible;
            etConfirmemail.Visibility = ViewStates.Visible;
            etStreetAddress1.FocusableInTouchMode = true;
            etStreetAddress2.FocusableInTouchMode = true;
            etCity.FocusableInTouchMode = true;
            etState.Focusable = true;
            etPostalCode.FocusableInTouchMode = true;
            etPhone.FocusableInTouchMode = true;
            etMobile.FocusableInTouchMode = true;
            btnSaveContact.Visibility = ViewStates.Visible;
        }

        private void AssignvaluesToControls()
        {
            etemail.Text = memberDetails["emailaddress"];
            etStreetAddress1.Text = memberDetails["Addressline1"];
            etStreetAddress2.Text = memberDetails["Addressline2"];
            etCity.Text = memberDetails["City"];
            etState.Text = memberDetails["State"];
            etPostalCode.Text = memberDetails["Zip"];
            etPhone.Text = memberDetails["phoneNumber"];
            etMobile.Text = memberDetails["mobileNumber"];
        }

        /// <summary>
        /// Called by the state picker with the selected entry, which is trimmed to its first two
        /// characters to match what AssignValuesToDictionary sends.
        /// </summary>
        public void onFinishEditDialog(string selectedState)
        {
            etState.Text = selectedState.Substring(0, 2);
        }

        /// <summary>
        /// Back is swallowed, so ivBack is the only way out of this screen besides the save and
        /// login paths.
        /// </summary>
        public override void OnBackPressed()
        {
            // Do nothing.
        }

        /// <summary>
        /// Only decrements the shared counter; this screen does not itself set the background flag.
        /// </summary>
        protected override void OnStop()
        {
            CustomBaseActivity.s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            CustomBaseActivity.s_activitycounter++;
            base.OnStart();
        }

        protected override void OnResume()
        {
            // The flag is inherited shared state. Clearing it after starting the sign-in screen
            // prevents a second prompt on the next resume.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(intent);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }

        /// <summary>
        /// Navigation is requested first, then the stored login, member details and auth token are
        /// cleared. Unlike the landing screen's logout, TermsConditionsAccepted is left as it is.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
            Finish();

            ISharedPreferencesEditor editor = prefs.Edit();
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
