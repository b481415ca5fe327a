/*
 * Second registration screen: it takes the profile dictionary passed in as JSON by the previous
 * step, collects username, phone numbers, email and password, and posts the merged dictionary to
 * the registration endpoint. Submitting first needs a flag that turns true once the user has
 * opened the terms document fetched from the terms endpoint, then needs IsFormValidated and the
 * phone checks to pass. On success the same dictionary, now holding the credentials, is serialized
 * to the verification screen and this screen finishes. Going back serializes it to the profile
 * screen instead, so the details survive the round trip. A 401 from either call clears stored
 * login data and returns to the home screen.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using IxteRel.Helper;
using Android.Util;
using Newtonsoft.Json.Linq;



namespace IxteRel
{
    [Activity(Label = "Member Credential", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class RegMemberCredentialActivity : CustomBaseActivity
    {
        EditText etUserName;
        EditText etPhone;
        EditText etExtension;
        EditText etMobile;
        EditText etemail;
        EditText etConfirmemail;
        EditText etPassword;
        EditText etConirmPassword;
        TextView tvRegisterTNC;
        TextView tvRegisterTNC2;
        /// <summary>
        /// Set to false in OnCreate and to true only at the moment the terms viewer is launched
        /// with a non-null PDF URL. Nothing resets it, so one viewing unlocks registration for the
        /// life of this activity instance, but a recreated instance starts false again.
        /// </summary>
        bool didUserAcceptTermsConditions;



        ImageView tvCancel;
        Button btnRegister;

        /// <summary>
        /// The one data bag for the whole registration. It arrives from step one, gains the
        /// credential keys in AssignValuesToDictionary, and is serialized onward to verification or
        /// back to step one.
        /// </summary>
        Dictionary<String, String> registrationStepTwoDetails;
        /// <summary>
        /// Holds the parsed registration response; only its "Success" entry is read.
        /// </summary>
        Dictionary<String, String> registrationStatusDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.reg_profile_member_credential_layout);

            var regStepOneDetails = Intent.GetStringExtra("RegStepOneDetails");

            // The "RegStepOneDetails" extra must be a JSON object whose values are all strings, as
            // written by RegProfileInformationActivity before it starts this screen.
            registrationStepTwoDetails = JsonConvert.DeserializeObject<Dictionary<String, String>>(regStepOneDetails);
            didUserAcceptTermsConditions = false;
            etUserName = FindViewById<EditText>(Resource.Id.usernameTextView);
            etPhone = FindViewById<EditText>(Resource.Id.phoneTextView);
            etExtension = FindViewById<EditText>(Resource.Id.extensionTextView);
            etMobile = FindViewById<EditText>(Resource.Id.mobileTextView);
            etemail = FindViewById<EditText>(Resource.Id.emailTextView);
            etConfirmemail = FindViewById<EditText>(Resource.Id.etConfirmEmailTextView);
            etPassword = FindViewById<EditText>(Resource.Id.passwordTextView);
            etConirmPassword = FindViewById<EditText>(Resource.Id.confirmPasswordTextView);
            btnRegister = FindViewById<Button>(Resource.Id.regProceed);
            tvCancel = FindViewById<ImageView>(Resource.Id.tvCloseRegMemberCredentials);


            // Passing a null family with Normal style resets the password fields to the default
            // typeface, so they do not use the monospace font Android applies to password input
            // and match the other fields.
            etPassword.SetTypeface(null, TypefaceStyle.Normal);
            etConirmPassword.SetTypeface(null, TypefaceStyle.Normal);

            tvRegisterTNC2 = FindViewById<TextView>(Resource.Id.tNCErrorTextView2);
            // Html.FromHtml turns the <i> tags into italic spans for the TextView.
            tvRegisterTNC2.TextFormatted = Html.FromHtml("before registering your <i>Simplicity</i> Account.");

            tvRegisterTNC = FindViewById<TextView>(Resource.Id.tNCErrorTextView);
            tvRegisterTNC.Click += async (sender, e) =>
            {

                // The terms request names the document through FileName and sends Content empty.
                var termsRequest = new Dictionary<String, String>();
                termsRequest.Add("Content", "");
                termsRequest.Add("FileName", "Registration");
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);




                HttpResponseMessage response;
                try
                {
                    // Any exception from the call, such as a failed connection or timeout, is
                    // caught. The progress dialog is closed before the alert and the handler
                    // returns, so the flag stays unchanged.
                    response = await ServicePostDetails.ServiceSecurePostAPIData(termsRequest, "https://view.raldanor.com/simplicityapi/api/MemberAccountSettings/PaperlessTerms");
                }
                catch (Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
                    return;
                }
                // Only a 200 goes on to read the body. A 401 logs the user out, and every other
                // status shows the generic network message.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var termsDetails = JsonConvert.DeserializeObject<Dictionary<String, String>>(response.Content.ReadAsStringAsync().Result);
                    StopProgress(progressDialog);
                    // If the body deserializes to null, the dialog is already closed and no
                    // message follows.
                    if (termsDetails != null)
                    {
                        if (termsDetails["SuccessPaperlessPDFUrl"] != null)
                        {

                            Intent docViewer = new Intent(this, typeof(RegDocumentViewer));

                            docViewer.PutExtra("PDF_PATH", termsDetails["SuccessPaperlessPDFUrl"]);
                            // The flag is set when the viewer opens, not by a separate accept
                            // action, so opening the document counts as agreement for the Register
                            // check.
                            didUserAcceptTermsConditions = true;
                            this.StartActivity(docViewer);
                        }
                        else
                        {
                            ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
                        }
                    }

                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    StopProgress(progressDialog);
                    NavigateToLoginScreen();
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
                }

            };

            btnRegister.Click += async delegate (object sender, EventArgs e)
            {
                // The terms gate runs before any field validation, so an unopened terms document
                // always produces this message first, whatever the fields hold.
                if (!didUserAcceptTermsConditions)
                {
                    ShowAlert("", "Please view and agree to the E-Sign Terms and Conditions before registering your account.");
                    return;
                }

                if (IsFormValidated())
                {
                    // The phone number is required (IsFormValidated already rejects blank) and
                    // must pass Validator.IsValidPhoneNumber.
                    if (!Validator.IsValidPhoneNumber(etPhone.Text))
                    {
                        ShowAlert("Warning!", "Invalid Phone Number!");
                        return;
                    }

                    // Mobile is optional: an empty field skips the check, while any typed text,
                    // e.g. "12", must pass the same validator. The extension is never validated.
                    if (etMobile.Text.Length > 0 && !Validator.IsValidPhoneNumber(etMobile.Text))
                    {
                        ShowAlert("Warning!", "Invalid Mobile Number!");
                        return;
                    }


              

                    // The dialog and the dictionary update come only after every check has passed,
                    // so a rejected form leaves the dictionary as it arrived.
                    var progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing request..", true);
                    // The dictionary keeps these values even if the post then fails, so backing
                    // out to step one afterwards carries the typed credentials with it.
                    AssignValuesToDictionary();
                    HttpResponseMessage response;
                    try
                    {
                        // The whole dictionary, with the step-one keys plus the credentials
                        // written just above, is the request body.
                        response = await ServicePostDetails.ServiceSecurePostAPIData(registrationStepTwoDetails, "https://view.raldanor.com/simplicityapi/api/MemberDefault/IOSSubmitRegistrationDetails");
                    }
                    catch (Exception)
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
                        return;
                    }
                    var responseJson = string.Empty;



                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        responseJson = response.Content.ReadAsStringAsync().Result;
                        registrationStatusDetails = JsonConvert.DeserializeObject<Dictionary<String, String>>(responseJson);
                        StopProgress(progressDialog);
                        if (registrationStatusDetails != null)
                        {
                            // The comparison ignores case, so "true" or "TRUE" succeed. Any other
                            // value, e.g. "False", shows the system-error alert.
                            if (registrationStatusDetails["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                            {
                                StopProgress(progressDialog);

                                Intent MemberVerificationView = new Intent(this, typeof(RegMemberVerificationActivity));

                                // Verification receives the full dictionary, password included,
                                // under "RegistrationVerification".
                                MemberVerificationView.PutExtra("RegistrationVerification", JsonConvert.SerializeObject(registrationStepTwoDetails));
                              

                                MemberVerificationView.PutExtra("CallFrom", "Registration");
                                this.StartActivity(MemberVerificationView);
                                // Finishing removes this screen from the back stack, so leaving
                                // verification does not return to a form that was already
                                // submitted.
                                Finish();
                            }



                            else
                            {
                                StopProgress(progressDialog);
                                ShowAlert("Failed!", "System Error, please contact our customer care team.");

                            }
                        }

                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        StopProgress(progressDialog);
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
                    }

                }
            };


            tvCancel.Click += delegate (object sender, EventArgs e)
            {
                BackToRegistrationStepOne();
            };
        }

        /// <summary>
        /// Overwrites the credential keys on each call. Only the primary email and password are
        /// stored; the confirm fields serve validation alone. The stored text is the raw field
        /// text, because the trimming in IsFormValidated applies only to its checks.
        /// </summary>
        private void AssignValuesToDictionary()
        {
            registrationStepTwoDetails["userName"] = etUserName.Text;
            registrationStepTwoDetails["phoneNumber"] = etPhone.Text;
            registrationStepTwoDetails["extension"] = etExtension.Text;
            registrationStepTwoDetails["mobileNumber"] = etMobile.Text;
            registrationStepTwoDetails["emailaddress"] = etemail.Text;
            registrationStepTwoDetails["Password"] = etPassword.Text;
            registrationStepTwoDetails["RegisteredFrom"] = "App";
        }

        bool IsFormValidated()
        {
            if (string.IsNullOrEmpty(etUserName.Text.Trim()))
            {
                ShowAlert("Warning!", "Username* can not be blank.");
                return false;
            }
            if (string.IsNullOrEmpty(etPhone.Text.Trim()))
            {
                ShowAlert("Warning!", "Phone Number* can not be blank.");
                return false;
            }
            if (string.IsNullOrEmpty(etemail.Text.Trim()))
            {
                ShowAlert("Warning!", "Email* can not be blank.");
                return false;
            }
            if (!Validator.IsValidEmail(etemail.Text.Trim()))
            {
                ShowAlert("Warning!", "Please enter valid email address.");
                return false;
            }
            if (string.IsNullOrEmpty(etConfirmemail.Text.Trim()))
            {
                ShowAlert("Warning!", "Confirm Email* can not be blank.");
                return false;
            }
            if (!Validator.IsValidEmail(etConfirmemail.Text.Trim()))
            {
                ShowAlert("Warning!", "Please enter valid email address.");
                return false;
            }
            if (!etemail.Text.Trim().Equals(etConfirmemail.Text.Trim()))
            {
                ShowAlert("Warning!", "The email address entered does not match.");
                return false;
            }

            if (string.IsNullOrEmpty(etPassword.Text.Trim()))
            {
                ShowAlert("Warning!", "Password* can not be blank.");
                return false;
            }
            // Password strength is decided by Validator.IsValidPassword; the alert text only
            // describes it to the user.
            if (!Validator.IsValidPassword(etPassword.Text.Trim()))
            {
                ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                return false;
            }
            if (string.IsNullOrEmpty(etConirmPassword.Text.Trim()))
            {
                ShowAlert("Warning!", "Confirm Password* can not be blank.");
                return false;
            }
            // The confirm field passes the strength check before the match check, so a weak,
            // mismatched confirmation shows the strength message, not the mismatch message.
            if (!Validator.IsValidPassword(etConirmPassword.Text.Trim()))
            {
                ShowAlert("Warning!", "Password must be at least 8 characters and contain an uppercase, lowercase and special character.");
                return false;
            }
            if (!etPassword.Text.Trim().Equals(etConirmPassword.Text.Trim()))
            {
                ShowAlert("Warning!", "The password entered does not match.");
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Step one reads the "Registrationdetails" extra and indexes its address and name keys, so
        /// the dictionary sent back must still hold them.
        /// </summary>
        private void BackToRegistrationStepOne()
        {
            Intent proceedView = new Intent(this, typeof(RegProfileInformationActivity));

            String registrationDetails = JsonConvert.SerializeObject(registrationStepTwoDetails);

            proceedView.PutExtra("Registrationdetails", registrationDetails);
            this.StartActivity(proceedView);
            Finish();
        }

        /// <summary>
        /// Closes a progress dialog; both handlers call it on every exit path after showing one.
        /// </summary>
        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// The empty OK handler relies on AlertDialog closing itself when a button is tapped.
        /// Outside taps are ignored, so the user has to press OK or use back.
        /// </summary>
        private void ShowAlert(String title, String alertMsg)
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
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }

        }


        /// <summary>
        /// Back behaves like the close icon and returns to step one with the current dictionary
        /// instead of leaving registration.
        /// </summary>
        public override void OnBackPressed()
        {
            BackToRegistrationStepOne();
        }

        protected override void OnStop()
        {
            // Paired with the increment in OnStart, this keeps the static counter shared by
            // CustomBaseActivity screens equal to the number of them currently started.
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
            base.OnResume();
        }


        /// <summary>
        /// Starts the home screen and finishes this one, then blanks the stored session values in
        /// "User_Info". Apply writes in the background, so the cleared values may land just after
        /// HomeActivity has started. The flags are stored as the strings "True" and "False", not
        /// booleans.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            Intent login = new Intent(this, typeof(HomeActivity));

            this.StartActivity(login);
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
