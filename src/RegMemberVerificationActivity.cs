/*
 * Lets a newly registered user confirm the account with an emailed passcode, change the email
 * address, or resend the confirmation email, using the registration details from the
 * "RegistrationVerification" extra. All three buttons share one pattern: show a progress dialog
 * and post through ServicePostDetails. An exception or unexpected status gives a network-error
 * alert, an OK reply is parsed into a string dictionary, and Unauthorized wipes the session and
 * returns to HomeActivity. After a confirmed passcode, the alert's OK stores the details as the
 * session and opens passcode setup if none exists. Extending Activity directly, it has none of the
 * counting or resume lock of the other screens.
 */
namespace IxteRel
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using Newtonsoft.Json;
    using IxteRel.Helper;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;

    [Activity(Label = "Member Verification",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class RegMemberVerificationActivity : Activity
    {
        #region Controls 
        private EditText etNewEmail;
        private EditText etPasscode;
        private Button btnVerifyPasscode;
        private Button btnUpdEmail;
        private Button btnResend;
        private TextView tvCancel,tvPhoneNumber;
        /// <summary>
        /// Parsed registration details. The handlers read "userName", "emailaddress", "FirstName",
        /// "LastName" and "RegisteredFrom" by key, so each must be present or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> registrationVerificationDetails;
        /// <summary>
        /// Reused across clicks: each verify writes its request fields into it, and an OK reply
        /// replaces it with the server's response dictionary.
        /// </summary>
        Dictionary<string, string> verifyPasscode = new Dictionary<string, string>();
        string callFrom = string.Empty;
        /// <summary>
        /// Holds the stored "IsPasscodeSet" value; an empty string is read as no passcode set yet.
        /// </summary>
        string IsPasscodeSet = string.Empty;
        TextView tvVerifyMsg;
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView(Resource.Layout.RegMemberVerification);

            var memberDetails = Intent.GetStringExtra("RegistrationVerification");
            callFrom = "Home";

            registrationVerificationDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(memberDetails);

            etNewEmail = FindViewById<EditText>(Resource.Id.etNewEmail);
            etPasscode = FindViewById<EditText>(Resource.Id.etPasscode);
            btnVerifyPasscode = FindViewById<Button>(Resource.Id.btnVerifyPasscode);
            btnUpdEmail = FindViewById<Button>(Resource.Id.btnUpdEmail);
            btnResend = FindViewById<Button>(Resource.Id.btnResend);
            tvCancel = FindViewById<TextView>(Resource.Id.tvCancel);
            // Pre-filled with the registered address, so the update button starts from the current
            // value.
            etNewEmail.Text = registrationVerificationDetails["emailaddress"];
            tvVerifyMsg = FindViewById<TextView>(Resource.Id.tvVerifyMsg);
            // FromHtml renders the i tag as italics.
            tvVerifyMsg.TextFormatted = Android.Text.Html.FromHtml("Thank you for registering with <i>SIMPLICITY</i>. A confirmation passcode has been sent to the email address you provided during your registration.");
            tvPhoneNumber = FindViewById<TextView>(Resource.Id.tvPhoneNumber);

            tvPhoneNumber.Click += delegate
            {
                // Opens the dialer only; no call is placed until the user places it.
                var uri = Android.Net.Uri.Parse("tel:1-800-555-0101");
                var intent = new Intent(Intent.ActionDial, uri);
                StartActivity(intent);
            };

            tvCancel.Click += delegate 
            {
                // Cancel returns to HomeActivity and finishes, removing this screen from the
                // stack.
                Intent dataActivity = new Intent(this, typeof(HomeActivity));
                StartActivity(dataActivity);
                Finish();
            };

            btnVerifyPasscode.Click += async delegate 
            {
                // Only an empty field is rejected; a passcode made of spaces is still sent.
                if (etPasscode.Text != string.Empty)
                {
                    ProgressDialog progress = ProgressDialog.Show(this, "Please wait...", "Verifing passcode ..", true);
                    verifyPasscode["UserName"] = registrationVerificationDetails["userName"].ToString();
                    // The typed passcode is sent under "UserPassword", paired with the registered
                    // user name.
                    verifyPasscode["UserPassword"] = etPasscode.Text;
                    HttpResponseMessage response;
                    try
                    {
                        // An exception here, such as a failed connection, stops the dialog and
                        // returns, leaving the screen ready for another try.
                        response = await ServicePostDetails.ServiceSecurePostAPIData(verifyPasscode, "https://api.simplicity.example/simplicityapi/api/MemberAccountSettings/ConfirmMobileUser");
                    }
                    catch (Exception)
                    {
                        StopProgress(progress);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                        return;
                    }
                    var resp = string.Empty;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        resp = response.Content.ReadAsStringAsync().Result;
                        verifyPasscode = new Dictionary<string, string>();
                        // A JSON null body deserializes to null, and then no alert is shown; the
                        // dialog has already been stopped.
                        verifyPasscode = JsonConvert.DeserializeObject<Dictionary<string, string>>(resp);
                        StopProgress(progress);
                        if (verifyPasscode != null)
                        {
                            // Both flags must agree, compared ignoring case.
                            // {"IsActive":"true","isError":"FALSE"} passes, while IsActive "True"
                            // with isError "True" fails. A reply that lacks either key throws
                            // KeyNotFoundException.
                            if (verifyPasscode["IsActive"].Equals("True", StringComparison.OrdinalIgnoreCase) && verifyPasscode["isError"].Equals("False", StringComparison.OrdinalIgnoreCase))
                            {
                                StopProgress(progress);
                                // Passing true makes the OK button store the session and, if no
                                // passcode is stored, move on to passcode setup.
                                ShowAlert("Success!", "Your account has been activated.", true);
                            }
                            else
                            {
                                StopProgress(progress);
                                ShowAlert("Failed!", "Unable to verify your passcode, please enter valid passcode.", false);
                            }
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        StopProgress(progress);
                        // An Unauthorized reply wipes the saved session and leaves for
                        // HomeActivity.
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progress);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                    }
                }
                else 
                {
                    ShowAlert("Warning!", "Please provide passcode.",false);
                }
            };

            btnUpdEmail.Click += async delegate
            {
                // The dialog appears before the input checks, so each rejection branch below must
                // stop it as well.
                ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Updating email ..", true);
                if (!string.IsNullOrEmpty(etNewEmail.Text))
                {
                    // Validator.IsValidEmail decides the format; only text that passes it is sent.
                    if (Validator.IsValidEmail(etNewEmail.Text))
                    {
                        var emailDetails = new Dictionary<string, string>();
                        emailDetails["username"] = registrationVerificationDetails["userName"].ToString();
                        emailDetails["emailaddress"] = etNewEmail.Text;
                        emailDetails["FirstName"] = registrationVerificationDetails["FirstName"].ToString();
                        emailDetails["LastName"] = registrationVerificationDetails["LastName"].ToString();
                        // "RequestFrom" carries the "RegisteredFrom" value from the registration
                        // details.
                        emailDetails["RequestFrom"] = registrationVerificationDetails["RegisteredFrom"].ToString();
                        HttpResponseMessage response;
                        try
                        {
                            response = await ServicePostDetails.ServiceSecurePostAPIData(emailDetails, "https://api.simplicity.example/simplicityapi/api/MemberDefault/UpdateUserEmail");
                        }
                        catch (Exception)
                        {
                            StopProgress(progressDialog);
                            ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                            return;
                        }
                        var result = string.Empty;
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            result = response.Content.ReadAsStringAsync().Result;
                            emailDetails = new Dictionary<string, string>();
                            emailDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                            StopProgress(progressDialog);
                            if (emailDetails != null)
                            {
                                // Success is judged only by a non-empty reply, and its contents
                                // are not checked. So {} reports a system error, while any single
                                // key-value pair counts as updated.
                                if (emailDetails.Count > 0)
                                {
                                    // The local copy takes the new address, so a later resend and
                                    // the session stored after activation both use it.
                                    registrationVerificationDetails["emailaddress"] = etNewEmail.Text;
                                    StopProgress(progressDialog);
                                    if (callFrom.Equals("Home", StringComparison.OrdinalIgnoreCase))
                                    {
                                        ShowAlert("Success!", "Your email address has been updated.", false);
                                    }
                                    else
                                    {
                                        ShowAlert("Success!", "Your new email address has updated.", false);
                                    }
                                }
                                else
                                {
                                    StopProgress(progressDialog);
                                    ShowAlert("Failed!", "System Error, please contact our customer care team.", false);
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
                            ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                        }
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Warning!", "Please enter valid email address.", false);
                    }
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("Warning!", "Please provide email.", false);
                }
            };

            // Resends to the address held in registrationVerificationDetails, not the text box. An
            // address edited on screen but never saved with the update button is not used.
            btnResend.Click += async delegate
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Resending ..", true);

                var jsonDetails = new Dictionary<string, string>();
                jsonDetails["username"] = registrationVerificationDetails["userName"].ToString();
                jsonDetails["emailaddress"] = registrationVerificationDetails["emailaddress"].ToString();
                jsonDetails["FirstName"] = registrationVerificationDetails["FirstName"].ToString();
                jsonDetails["LastName"] = registrationVerificationDetails["LastName"].ToString();
                jsonDetails["RequestFrom"] = registrationVerificationDetails["RegisteredFrom"].ToString();

                HttpResponseMessage response;
                try
                {
                    response = await ServicePostDetails.ServiceSecurePostAPIData(jsonDetails, "https://api.simplicity.example/simplicityapi/api/MemberDefault/IOSResendConfirmation");
                }
                catch (Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                    return;
                }
                var result = string.Empty;

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = response.Content.ReadAsStringAsync().Result;
                    jsonDetails = new Dictionary<string, string>();
                    jsonDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
                    StopProgress(progressDialog);
                    if (jsonDetails != null)
                    {
                        // Same non-empty rule as the email update: any key-value pair counts as
                        // success.
                        if (jsonDetails.Count > 0)
                        {
                            StopProgress(progressDialog);
                            if (callFrom.Equals("Home", StringComparison.OrdinalIgnoreCase))
                            {
                                ShowAlert("Success!", "An email has been sent to the address associated with your account. Follow the instructions within the email to complete the registration process.",false);
                            }
                            else
                            {
                                ShowAlert("Success!", "An email has been sent to the address associated with your account. Follow the instructions within the email to complete the registration process.", false);
                            }
                        }
                        else 
                        {
                            StopProgress(progressDialog);
                            ShowAlert("Failed!", "System Error, please contact our customer care team.",false);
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
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
                }
            };
        }

        /// <summary>
        /// Every alert goes through here. Only a true IsAccountActivated gives the OK button any
        /// work, and a failure to show the dialog is swallowed.
        /// </summary>
        private void ShowAlert(string title, string alertMsg, bool IsAccountActivated) 
        {
            try
            {
                var alert = new AlertDialog.Builder(this).Create();
                alert.SetCanceledOnTouchOutside(false);
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (s, ev) =>
                {
                    if (IsAccountActivated)
                    {
                        // The session is written first. StorePreferenceData never writes
                        // "IsPasscodeSet", so the read below still sees the earlier value.
                        StorePreferenceData(registrationVerificationDetails);
                        ISharedPreferences pref = global::Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                        IsPasscodeSet = pref.GetString("IsPasscodeSet", string.Empty);

                        // If a passcode is already stored, the user stays on this screen after OK.
                        // Otherwise passcode setup opens and this screen finishes.
                        if (IsPasscodeSet == string.Empty)
                        {
                            Intent passcodeView = new Intent(this, typeof(SetAppPasscodeActivity));
                            this.StartActivity(passcodeView);
                            Finish();
                        }
                    }
                });
                alert.Show();
            }
            catch (Exception) 
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// Saves registrationDetails as the logged-in session. It blanks "Password" inside the
        /// dictionary passed in, which here is the field itself, so the in-memory copy loses it
        /// too. The JSON then goes under "MemberDetails" and the trimmed user name under "Username"
        /// (" member1 " becomes "member1"). "IsLogout" becomes "False" and "IsAppInBackground" is
        /// emptied.
        /// </summary>
        private void StorePreferenceData(Dictionary<string, string> registrationDetails) 
        {
            ISharedPreferences pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            IsPasscodeSet = pref.GetString("IsPasscodeSet", string.Empty);        
            ISharedPreferencesEditor editor = pref.Edit();
            registrationDetails["Password"] = string.Empty;
            editor.PutString("MemberDetails", JsonConvert.SerializeObject(registrationDetails));
            editor.PutString("Username", registrationDetails["userName"].Trim());
            editor.PutString("Password", string.Empty);
            editor.PutString("IsLogout", "False");
            editor.PutString("IsAppInBackground", string.Empty);
            editor.Apply();
        }

        static void StopProgress(ProgressDialog progressDialog) 
        {
            // Hides the dialog and then dismisses it.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Back asks before leaving: Yes opens HomeActivity and finishes, No only closes the
        /// dialog.
        /// </summary>
        public override void OnBackPressed()
        {
            var alert = new AlertDialog.Builder(this).Create();
            alert.SetMessage("Do you want to exit?");
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton("Yes", (s, ev) =>
            {
                Intent dataActivity = new Intent(this, typeof(HomeActivity));
                StartActivity(dataActivity);
                Finish();
            });
            alert.SetButton2("No", (s, ev) =>
            {

            });
            alert.Show();
        }


        /// <summary>
        /// Same session wipe as on the payment plan screen: HomeActivity starts and this screen
        /// finishes. The member details, user name, password and auth token are blanked, and
        /// "IsLogout" is set to "True".
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = global::Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            this.StartActivity(intent);
            Finish();
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString("IsAppInBackground", "False");
            editor.PutString("MemberDetails", String.Empty);
            editor.PutString("Username", String.Empty);
            editor.PutString("Password", String.Empty);
            editor.PutString("IsLogout", "True");
            editor.PutString("AuthToken", String.Empty);
            editor.Apply();
        }
    }
}
