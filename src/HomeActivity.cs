/*
 * Runs the sign-in and registration screen. Two tab buttons switch between a sign-in panel and a
 * registration panel. Each panel's submit button posts to a web API and picks the next activity
 * from string flags in the JSON dictionary that comes back. A successful sign-in writes member
 * data and the access token to the "User_Info" shared preferences before routing onward. OnResume
 * checks connectivity, fetches the version label, and leaves this screen at once when the stored
 * "IsLogout" flag reads "False". The registrationDetails field is shared by both click handlers
 * and by the verification alert's OK callback.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using IxteRel.Models;
using IxteRel.Helper;
using System.Net.Http;
using Newtonsoft.Json;

namespace IxteRel
{
    /// <summary>
    /// Because orientation and screen-size changes are listed in ConfigurationChanges, rotation
    /// does not recreate the activity. Fields such as customDOBDialog and registrationDetails
    /// therefore keep their values across those changes.
    /// </summary>
    [Activity(Label = "Simplicity", MainLauncher = true, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HomeActivity : CustomBaseActivity, Android.App.DatePickerDialog.IOnDateSetListener
    {
        Button btnSignInLayout;
        Button btnRegisterLayout;
        Button btnSign;
        Button btnRegister;

        RelativeLayout relSign;
        RelativeLayout relRegister;

        TextView txtViewUserName;
        TextView txtViewPassword;

        EditText editTxtUserName;
        EditText editTxtPassword;
        TextView editTxtDOB;
        EditText editTxtGrpNumber;
        EditText editTxtMemberId;

        /// <summary>
        /// Holds a cached copy of the "IsPasscodeSet" preference, where empty means no passcode has
        /// been stored yet; it is refreshed during sign-in and in StorePreferenceData.
        /// </summary>
        string IsPasscodeSet = string.Empty;

        /// <summary>
        /// Holds the most recent response dictionary from either sign-in or eligibility.
        /// ShowVerificationPageAlert reads it later from its OK callback, so it must still hold the
        /// sign-in response when the user taps OK.
        /// </summary>
        Dictionary<string, string> registrationDetails;
        /// <summary>
        /// Holds "YES" or "NO" as set by OnResume, and is null until the first OnResume runs.
        /// updateUIWithVersionNumber proceeds only when it is "YES".
        /// </summary>
        string isAppConnectedToNetwork;
        /// <summary>
        /// Kept in a field so that repeated taps on the date-of-birth field can check for an
        /// existing dialog instead of opening another one.
        /// </summary>
        IxteRel.Helper.DatePickerDialog customDOBDialog;
        TextView tvVersionNumberLabel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Sets the inherited static visibility flag as soon as the activity is created;
            // OnStart and OnStop keep it in step afterwards.
            s_mainactivityvisible = true;

            SetContentView(Resource.Layout.Login);

            // find layout views
            btnSignInLayout = FindViewById<Button>(Resource.Id.btnSignInPageLayout);
            btnRegisterLayout = FindViewById<Button>(Resource.Id.btnRegisterPageLayout);
            btnSign = FindViewById<Button>(Resource.Id.btnSign);
            btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
            relSign = FindViewById<RelativeLayout>(Resource.Id.relSign);
            relRegister = FindViewById<RelativeLayout>(Resource.Id.relRegister);
            txtViewUserName = FindViewById<TextView>(Resource.Id.txtUsernam);
            txtViewPassword = FindViewById<TextView>(Resource.Id.txtForgotPassword);
            editTxtUserName = FindViewById<EditText>(Resource.Id.editUserName);
            editTxtPassword = FindViewById<EditText>(Resource.Id.editpassWord);
            editTxtGrpNumber = FindViewById<EditText>(Resource.Id.editGrpNumber);
            editTxtMemberId = FindViewById<EditText>(Resource.Id.editMemberId);
            editTxtDOB = FindViewById<TextView>(Resource.Id.editDOB_DatePicker);
            // Sets the password field back to the default typeface in normal style.
            editTxtPassword.SetTypeface(null, TypefaceStyle.Normal);
            tvVersionNumberLabel = FindViewById<TextView>(Resource.Id.versionNumberlbl);
            // At this point isAppConnectedToNetwork is still null, so this call sends no request.
            // The version fetch actually happens when OnResume calls the method again after
            // checking connectivity.
            updateUIWithVersionNumber();

            // Each tab handler shows its own panel and sets the other to Gone, so the hidden panel
            // takes no layout space. It also swaps the two background and text color pairs, so
            // only the selected tab looks active.
            btnSignInLayout.Click += delegate
            {
                relSign.Visibility = ViewStates.Visible;
                relRegister.Visibility = ViewStates.Gone;
                btnSignInLayout.SetBackgroundColor(Color.ParseColor("#0077bb"));
                btnSignInLayout.SetTextColor(Color.ParseColor("#EBE6E0"));
                btnRegisterLayout.SetBackgroundColor(Color.ParseColor("#D8D3D3"));
                btnRegisterLayout.SetTextColor(Color.ParseColor("#404042"));
            };
            btnRegisterLayout.Click += delegate
            {
                relRegister.Visibility = ViewStates.Visible;
                relSign.Visibility = ViewStates.Gone;
                btnSignInLayout.SetBackgroundColor(Color.ParseColor("#D8D3D3"));
                btnSignInLayout.SetTextColor(Color.ParseColor("#404042"));
                btnRegisterLayout.SetBackgroundColor(Color.ParseColor("#0077bb"));
                btnRegisterLayout.SetTextColor(Color.ParseColor("#EBE6E0"));
            };

            // Both "forgot" links open the same activity, and the "ForgotType" extra tells that
            // activity which flow to show.
            txtViewUserName.Click += delegate
            {
                var forgotCredIntent = new Intent(this, typeof(ForgotCredentialActivity));
                forgotCredIntent.PutExtra("ForgotType", "Forgot Username");
                StartActivity(forgotCredIntent);

            };
            txtViewPassword.Click += delegate
            {
                var forgotCredIntent = new Intent(this, typeof(ForgotCredentialActivity));
                forgotCredIntent.PutExtra("ForgotType", "Forgot Password");
                this.StartActivity(forgotCredIntent);
            };

            // Every exit path from this handler, including the catch block, must call
            // StopProgress; otherwise the modal progress dialog stays on screen.
            btnSign.Click   += async delegate
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Signing In", true);
                try
                {
                    // An empty username and an empty password show the same message, so the user
                    // is not told which field was missing.
                    if (string.IsNullOrEmpty(editTxtUserName.Text))
                    {
                        ShowAlert("Alert!", "Please input valid Username and Password.");
                        StopProgress(progressDialog);
                        return;
                    }
                    if (string.IsNullOrEmpty(editTxtPassword.Text))
                    {
                        ShowAlert("Alert!", "Please input valid Username and Password.");
                        StopProgress(progressDialog);
                        return;
                    }
                    // The password is encrypted with a fresh IV from GenerateRandomIV(16) and a
                    // key from getHashSha256 before it leaves the device. The username is sent
                    // exactly as typed.
                    IxteRel.Helper.AESEcryptor encryptor = new Helper.AESEcryptor();
                    string initVector = AESEcryptor.GenerateRandomIV(16);
                    string secretKey = AESEcryptor.getHashSha256("YOUR_SECRET_KEY", 31);
                    LoginDetails login = new LoginDetails()
                    {
                        UserName = editTxtUserName.Text,
                        UserPassword = encryptor.encrypt(editTxtPassword.Text, secretKey, initVector)
                    };

                    var tokenUrl = "https://view.example/simplicityapi/token";

                    // The token request comes first. Any status other than OK falls through to the
                    // "does not match our records" alert further down.
                    HttpResponseMessage response = await ServicePostDetails.GetAPIToken(tokenUrl, login.UserName, login.UserPassword);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Calling .Result blocks until the body has been read. The dictionary must
                        // contain "access_token"; if that key is missing, a KeyNotFoundException
                        // is thrown and the catch block shows the network error.
                        Dictionary<string, string> token = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);

                        HttpResponseMessage httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(login, "https://view.example/simplicityapi/api/MemberDefault/MemberLoginDetails");
                        if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var json_res = httpresponse.Content.ReadAsStringAsync().Result;

                            // The JSON object is deserialized into string values, so every flag
                            // below is compared as text, ignoring case; "false" and "False" both
                            // match.
                            registrationDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(json_res);
                            if (registrationDetails != null)
                            {
                                // The checks run in this order: isError, then isLocked, then
                                // IsActive. A locked account that is also inactive therefore gets
                                // the locked message. If any of these keys is missing, the catch
                                // block handles the exception.
                                if (registrationDetails["isError"].Equals("False", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (registrationDetails["isLocked"].Equals("True", StringComparison.OrdinalIgnoreCase))
                                    {
                                        StopProgress(progressDialog);
                                        ShowAlert("Alert!", "Your account is Locked. Please contact 1-800-555-0100 for assistance.");
                                        return;
                                    }
                                    // For an inactive account, the alert's OK button opens the
                                    // verification screen and passes it the current
                                    // registrationDetails.
                                    if (registrationDetails["IsActive"].Equals("False", StringComparison.OrdinalIgnoreCase))
                                    {
                                        StopProgress(progressDialog);
                                        ShowVerificationPageAlert("Success!", "Account has already been created and awaiting for verification.");
                                        return;
                                    }

                                    // The preferences are stored before IsPasscodeSet is read
                                    // back. StorePreferenceData rewrites "IsPasscodeSet" only when
                                    // it is already empty, so the read that follows still sees
                                    // whatever passcode state was there before.
                                    StorePreferenceData(registrationDetails, token["access_token"]);
                                    StopProgress(progressDialog);

                                    IsPasscodeSet = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private).GetString("IsPasscodeSet", string.Empty);

                                    // With no stored passcode, the user goes to the set-passcode
                                    // screen whatever the ForgotPassword flag says. Otherwise,
                                    // IsActive and ForgotPassword both "True" lead to the
                                    // temporary-password screen, and every other case leads to the
                                    // landing screen.
                                    if (IsPasscodeSet == string.Empty)
                                    {
                                        Intent setPasscodeIntent = new Intent(this, typeof(SetAppPasscodeActivity));
                                        StartActivity(setPasscodeIntent);
                                        Finish();
                                    }
                                    else if (registrationDetails["IsActive"].Equals("True", StringComparison.OrdinalIgnoreCase) && registrationDetails["ForgotPassword"].Equals("True", StringComparison.OrdinalIgnoreCase))
                                    {
                                        StorePreferenceData(registrationDetails, token["access_token"]);
                                        StopProgress(progressDialog);

                                        // The whole response dictionary is re-serialized to JSON
                                        // and passed in the "MemberDetails" extra.
                                        Intent tempPasswordIntent = new Intent(this, typeof(MemberTempPasswordActivity));
                                        tempPasswordIntent.PutExtra("MemberDetails", JsonConvert.SerializeObject(registrationDetails));
                                        StartActivity(tempPasswordIntent);
                                        Finish();
                                    }
                                    else
                                    {
                                        StorePreferenceData(registrationDetails, token["access_token"]);
                                        StopProgress(progressDialog);

                                        Intent landingIntent = new Intent(this, typeof(LandingActivity));
                                        StartActivity(landingIntent);
                                        Finish();
                                    }
                                }
                                else
                                {
                                    // Any isError value other than "False" is treated as a
                                    // credential mismatch.
                                    StopProgress(progressDialog);
                                    ShowAlert("Alert!", "The User Name or Password you entered does not match our records.");
                                    return;
                                }
                            }
                            else
                            {
                                // A null dictionary, for example from a literal "null" body, is
                                // reported as a network error rather than a credential error.
                                StopProgress(progressDialog);
                                ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                            }
                        }
                        else
                        {
                            StopProgress(progressDialog);
                            ShowAlert("Alert!", "The User Name or Password you entered does not match our records.");
                            return;
                        }
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Alert!", "The User Name or Password you entered does not match our records.");
                    }
                }

                catch (Exception ex)
                {
                    // This catches every exception, including missing dictionary keys and JSON
                    // parse failures. It closes the dialog, emails the message and stack trace
                    // through ExceptionLogger, and shows the generic network alert.
                    StopProgress(progressDialog);
                    ExceptionLogger.SendMail("noreply@mail.example", "support@mail.example","Error", "Message:" + ex.Message + ex.Data + "Method Name: BtnSign.Click Params: Login ParamsStack Trace :" + ex.StackTrace, false);
                    ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                }
            };

            // The registration check posts group number, member ID and date of birth as
            // eligibility data, then either stops with an alert or hands the raw response to the
            // profile screen.
            btnRegister.Click+= async delegate
            {
                ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Finding account", true);
                try
                {
                    // Only group ID and member ID are checked here. The date of birth is sent as
                    // whatever text the field holds, which may be empty if no date was picked.
                    if (string.IsNullOrEmpty(editTxtGrpNumber.Text))
                    {
                        ShowAlert("Alert!", "Group ID required.");
                        StopProgress(progressDialog);
                        return;
                    }
                    if (string.IsNullOrEmpty(editTxtMemberId.Text))
                    {
                        ShowAlert("Alert!", "Member Id required.");
                        StopProgress(progressDialog);
                        return;
                    }

                    // Tpa and errorBrief start as empty strings and isError starts as false in the
                    // request. These are the initial request values.
                    EligibilityVerification verification = new EligibilityVerification()
                    {
                        MemberID = editTxtMemberId.Text,
                        Groupnumber = editTxtGrpNumber.Text,
                        DateOfBirth = editTxtDOB.Text,
                        Tpa = "",
                        isError = false,
                        errorBrief = "",
                    };

                    // Unlike sign-in, this call treats a 401 Unauthorized status on its own,
                    // sending the user through NavigateToLoginScreen.
                    HttpResponseMessage httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(verification, "https://view.example/simplicityapi/api/MemberDefault/PostEligibility");
                    string json_res = string.Empty;
                    if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        json_res = httpresponse.Content.ReadAsStringAsync().Result;
                        registrationDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(json_res);

                        if (registrationDetails != null)
                        {
                            if (registrationDetails["isError"].Equals("False", StringComparison.OrdinalIgnoreCase))
                            {
                                // If IsActive is "True", the account already exists and the user
                                // stays here. Otherwise the unparsed json_res string, not the
                                // dictionary, is forwarded as "Registrationdetails".
                                if (registrationDetails["IsActive"].Equals("True", StringComparison.OrdinalIgnoreCase))
                                {
                                    StopProgress(progressDialog);
                                    ShowAlert("Alert!", "You already have a registered account.");
                                }
                                else
                                {
                                    StopProgress(progressDialog);
                                    Intent memberProfile = new Intent(this, typeof(RegProfileInformationActivity));
                                    memberProfile.PutExtra("Registrationdetails", json_res);
                                    StartActivity(memberProfile);
                                    Finish();
                                }
                            }
                            else
                            {
                                StopProgress(progressDialog);
                                ShowAlert("Failed!", "The information you entered does not match our records. Please refer to your health insurance ID card.");
                                return;
                            }
                        }
                        else
                        {
                            StopProgress(progressDialog);
                            ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                        }
                    }
                    else if (httpresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        StopProgress(progressDialog);
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                    }
                }
                catch (Exception ex)
                {
                    StopProgress(progressDialog);

                    // The catch block here mirrors the one in sign-in: it closes the dialog,
                    // emails the error details, and shows the generic network alert.
                    ExceptionLogger.SendMail("noreply@mail.example", "support@mail.example", "Error", "Message:" + ex.Message + ex.Data + "Method Name: btnRegister.Click Params: Register Json ParamsStack Trace :"
                                                                                  + ex.StackTrace, false);
                    ShowAlert("Error!", "Network Error. Please try again in a few moments.");

                }
            };

            // If a dialog exists and is visible, the tap does nothing, so a second picker is never
            // stacked. If a dialog exists but is not visible, it is dismissed and replaced by a
            // new one starting from today.
            editTxtDOB.Click += delegate
            {
                var transaction = this.FragmentManager.BeginTransaction();
                if (customDOBDialog != null)
                {
                    // These two lines only write the old dialog's state to the console.
                    Console.WriteLine(customDOBDialog.IsVisible);
                    Console.WriteLine(customDOBDialog.ShowsDialog);
                    if (!customDOBDialog.IsVisible)
                    {
                        customDOBDialog.Dismiss();
                        customDOBDialog = new IxteRel.Helper.DatePickerDialog(this, DateTime.Now, this);
                        customDOBDialog.Show(transaction, "Home");
                    }
                }
                else
                {
                    customDOBDialog = new IxteRel.Helper.DatePickerDialog(this, DateTime.Now, this);
                    customDOBDialog.Show(transaction, "Home");
                }
            };
        }

        /// <summary>
        /// This method is async void, so callers cannot await it; all failures are caught inside.
        /// It does nothing unless the connectivity flag is "YES".
        /// </summary>
        public async void updateUIWithVersionNumber()
        {
            ProgressDialog progressDialog = null;
            try
            {
                if (isAppConnectedToNetwork == "YES")
                {
                    
                    progressDialog = ProgressDialog.Show(this, "Please wait...", "Loading Data", true);

                    // The request names the application and sends an empty BuildVersion value.
                    var versionRequest = new Dictionary<string, string>();
                    versionRequest.Add("Application", "Android App");
                    versionRequest.Add("BuildVersion", "");

                    HttpResponseMessage httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(versionRequest, ServiceReferenceURL.GETAPPLICATIONVERSION);
                    string json_res = string.Empty;
                    if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        json_res = httpresponse.Content.ReadAsStringAsync().Result;
                        var appVersionResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(json_res);
                        // The label becomes the fixed prefix followed by the
                        // "Successversionnumber" value. If that key is missing, the exception goes
                        // to the catch block below.
                        tvVersionNumberLabel.Text = string.Format("Simplicity {0}", appVersionResponse["Successversionnumber"]);
                        StopProgress(progressDialog);
                    }
                    else if (httpresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        StopProgress(progressDialog);
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                    }
                }
            }
            catch(Exception ex)
            {
                // The catch block shows an alert only when the progress dialog was already
                // created. A failure before that point is swallowed without any message.
                string message = ex.Message;
                if (progressDialog != null)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error. Please try again in a few moments.");
                }
            }
        }
        /// <summary>
        /// Saves the signed-in session to "User_Info". The full member dictionary, trimmed
        /// username, auth token and terms flag are written in one batch.
        /// </summary>
        void StorePreferenceData(Dictionary<string, string> registrationDetails,string authToken)
        {
            var prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            IsPasscodeSet = prefs.GetString("IsPasscodeSet", string.Empty);

            var prefEditor = prefs.Edit();
            prefEditor.PutString("MemberDetails", JsonConvert.SerializeObject(registrationDetails));

            // Empty passcode entries are written only when no passcode is set, so an existing
            // passcode survives a new sign-in.
            if (IsPasscodeSet == string.Empty)
            {
                prefEditor.PutString("IsPasscodeSet", string.Empty);
                prefEditor.PutString("Passcode", string.Empty);
            }

            // Setting "IsLogout" to "False" is what makes OnResume skip this screen on later
            // launches. The password itself is stored as an empty string.
            prefEditor.PutString("Username", editTxtUserName.Text.Trim());
            prefEditor.PutString("Password", string.Empty);
            prefEditor.PutString("IsLogout", "False");
            prefEditor.PutString("IsAppInBackground", string.Empty);
            prefEditor.PutString("AuthToken", authToken);
            // Convert.ToBoolean accepts "True" or "False" in any letter case and returns false for
            // a null value. Other text throws a FormatException, and a missing key throws a
            // KeyNotFoundException; either one reaches the sign-in catch block.
            if (Convert.ToBoolean(registrationDetails["CPTermsAgreed"]) == true)
            {
                prefEditor.PutBoolean("TermsConditionsAccepted", true);
            }
            else
            {
                prefEditor.PutBoolean("TermsConditionsAccepted", false);
            }
            // Apply writes to disk in the background but updates the in-memory preferences at
            // once. That is why the read of "IsPasscodeSet" right after this call sees current
            // data.
            prefEditor.Apply();
        }

        /// <summary>
        /// Hides and then dismisses the dialog. The dialog must not be null: the version fetch
        /// guards against that case, but the click handlers always pass the one they created.
        /// </summary>
        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// monthOfYear is zero-based, so 0 becomes month 1, January. Any date after today is
        /// clamped to today, and the result is stored as MM/dd/yyyy text, which registration later
        /// sends as DateOfBirth.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            DateTime date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            if (date > DateTime.Today)
            {
                editTxtDOB.Text = DateTime.Today.ToString("MM/dd/yyyy");
            }
            else
            {
                editTxtDOB.Text = date.ToString("MM/dd/yyyy");
            }
        }

        /// <summary>
        /// Shows a modal alert that only the OK button closes, because touching outside does
        /// nothing. The OK handler is empty, so tapping OK just closes the alert. If showing the
        /// alert fails, the error is emailed instead of being shown.
        /// </summary>
        void ShowAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetButton("OK", (s, ev) =>
                {

                });
                alertDialog.Show();
            }
            catch (Exception ex)
            {
                ExceptionLogger.SendMail("noreply@mail.example", "support@mail.example", "Error", "Message:" + ex.Message + ex.Data + "Method Name: Show Alert Params: NAStack Trace :" + ex.StackTrace, false);
            }
        }
        /// <summary>
        /// Works like ShowAlert, except that OK tags registrationDetails with "RegisteredFrom" =
        /// "App", passes it to the verification activity, and closes this screen.
        /// </summary>
        void ShowVerificationPageAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetButton("OK", (s, ev) =>
                {
                    var verificationIntent = new Intent(this, typeof(RegMemberVerificationActivity));
                    registrationDetails["RegisteredFrom"] = "App";
                    verificationIntent.PutExtra("RegistrationVerification", JsonConvert.SerializeObject(registrationDetails));
                    StartActivity(verificationIntent);
                    Finish();
                });
                alertDialog.Show();
            }
            catch (Exception ex)
            {
                ExceptionLogger.SendMail("noreply@mail.example", "support@mail.example", "Error", "Message:" + ex.Message + ex.Data + "Method Name: Show Alert Params: NAStack Trace :" + ex.StackTrace, false);
            }
        }
         /// <summary>
         /// OnStart and OnStop keep the inherited static visibility flag in line with whether this
         /// screen is on screen.
         /// </summary>
         protected override void OnStart()
        {
            s_mainactivityvisible = true;
            base.OnStart();
        }

        protected override void OnStop()
        {
            s_mainactivityvisible = false;
            base.OnStop();
        }

        /// <summary>
        /// On every resume, the inherited background flag is cleared and connectivity is checked
        /// again. When the device is connected, the version label is fetched again; when it is
        /// offline, an alert with an empty title is shown.
        /// </summary>
        protected override void OnResume()
        {
            if (m_isAppWentToBg)
            {
                m_isAppWentToBg = false;
            }
            ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(Android.Content.Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            isAppConnectedToNetwork = "NO";

            if ((activeConnection != null) && activeConnection.IsConnected)
            {
                isAppConnectedToNetwork = "YES";
                updateUIWithVersionNumber();
            }
            else
            {
                isAppConnectedToNetwork = "NO";
                ShowAlert("", "Network Error. Please try again in a few moments.");
            }

            var prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);


            // A stored "IsLogout" of "False" means a session already exists. In that case the
            // background flag and the connectivity result are recorded, and the user goes straight
            // to the landing screen. A missing key defaults to "" and a logged-out session holds
            // "True"; both keep the user here.
            if (prefs.GetString("IsLogout", "").Equals("False"))
            {

                var prefEditor = prefs.Edit();

                prefEditor.PutString("IsAppInBackground", "True");
                prefEditor.PutString("isAppConnectedToNetwork", isAppConnectedToNetwork);
                prefEditor.Apply();

                Intent landingIntent = new Intent(this, typeof(LandingActivity));
                StartActivity(landingIntent);
                Finish();
            }
            base.OnResume();
        }


        /// <summary>
        /// Starts a fresh copy of this activity and clears the stored session, while leaving any
        /// passcode in place. The preferences are written after StartActivity, but the new
        /// instance's OnResume runs only after this method returns on the UI thread, so it already
        /// reads "IsLogout" as "True" and stays on the sign-in screen.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent loginIntent = new Intent(this, typeof(HomeActivity));
            StartActivity(loginIntent);
            Finish();

            //save information to local storage
            var prefEditor = prefs.Edit();
            prefEditor.PutString("IsAppInBackground", "False");
            prefEditor.PutString("MemberDetails", string.Empty);
            prefEditor.PutString("Username", string.Empty);
            prefEditor.PutString("Password", string.Empty);
            prefEditor.PutString("IsLogout", "True");
            prefEditor.PutString("AuthToken", string.Empty);
            prefEditor.Apply();
        }
    }
}
