/*
 * Runs the extended payment plan authorization screen. It opens the plan's terms PDF when the
 * terms text is tapped. On Authorize it posts a CompleteEnroll request, writes the plan into the
 * cached member record and opens the confirmation screen. OnCreate loads the cached MemberDetails
 * map and the NewMin and DueDate extras into fields that both click handlers read later. If the
 * TermsConditionsAccepted preference is false, it first starts TermsConditionActivity for a
 * result, and cancelling that screen closes the task. A 401 from either service call clears the
 * saved sign-in data and returns to HomeActivity.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Widget;
using IxteRel.Helper;
using IxteRel.Models;
using Newtonsoft.Json;

namespace IxteRel
{
    /// <summary>
    /// Asks the member to authorize the extended payment plan and links its terms; Authorize enrolls
    /// the member and moves on to PaymentPlanConfirmationActivity with the same NewMin and DueDate.
    /// </summary>
    [Activity(Label = "PaymentPlanAuthActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/SimplicityTheme")]
    public class PaymentPlanAuthActivity : CustomBaseActivity
    {
        ImageView ivBackButton;
        TextView tvPaymentPlanAuthorization, txtPaymentPlanAuthInfo, txtPaymentPlanAuthTNCmsg, txtPaymentPlanAuthTNC;
        Button btnAuthorize;
        Dictionary<string, string> memberDetails;
        string newMinValue;
        string paymentDueDate;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PaymentPlanAuthorization);

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // The cached member record as a flat string map. Its InsuredRid goes to the terms
            // screen and into the enrollment request, and Authorize saves the map back after a
            // successful enrollment.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            // Passed on unchanged to the confirmation screen.
            newMinValue = Intent.GetStringExtra("NewMin") ?? "0";
            paymentDueDate = Intent.GetStringExtra("DueDate") ?? string.Empty;

            ivBackButton = FindViewById<ImageView>(Resource.Id.backButtonToolbar);
            tvPaymentPlanAuthorization = FindViewById<TextView>(Resource.Id.tvPaymentPlanAuthorization);
            txtPaymentPlanAuthInfo = FindViewById<TextView>(Resource.Id.txtPaymentPlanAuthInfo);
            txtPaymentPlanAuthTNCmsg = FindViewById<TextView>(Resource.Id.txtPaymentPlanAuthTNCmsg);
            txtPaymentPlanAuthTNC = FindViewById<TextView>(Resource.Id.txtPaymentPlanAuthTNC);
            btnAuthorize = FindViewById<Button>(Resource.Id.ApproveButton);

            // Html.FromHtml turns the <i> tag into italic text, so the product name shows in
            // italics in the title.
            tvPaymentPlanAuthorization.TextFormatted = Android.Text.Html.FromHtml("<i>SIMPLICITY</i> Extended Payment Plan Authorization");
            txtPaymentPlanAuthInfo.Text = string.Format("By enrolling, your total account balance will be split into 12 interest-free monthly payments. Your current Minimum Payment Amount is {0}, due by {1}.",
                DataHelper.checkForNegativeValueReturnZero(Convert.ToDouble(newMinValue)), DataHelper.checkForMinimumDate(paymentDueDate));
            txtPaymentPlanAuthTNCmsg.Text = "By tapping Authorize, I agree to the";

            ivBackButton.Click += (sender, e) =>
            {
                Finish();
            };

            txtPaymentPlanAuthTNC.Click += async (sender, e) =>
            {
                // The service receives an empty Content and the FileName "Payment Plan", and the
                // reply is read as a string map that should carry the PDF address under
                // SuccessPaperlessPDFUrl.
                var parameters = new Dictionary<string, string>();
                parameters.Add("Content", "");
                parameters.Add("FileName", "Payment Plan");

                // The OK and other-status branches close this dialog through StopProgress; the
                // Unauthorized branch leaves it and finishes the activity instead.
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://api.payments.example/simplicityapi/api/MemberAccountSettings/PaperlessTerms");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // ReadAsStringAsync().Result blocks the UI thread until the response body has
                    // been read.
                    Dictionary<string, string> res = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                    StopProgress(progressDialog);
                    // The viewer opens only for a non-null map with a non-null
                    // SuccessPaperlessPDFUrl; a null map or a null value shows the generic alert
                    // instead.
                    if (res != null && res["SuccessPaperlessPDFUrl"] != null)
                    {
                        Intent intent = new Intent(this, typeof(DocumentViewerActivity));
                        // DocumentViewerActivity receives the PDF address under the PDF_PATH
                        // extra.
                        intent.PutExtra("PDF_PATH", res["SuccessPaperlessPDFUrl"]);
                        StartActivity(intent);
                    }
                    else
                    {
                        ShowAlert("Alert!", MessageConstants.EXCEPTIONMSG);
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    NavigateToLoginScreen();
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("Alert!", MessageConstants.EXCEPTIONMSG);
                }
            };

            btnAuthorize.Click += BtnAuthorize_Click;

            // The check runs after both handlers are attached. The terms screen is started with
            // request code 0, but OnActivityResult ignores the code and reacts only to Canceled.
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsIntent = new Intent(this, typeof(TermsConditionActivity));
                termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsIntent, 0);
            }
        }

        /// <summary>
        /// Enrollment goes through the same service call as the terms acceptance, marked
        /// ForEnrollment and naming the payment plan terms.
        /// </summary>
        private async void BtnAuthorize_Click(object sender, EventArgs e)
        {
            CompleteEnroll enrollDetails = new CompleteEnroll();
            enrollDetails.CPUpgradeDeclined = false;
            enrollDetails.ForEnrollment = true;
            enrollDetails.IsTCAccepted = true;
            enrollDetails.EnrolledBy = "App";
            // In a custom format the '/' is the current culture's date separator, so a culture
            // that uses '.' gives MM.dd.yyyy instead of slashes.
            enrollDetails.EnrollmentStartDate = DateTime.Today.ToString("MM/dd/yyyy");
            // The cached InsuredRid string must be an integer; a non-numeric value throws
            // FormatException before any request is sent.
            enrollDetails.InsuredRID = Convert.ToInt32(memberDetails["InsuredRid"]);
            // The IPAddress field is filled with the device's Settings.Secure.AndroidId value.
            enrollDetails.IPAddress = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId);
            // This is the same name that the terms request sends as FileName.
            enrollDetails.TermsAndConditions = "Payment Plan";

            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing the request.", true);
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(enrollDetails, "https://api.payments.example/simplicityapi/api/MemberDefault/SelectOptionEnrollment");
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // ReadAsStringAsync().Result blocks the UI thread until the response body has been
                // read.
                Dictionary<string, string> res = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                StopProgress(progressDialog);
                // Success must be present and equal "True" ignoring case, so "true" or "TRUE"
                // pass, while "1", "False" or a missing key show the enrollment error.
                if (res != null && res.ContainsKey("Success") && "True".Equals(res["Success"], StringComparison.OrdinalIgnoreCase))
                {
                    // The cached member now shows the plan, as the next sign-in would.
                    string today = DateTime.Today.ToString("MM/dd/yyyy");
                    // PayFull becomes "False", and both plan dates get today's MM/dd/yyyy string.
                    // Apply updates the in-memory preferences at once and writes them to disk in
                    // the background.
                    memberDetails["PayFull"] = "False";
                    memberDetails["PlanEnrollmentDate"] = today;
                    memberDetails["PlanModifiedDate"] = today;
                    ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                    ISharedPreferencesEditor editor = prefs.Edit();
                    editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                    editor.Apply();

                    Intent confirmation = new Intent(this, typeof(PaymentPlanConfirmationActivity));
                    confirmation.PutExtra("NewMin", newMinValue);
                    confirmation.PutExtra("DueDate", paymentDueDate);
                    StartActivity(confirmation);
                    // Finishing here takes this screen off the stack, so it does not sit under the
                    // confirmation screen.
                    Finish();
                }
                else
                {
                    ShowAlert("Error!", "Unable to complete your enrollment, Please try Later");
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                NavigateToLoginScreen();
            }
            else
            {
                StopProgress(progressDialog);
                ShowAlert("Error!", MessageConstants.EXCEPTIONMSG);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any cancel of the terms screen, whatever the request code, ends this activity and
            // the activities below it in the task that share its affinity.
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        static void StopProgress(ProgressDialog progressDialog)
        {
            // Hide makes the dialog invisible and Dismiss then removes it from its window.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void ShowAlert(string title, string alertMsg)
        {
            AlertDialog alertDialog = new AlertDialog.Builder(this).Create();
            alertDialog.SetTitle(title);
            alertDialog.SetMessage(alertMsg);
            // A tap outside does not close the alert; the OK button's empty handler just lets the
            // dialog close itself.
            alertDialog.SetCanceledOnTouchOutside(false);
            alertDialog.SetButton("OK", (s, ev) =>
            {
            });
            alertDialog.Show();
        }

        /// <summary>
        /// The hardware back key is swallowed, so the toolbar back arrow is the only way to leave
        /// this screen without authorizing.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnStop()
        {
            // This decrement pairs with the increment in OnStart, so the count includes this
            // screen only while it is started.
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
            // When m_isAppWentToBg is set, the passcode sign-in screen opens on top. The flag is
            // then reset, so the sign-in shows once per return to the app.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(intent);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }

        /// <summary>
        /// HomeActivity is started and this screen finished before the preferences are cleared. The
        /// saved member record, username, password and token become empty strings, and IsLogout is
        /// set to "True".
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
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
