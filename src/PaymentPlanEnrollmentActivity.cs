/*
 * Shows the payment-plan screen, choosing between an enrollment page and a plan-summary page from
 * the stored member details. OnCreate reads the member details from shared preferences, starts the
 * summary fetch and shows one page. It then wires the buttons and, if terms have not been
 * accepted, opens the terms screen for a result. The fetched summary is kept in a field; the
 * summary labels and the enroll button both read it. A 401 from either service call clears the
 * stored login and returns to the home screen, and a separate passcode screen is shown when the
 * app comes back from the background.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using System.Collections.Generic;
using System.Net.Http;
using IxteRel.Helper;

using Newtonsoft.Json;
using IxteRel.Models;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Graphics;

namespace IxteRel
{
    [Activity(Label = "PaymentPlanEnrollmentActivity",ScreenOrientation = ScreenOrientation.Portrait,Theme = "@style/SimplicityTheme")]
    public class PaymentPlanEnrollmentActivity : CustomBaseActivity
    {
        Button enrollButton;
        ImageView ivBackButton;

        // enroll page
        RelativeLayout enrollPage, summaryPage;

        // view summary page
        TextView tvSummaryHeader1, summaryLastUpdatedLabel, summaryPlanEnrollment, summaryMinimumPayment, summaryNextDueDate, summaryTotalAmountBalance, summaryTermsConditions;
        // non setup page
        TextView txtPaymentPlanNonSetupInfo, tvPaymentPlanSetup1;

        /// <summary>
        /// Null until the summary fetch returns OK with a body that deserializes; the enroll
        /// handler checks for null before reading it.
        /// </summary>
        AccountSummary summaryResponse;
        private TextView tvStatus, tvTermsSimplicity;

        /// <summary>
        /// Flat string map from the stored member JSON; the keys read here are PayFull, InsuredRid,
        /// FirstName, PlanModifiedDate and PlanEnrollmentDate.
        /// </summary>
        Dictionary<string, string> memberDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PaymentPlanEnrollment);

            // The same preferences file that NavigateToLoginScreen clears on a 401.
            ISharedPreferences appPrefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(appPrefs.GetString("MemberDetails", ""));

            // initializing the pages
            enrollPage = FindViewById<RelativeLayout>(Resource.Id.pageEnrollmentPayment);
            summaryPage = FindViewById<RelativeLayout>(Resource.Id.pageViewSummaryPayment);

            // Started before a page is made visible, so it runs up to its await while OnCreate
            // continues. Its result handling reads summaryPage.Visibility and the summary labels
            // only after the post returns.
            getSummaryData();

            // This is an exact, case-sensitive string compare: only "False" shows the summary
            // page, and any other value, including "false", shows the enrollment page.
            if(memberDetails["PayFull"] == "False")
            {
                //Has a plan setup 
                enrollPage.Visibility = ViewStates.Gone;
                summaryPage.Visibility = ViewStates.Visible;

            }else
            {
                //Does not have a plan setup 
                enrollPage.Visibility = ViewStates.Visible;
                summaryPage.Visibility = ViewStates.Gone;

            }

            // Labels are looked up only for the page that is shown, so the other page's fields
            // stay null.
            if (summaryPage.Visibility == ViewStates.Visible)
            {
                // intializing labels page 2
                tvSummaryHeader1 = FindViewById<TextView>(Resource.Id.tv_summary_header_1_payment);




                summaryLastUpdatedLabel = FindViewById<TextView>(Resource.Id.tv_lastUpdated_payment);
                summaryMinimumPayment = FindViewById<TextView>(Resource.Id.tv_min_payment);
                summaryNextDueDate = FindViewById<TextView>(Resource.Id.tv_nextPaymentDue_payment);
                summaryPlanEnrollment = FindViewById<TextView>(Resource.Id.tv_planEnrollment_payment);
                summaryTermsConditions = FindViewById<TextView>(Resource.Id.tv_Terms_Conditions_summary_payment);
                tvTermsSimplicity = FindViewById<TextView>(Resource.Id.tv_Terms_Conditions_simplicity_payment);
                tvTermsSimplicity.TextFormatted = Android.Text.Html.FromHtml(" for <i>SIMPLICITY</i> Extended Payment Plans");
                summaryTotalAmountBalance = FindViewById<TextView>(Resource.Id.tv_totalBalance_payment);

                // TERMS AND CONDITIONS
                summaryTermsConditions.Click += async (sender, e) =>
                {
                    var parameters = new Dictionary<string, string>();

                    // The request carries an empty Content value and the file name "Payment Plan";
                    // the response is a map whose SuccessPaperlessPDFUrl entry holds the document
                    // location.
                    parameters.Add("Content", "");
                    parameters.Add("FileName", "Payment Plan");

                    var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://api.payments.example/simplicityapi/api/MemberAccountSettings/PaperlessTerms");
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        Dictionary<string, string> res = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                        StopProgress(progressDialog);
                        // If the body deserializes to null, the dialog is already dismissed and
                        // nothing else happens.
                        if (res != null)
                        {
                            if (res["SuccessPaperlessPDFUrl"] != null)
                            {
                                // The URL goes to the document viewer as the PDF_PATH extra.
                                Intent intent = new Intent(this, typeof(DocumentViewerActivity));
                                intent.PutExtra("PDF_PATH", res["SuccessPaperlessPDFUrl"]);
                                StartActivity(intent);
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
                        // A 401 means the session is no longer valid, so stored credentials are
                        // cleared and the user is sent to the home screen.
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }
                };
            }
            else
            {
                // intializing labels page 1
                txtPaymentPlanNonSetupInfo = FindViewById<TextView>(Resource.Id.txt_paymentplan_nonsetup_enroll_payment);
                 tvPaymentPlanSetup1 = FindViewById<TextView>(Resource.Id.tv_plansetup_1_payment);
                txtPaymentPlanNonSetupInfo.TextFormatted = Android.Text.Html.FromHtml("<i>SIMPLICITY </i> Extended Payment Plan Enrollment");
                tvPaymentPlanSetup1.TextFormatted = Android.Text.Html.FromHtml("You can choose to enroll in a <i>Simplicity</i> Extended Payment Plan which will evenly split your total account balance into 12 interest-free monthly payments.");
            }



            // back page
            ivBackButton = FindViewById<ImageView>(Resource.Id.backButtonToolbar);
            ivBackButton.Click += (sender, e) =>
            {
                Finish();
            };


            // enroll button
            enrollButton = FindViewById<Button>(Resource.Id.btn_enroll_payment);
            // The enroll button is wired on both pages, and its handler depends on the summary
            // fetch having succeeded.
            enrollButton.Click += (sender, e) =>
            {
                // Without a summary (its fetch failed) there is no minimum to carry on.
                if (summaryResponse == null)
                {
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    return;
                }
                Intent authIntent = new Intent(this, typeof(PaymentPlanAuthActivity));
                // NewMin is passed as a string and DueDate as returned by the service, for the
                // authorization screen to use.
                authIntent.PutExtra("NewMin", Convert.ToString(summaryResponse.NewMin));
                authIntent.PutExtra("DueDate", summaryResponse.DueDate);
                this.StartActivity(authIntent);
                // Finishing here means that backing out of the authorization screen does not
                // return to this page.
                Finish();
            };


            tvStatus = FindViewById<TextView>(Resource.Id.tv_status);

            // The flag defaults to false, so the terms screen opens whenever it has never been
            // stored as accepted; the reply arrives in OnActivityResult under request code 0.
            if (!appPrefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsIntent = new Intent(this, typeof(TermsConditionActivity));
                termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsIntent, 0);
            }
        }



        /// <summary>
        /// The request code is not checked. A Canceled result closes this activity and the ones
        /// below it in the task, while any other result leaves the screen open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        /// <summary>
        /// Posts the member's InsuredRid and deserializes the reply into AccountSummary. On the
        /// summary page it fills the header, the dates and the amounts.
        /// </summary>
        private async void getSummaryData()
        {
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            var parameters = new Dictionary<string, string>();
            // A member-details map without InsuredRid cannot make this request.
            parameters.Add("insuredRid", memberDetails["InsuredRid"]);
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://api.payments.example/simplicityapi/api/MemberProfile/InsuredSummary");
            String result = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                result = response.Content.ReadAsStringAsync().Result;

                // update for api
                summaryResponse = JsonConvert.DeserializeObject<AccountSummary>(result);

               StopProgress(progressDialog);

                if (summaryResponse != null)
                {
                    if (summaryPage.Visibility == ViewStates.Visible)
                    {
                        tvSummaryHeader1.Text = string.Format("{0}’s SIMPLICITY Extended Payment Plan Summary", memberDetails["FirstName"].Trim());
                        // The two plan dates come from the stored member details, while the due
                        // date and the amounts come from the fetched summary. All of them go
                        // through DataHelper before display.
                        summaryLastUpdatedLabel.Text = String.Format("Last Updated on {0}", DataHelper.checkForMinimumDate(memberDetails["PlanModifiedDate"]));
                        summaryPlanEnrollment.Text = DataHelper.checkForMinimumDate(memberDetails["PlanEnrollmentDate"]);
                        // The minimum payment and the total balance are formatted by different
                        // DataHelper methods; both values are first converted to double.
                        summaryMinimumPayment.Text = DataHelper.checkForNegativeValueReturnZero(Convert.ToDouble(summaryResponse.NewMin));
                        summaryNextDueDate.Text = DataHelper.checkForMinimumDate(summaryResponse.DueDate);
                        summaryTotalAmountBalance.Text = DataHelper.checkForNegativeValue(Convert.ToDouble(summaryResponse.CurrentBalance));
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


        /// <summary>
        /// Hides and then dismisses the dialog; all three paths of each request call this before
        /// they return or navigate.
        /// </summary>
        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void ShowAlert(string title, String alertMsg)
        {
            try
            {
                Android.App.AlertDialog alertDialog = new Android.App.AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
                // The alert can only be closed with its OK button, whose handler is empty, so
                // tapping OK just closes it.
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetButton("OK", (s, ev) =>
                {
                });
                alertDialog.Show();
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }
        #region back button disable
        /// <summary>
        /// The hardware back key does nothing on this screen; the toolbar arrow calls Finish
        /// instead.
        /// </summary>
        public override void OnBackPressed()
        {

        }
        #endregion
        #region background or foregrount
        protected override void OnStop()
        {
            // OnStart increments this shared counter and OnStop decrements it, so it counts
            // started activities that use it.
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
            // When the flag is set, the passcode screen opens on top and the flag is cleared, so
            // it opens once for each return from the background.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(intent);
                m_isAppWentToBg = false;
            }

            base.OnResume();

        }

        public void NavigateToLoginScreen()
        {
            ISharedPreferences appPrefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            // Navigation is started before the preferences are cleared; Apply writes them in the
            // background, after Finish has been called.
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
            this.Finish();
            ISharedPreferencesEditor editor = appPrefs.Edit();
            editor.PutString("IsAppInBackground", "False");
            // MemberDetails, Username, Password and AuthToken are all emptied, and IsLogout is set
            // to "True".
            editor.PutString("MemberDetails", string.Empty);
            editor.PutString("Username", string.Empty);
            editor.PutString("Password", string.Empty);
            editor.PutString("IsLogout", "True");
            editor.PutString("AuthToken", string.Empty);
            editor.Apply();
        }

        #endregion
    }
}
