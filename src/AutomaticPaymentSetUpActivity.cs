/*
 * Shows the member's automatic payment status using member details stored as JSON in the User_Info
 * preferences. The stored IsAutomaticPay flag picks one of two layouts: an enrollment intro with a
 * button to payment selection, or a summary with edit, cancel, terms and call actions. A summary
 * request fills the summary fields when it answers. Cancelling posts a settings update with
 * Automate "False", and on success a confirmation dialog closes the screen. If terms have not been
 * accepted, a terms screen is started for a result, and a cancel there closes the whole task.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Helper;
using IxteRel.Models;
using Android.Net;

namespace IxteRel
{
    [Activity(Label = "AutomaticPaymentSetUpActivity", Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class AutomaticPaymentSetUpActivity : CustomBaseActivity
    {
        /// <summary>
        /// Parsed from the MemberDetails preference. IsAutomaticPay, InsuredRid, FirstName and
        /// emailaddress are indexed directly, so each must be present.
        /// </summary>
        Dictionary<string, string> memberDetails;
        /// <summary>
        /// The field initializer reads the preferences through Application.Context, so it works
        /// before OnCreate runs.
        /// </summary>
        ISharedPreferences pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
        ImageView ivAutoPaymentBack;
        /// <summary>
        /// These summary views are found only in the enrolled branch of OnCreate and stay null
        /// otherwise. getSummaryData writes them only while that layout is visible.
        /// </summary>
        TextView tvAPSummaryHeaderName;
        TextView tvAPLastUpdatedLabel;
        TextView tvAPPaymentMethod;
        TextView tvAutoPayAmountDue;
        TextView tvAutoPayScheduledfor;
        TextView tvAutoPayTNC;
        TextView tvPhoneNumber;
        Button  APEditButton;
        Button APCancelButton;
        /// <summary>
        /// Filled by getSummaryData and read only there.
        /// </summary>
        AccountSummary summaryResponse;

        /// <summary>
        /// Views of the not-enrolled layout; they are found only when IsAutomaticPay is false and
        /// are left null otherwise.
        /// </summary>
        TextView tvAutoPayNonSetupInfo;
        TextView tvAutoPayNonSetup1;
        TextView tvAutoPayNonSetup2;
        Button APSelectPaymentButton;
        RelativeLayout rlAutoPayNonSetup;
        RelativeLayout rlAutoPaySetup;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.AutomaticPaymentSetUpPage);

            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(pref.GetString("MemberDetails", ""));
            // memberDetails must be parsed first, because getSummaryData reads InsuredRid before
            // its first await. The layouts it checks after the await are looked up further down in
            // OnCreate.
            getSummaryData();

            rlAutoPayNonSetup = FindViewById<RelativeLayout>(Resource.Id.rlAutoPayNonSetup);
            rlAutoPaySetup = FindViewById<RelativeLayout>(Resource.Id.rlAutoPaySetup);

            ivAutoPaymentBack = FindViewById<ImageView>(Resource.Id.ivAPBack);
            ivAutoPaymentBack.Click += delegate (object sender, EventArgs e)
            {
                Finish();
            };

            // The comparison ignores case, so only "false" in any case picks the not-enrolled
            // layout. Any other value, including an empty one, shows the summary layout.
            if (memberDetails["IsAutomaticPay"].ToLower().Equals("False".ToLower()))
            {
                rlAutoPaySetup.Visibility = ViewStates.Gone;
                rlAutoPayNonSetup.Visibility = ViewStates.Visible;
                tvAutoPayNonSetupInfo = FindViewById<TextView>(Resource.Id.textViewAutopayNonSetupInfo);
                tvAutoPayNonSetup1 = FindViewById<TextView>(Resource.Id.textViewAPNonSetup1);
                tvAutoPayNonSetup2 = FindViewById<TextView>(Resource.Id.textViewAPNonSetup2);
                APSelectPaymentButton = FindViewById<Button>(Resource.Id.buttonSelectPayment);

                // HTML is used here only so the <i> tags render as italics.
                tvAutoPayNonSetupInfo.TextFormatted = Html.FromHtml(" <i>SIMPLICITY</i> Automatic Payment Enrollment");
                tvAutoPayNonSetup1.TextFormatted = Html.FromHtml("With <i>SIMPLICITY</i> Automatic Payments the full amount due for charges to your  <i>SIMPLICITY</i> account will automatically be debited using a payment method of your choice on the due date specified on your  <i>SIMPLICITY</i> Statement.A reminder will be sent to your email address 10 days before each automatic payment is initiated.");
                tvAutoPayNonSetup2.TextFormatted = Html.FromHtml("If you would like to set up automatic payments for your  <i>SIMPLICITY</i> account, please begin by selecting your payment method below.");

                // Moves on to payment selection and finishes this screen, so the status is rebuilt
                // the next time the screen is opened.
                APSelectPaymentButton.Click += delegate (object sender, EventArgs e)
                {
                    Intent i = new Intent(this, typeof(AutomaticPaymentSelectPaymentActivity));
                    StartActivity(i);
                    Finish();
                };


            }
            else
            {
                rlAutoPaySetup.Visibility = ViewStates.Visible;
                rlAutoPayNonSetup.Visibility = ViewStates.Gone;
                tvAPSummaryHeaderName = FindViewById<TextView>(Resource.Id.textViewAPSummaryHeaderName);
                tvAPLastUpdatedLabel = FindViewById<TextView>(Resource.Id.textViewAPLastUpdatedLabel);
                tvAPPaymentMethod = FindViewById<TextView>(Resource.Id.textViewAPPaymentMethod);
                tvAutoPayAmountDue = FindViewById<TextView>(Resource.Id.textViewAutoPayAmountDue);
                tvAutoPayScheduledfor = FindViewById<TextView>(Resource.Id.textViewAutoPayScheduledfor);
                tvAutoPayTNC = FindViewById<TextView>(Resource.Id.textViewAutoPayTNC);
                tvPhoneNumber = FindViewById<TextView>(Resource.Id.textViewPhoneNumber);
                // The HTML strong tag makes the number render bold.
                tvPhoneNumber.TextFormatted = Html.FromHtml("Please call<strong>1-800-555-0100 </strong>if you have any questions or need any assistance related to your Automatic Payments.");

                // ActionDial opens the dialer with the number filled in; it does not place the
                // call itself.
                tvPhoneNumber.Click += delegate (object sender, EventArgs e)
                {
                    Android.Net.Uri number = Android.Net.Uri.Parse("tel:1-800-555-0100");
                    Intent callIntent = new Intent(Intent.ActionDial, number);
                    StartActivity(callIntent);
                };

                // Posts Content and FileName to fetch a document address, then opens it in
                // DocumentViewerActivity. The address is passed under the PDF_PATH extra, which
                // that screen requires.
                tvAutoPayTNC.Click += async delegate (object sender, EventArgs e)
                {
                    Dictionary<string, string> dataDict = new Dictionary<string, string>();
                    dataDict.Add("Content", "");
                    dataDict.Add("FileName", "Automatic Payment");
                    ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                    System.Net.Http.HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDict, "https://portal.example/simplicityapi/api/MemberAccountSettings/PaperlessTerms");
                    string responseString = string.Empty;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        responseString = response.Content.ReadAsStringAsync().Result;
                        var pdfResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);
                        // The dialog is dismissed before the body is checked, so every 200 path
                        // closes it. This includes a null body, which then shows nothing further.
                        StopProgress(progressDialog);
                        if (pdfResponse != null)
                        {
                            // Only a present but null SuccessPaperlessPDFUrl value takes the alert
                            // branch.
                            if (pdfResponse["SuccessPaperlessPDFUrl"] != null)
                            {
                                Intent i = new Intent(this, typeof(DocumentViewerActivity));
                                i.PutExtra("PDF_PATH", pdfResponse["SuccessPaperlessPDFUrl"]);
                                StartActivity(i);
                            }
                            else
                            {
                                
                                ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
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
                };

                APEditButton = FindViewById<Button>(Resource.Id.buttonEdit);
                APCancelButton = FindViewById<Button>(Resource.Id.buttonCancel);

                // Editing reuses the enrollment flow starting at payment selection, and this
                // screen is finished.
                APEditButton.Click += delegate (object sender, EventArgs e)
                {
                    Intent i = new Intent(this, typeof(AutomaticPaymentSelectPaymentActivity));
                    StartActivity(i);
                    Finish();
                };
                // Cancellation always goes through a Yes/No confirmation first; nothing is posted
                // from this handler.
                APCancelButton.Click += delegate (object sender, EventArgs e)
                {
                    ShowCancellationAlert("Warning", "Are You Sure You Want to Cancel your Automatic Payments enrollment ?");
                };

                // HTML is used so the <i> tags render as italics; FirstName is taken from the
                // stored member details.
                tvAPSummaryHeaderName.TextFormatted = Html.FromHtml(memberDetails["FirstName"] + "’s <i>SIMPLICITY</i> Automatic Payment Summary");


            }
            // Checked on every creation. Until TermsConditionsAccepted is true, the terms screen
            // is started with request code 0 and the member's InsuredRid under Insured.
            if (!pref.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent i = new Intent(this, typeof(TermsConditionActivity));
                i.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(i, 0);
            }
        }
        /// <summary>
        /// Any Canceled result, whatever the request code, closes this screen and every activity
        /// below it in the task through FinishAffinity. Other results leave the screen as it is.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                this.FinishAffinity();
            }
        }

        #region GetSummaryData
        /// <summary>
        /// The dialog is dismissed on every answer; a 401 then goes to sign-in, and any other
        /// status but 200 shows the network alert.
        /// </summary>
        async void getSummaryData()
        {
            // The dialog is shown before the request is built, so it is already visible while
            // InsuredRid is read and the post is awaited.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            Dictionary<string, string> dataDict = new Dictionary<string, string>();
            dataDict.Add("insuredRid", memberDetails["InsuredRid"]);
            System.Net.Http.HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDict, "https://portal.example/simplicityapi/api/MemberProfile/InsuredSummary");
            string responseString = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = response.Content.ReadAsStringAsync().Result;
                summaryResponse = JsonConvert.DeserializeObject<AccountSummary>(responseString);
                StopProgress(progressDialog);

                if (summaryResponse != null)
                {

                    // Fields are filled only for the enrolled layout; in the other layout these
                    // views were never looked up.
                    if (rlAutoPaySetup.Visibility == ViewStates.Visible)
                    {
                        tvAPLastUpdatedLabel.Text = string.Format("Last Updated on: {0}", DataHelper.checkForMinimumDate(summaryResponse.AutomaticModifiedDate));
                        tvAPPaymentMethod.Text = summaryResponse.CardDetails;
                        tvAutoPayAmountDue.Text = DataHelper.checkForNegativeValueReturnZero(Convert.ToDouble(summaryResponse.NewMin));
                        tvAutoPayScheduledfor.Text = DataHelper.checkForMinimumDate(summaryResponse.DueDate);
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
        #endregion

        #region Progress loader
        /// <summary>
        /// Hides and then dismisses the dialog; every branch of the three service handlers here
        /// calls it once.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        #endregion

        #region Alert
        /// <summary>
        /// Shows a single-button message that an outside touch cannot dismiss; OK just closes it.
        /// Both dialog builders below fall back to it when they throw.
        /// </summary>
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
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// Shown after a successful cancellation, and an outside touch does not dismiss it. Its
        /// Continue button is the step that finishes this screen.
        /// </summary>
        private void ShowAPCancellationConfirmationAlert()
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();

                alert.SetTitle("Automatic payment Cancellation Confirmed");
                alert.SetMessage("Please be sure that you make any outstanding payments on your account by the Due Date identified in your most recent SIMPLICITY Statement to ensure that your account doesn't fall into Past Due status.");
                alert.SetCanceledOnTouchOutside(false);

                alert.SetButton("Continue", (s, ev) =>
                {
                    Finish();
                   
                });

                alert.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// "No" goes in the SetButton slot and "Yes" in the SetButton2 slot. Only Yes runs
        /// makeCalltoCancelAutomaticPayments. If building the dialog throws, the generic network
        /// alert appears instead.
        /// </summary>
        private void ShowCancellationAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();

                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("No", (s, ev) =>
                {

                });

                alert.SetButton2("Yes", (s, ev) =>
                {
                    makeCalltoCancelAutomaticPayments();
                });

                alert.Show();

            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }
        #endregion 

        #region APICall

        /// <summary>
        /// Posts to the same update-settings endpoint as enrollment, with Automate "False" and the
        /// payment fields null. The member is identified by values from memberDetails. The keys
        /// sent (InsuredRID, emailAddress) are spelled differently from the keys they are read from
        /// (InsuredRid, emailaddress).
        /// </summary>
        public async void makeCalltoCancelAutomaticPayments()
        {
            Dictionary<string, string> dataDictionary = new Dictionary<string, string>();

            dataDictionary.Add("CardNumber", null);
            dataDictionary.Add("AccountNumber", null);
            dataDictionary.Add("Automate", "False");
            dataDictionary.Add("Amount", "True");
            dataDictionary.Add("InsuredRID", memberDetails["InsuredRid"]);
            dataDictionary.Add("PaymentType", null);
            dataDictionary.Add("InsuredPaymentSettingRID", null);
            dataDictionary.Add("emailAddress", memberDetails["emailaddress"]);
            dataDictionary.Add("FirstName", memberDetails["FirstName"]);
            dataDictionary.Add("Description", null);
            dataDictionary.Add("AccountEndingIn", null);
            dataDictionary.Add("IsPaymentPlanUpdate", "False");
            // The payload is built before the dialog appears, so a missing memberDetails key
            // throws before anything is shown.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            System.Net.Http.HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, ServiceReferenceURL.AUTOMATICPAYMENTUPDATESETTINGS);
            string responseString = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = response.Content.ReadAsStringAsync().Result;
                // Result handling matches enrollment, but Success is indexed directly, so a body
                // without that key throws.
                var updateResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);
                // Same result handling as enrollment: an empty value or anything but "true" in any
                // case is treated as a failure and shown on this screen.
                if (string.IsNullOrEmpty(updateResponse["Success"]))
                {
                    StopProgress(progressDialog);
                    ShowAlert("Payment Status", "Update Unsuccessful");
                    return;
                }

                if (updateResponse["Success"].ToLower().Equals("True".ToLower()))
                {
                    StopProgress(progressDialog);
                    // This screen is not finished here; the confirmation dialog's Continue button
                    // finishes it.
                    ShowAPCancellationConfirmationAlert();
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("Payment Status", "Update Unsuccessful");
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

        #endregion

        #region Aatomatic logout to login screen added tp AutomaticPayment Screens

        /// <summary>
        /// Decrements the inherited s_activitycounter that OnStart increments, keeping the two
        /// balanced.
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
        /// When the inherited m_isAppWentToBg flag is set, the passcode screen is started on top
        /// and the flag is cleared. The flag is checked before base.OnResume runs.
        /// </summary>
        protected override void OnResume()
        {

            if (m_isAppWentToBg)
            {
                Intent i = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(i);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }

        /// <summary>
        /// Reached on a 401. It opens the home screen, finishes this one, and blanks the stored
        /// member details, credentials and token while marking the user as logged out. Apply writes
        /// asynchronously.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var pref = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent i = new Intent(this, typeof(HomeActivity));
            StartActivity(i);
            Finish();
            ISharedPreferencesEditor prefEditor = pref.Edit();
            prefEditor.PutString("IsAppInBackground", "False");
            prefEditor.PutString("MemberDetails", string.Empty);
            prefEditor.PutString("Username", string.Empty);
            prefEditor.PutString("Password", string.Empty);
            prefEditor.PutString("IsLogout", "True");
            prefEditor.PutString("AuthToken", string.Empty);
            prefEditor.Apply();
        }
        #endregion
    }
}
