/*
 * Confirms a payment plan by greeting the member and showing the new minimum payment and its due
 * date. The figures first come from the "NewMin" and "DueDate" extras, passed through the
 * DataHelper checks. Each OnResume then asks the InsuredSummary service for current figures and
 * overwrites the text when an OK reply parses. An Unauthorized reply clears the saved session and
 * sends the user to HomeActivity. As on the payment information screen, unaccepted terms open the
 * terms screen, a cancel there closes the task, and the passcode lock is raised on resume after a
 * trip to the background.
 */
namespace IxteRel
{
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Webkit;
    using Android.Widget;
    using Newtonsoft.Json;
    using IxteRel.Helper;
    using IxteRel.Models;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;


    [Activity(Label = "PaymentPlanConfirmationActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,Theme = "@style/SimplicityTheme")]
    public class PaymentPlanConfirmationActivity : CustomBaseActivity
    {
        TextView tvClose;
        ImageView ivBackButton;
        Dictionary<string, string> memberDetails;
        private string newMinValue;
        private string paymentDueDate;
        private TextView tvPPHeaderName;
        private TextView tvPPHeader2;
        private TextView tvPPAmountDate;
        private TextView tvPPPhoneNumber;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView(Resource.Layout.PaymentPlanConfirmation);
            // Both extras are required: GetStringExtra yields null for a missing one, and the
            // ToString call then throws.
            newMinValue = Intent.GetStringExtra("NewMin").ToString();
            paymentDueDate = Intent.GetStringExtra("DueDate").ToString();
            // check new min is not negative and if negative set it to zero
            newMinValue = DataHelper.checkForNegativeValueReturnZero(Convert.ToDouble(newMinValue));
            paymentDueDate = DataHelper.checkForMinimumDate(paymentDueDate);
            ISharedPreferences prefs = global::Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // MemberDetails must include "FirstName" and "InsuredRid", which are read by key below
            // and again on every OnResume.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            tvClose = FindViewById<TextView>(Resource.Id.tvClose);

            tvClose.Click += delegate {
                Finish();
            };
            tvPPHeaderName = FindViewById<TextView>(Resource.Id.tvPPHeaderName);
            tvPPHeader2 = FindViewById<TextView>(Resource.Id.tvPPHeader2);
            tvPPAmountDate = FindViewById<TextView>(Resource.Id.tvPPAmountDate);
            tvPPPhoneNumber = FindViewById<TextView>(Resource.Id.tvPPPhoneNumber);
            tvPPHeaderName.Text = string.Format("Congratulations {0}!", memberDetails["FirstName"].Trim());
            tvPPAmountDate.Text = string.Format("Your new Minimum Payment Amount* is {0} and is due by {1} to avoid a late fee.", newMinValue,paymentDueDate);
            // FromHtml renders the strong tag as bold text in the TextView.
            tvPPPhoneNumber.TextFormatted = Android.Text.Html.FromHtml("Please call <strong>1-800-555-0102</strong> if you have any questions or need any assistance related to your payment plan.");
            tvPPPhoneNumber.Click += delegate {
                var uri = Android.Net.Uri.Parse("tel:1-800-555-0102");
                // ActionDial only opens the dialer with the number filled in; the user still
                // places the call, so no call permission is needed.
                var intent = new Intent(Intent.ActionDial, uri);
                StartActivity(intent);
            };
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
         {
            Intent termsIntent = new Intent(this, typeof(TermsConditionActivity));
            termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
            StartActivityForResult(termsIntent, 0);
         }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                this.FinishAffinity();
            }
        }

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
       /// As an async void override, everything up to the first await runs inside the lifecycle
       /// call, so base.OnResume and the progress dialog happen at once. The rest continues when
       /// the request completes. This runs on every resume, including returns from the dialer, the
       /// terms screen or the lock screen.
       /// </summary>
       protected override async void OnResume()
       {
         if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(intent);
                m_isAppWentToBg = false;
            }
        base.OnResume();
          
            // Indeterminate, and shown over this screen until one of the three branches below
            // stops it.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("insuredRid", memberDetails["InsuredRid"]);
            var response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://api.simplicity.example/simplicityapi/api/MemberProfile/InsuredSummary");
            var result = string.Empty;
            AccountSummary accountSummaryDetails;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                result = response.Content.ReadAsStringAsync().Result;
                accountSummaryDetails = JsonConvert.DeserializeObject<AccountSummary>(result);
                StopProgress(progressDialog);
                // A reply that parses to null leaves the figures from the intent in place.
                if (accountSummaryDetails != null)
                 {
                    // Applies the same negative-value and date checks as OnCreate, now to the
                    // service's figures; AccountSummary.NewMin must convert to a double.
                    tvPPAmountDate.Text = string.Format("Your new Minimum Payment Amount* is {0} and is due by {1} to avoid a late fee.", DataHelper.checkForNegativeValueReturnZero(Convert.ToDouble(accountSummaryDetails.NewMin)), DataHelper.checkForMinimumDate(accountSummaryDetails.DueDate));
                 }
                
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                StopProgress(progressDialog);
                NavigateToLoginScreen();
            }
            else
            {
                // The figures the screen was started with stay shown.
                StopProgress(progressDialog);
            }
        }
        static void StopProgress(ProgressDialog progressDialog)
        {
            // Hides the dialog and then dismisses it; Dismiss removes it for good.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Back is ignored; tvClose is the way out of this screen.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        /// <summary>
        /// Starts HomeActivity and finishes before clearing the session. Finish only schedules
        /// destruction, so the preference writes after it still run. The member details, user name,
        /// password and auth token are blanked, and "IsLogout" is set to "True".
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
