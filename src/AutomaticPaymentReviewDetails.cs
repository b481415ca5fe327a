/*
 * Runs the review step of automatic payment enrollment. It reads a JSON dictionary of review data
 * from the launching intent, builds the payment-method and monthly-day text from it, and loads the
 * terms text from the service. Tapping submit opens a Yes/No agreement prompt. Yes posts the
 * payload held under JsonCall in that review data, and on success moves to the confirmation screen
 * with the same review dictionary. Every service call covers the screen with a progress dialog and
 * dismisses it on each outcome; a 401 clears the stored session and returns to the home screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Models;
using IxteRel.Helper;
using System.Net.Http;

namespace IxteRel
{
    [Activity(Label = "AutomaticPaymentReviewDetails", Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class AutomaticPaymentReviewDetails : CustomBaseActivity
    {
        /// <summary>
        /// Review data parsed from the APReviewDataDictionary extra. OnCreate reads endingIn,
        /// isCardOrAccount and dueDate, and the submit handler reads JsonCall. The whole dictionary
        /// is forwarded unchanged to the confirmation screen, so every key must be present or the
        /// indexer throws.
        /// </summary>
        Dictionary<string, string> reviewDictionary;
        /// <summary>
        /// Holds the last parsed enrollment response; only its Success key is read.
        /// </summary>
        Dictionary<string, string> apiResponse;
        TextView tvCardDetails;
        TextView tvDueDate;
        ImageView ivBack;
        Button APReviewSubmitButton;
        /// <summary>
        /// Receives the HTML terms text written by makeAPICallToGetTermsConditions. It scrolls
        /// inside its own bounds because of the ScrollingMovementMethod set in OnCreate.
        /// </summary>
        TextView tvAPTermsConditions;
        TextView tvAPTermsConditionsLabel;
        /// <summary>
        /// The review dictionary is parsed before any text is built from it. The terms request is
        /// started last, after tvAPTermsConditions has been found, because its handler writes into
        /// that view.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AutomaticPaymentReviewPage);

            reviewDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Intent.GetStringExtra("APReviewDataDictionary"));

            tvCardDetails = FindViewById<TextView>(Resource.Id.textViewDueCardDetails);
            tvDueDate = FindViewById<TextView>(Resource.Id.textViewDueDate);
            tvAPTermsConditions = FindViewById<TextView>(Resource.Id.textViewTermsConditions);
            tvAPTermsConditionsLabel = FindViewById<TextView>(Resource.Id.textViewAPTermsConditions);
            // Goes through Html.FromHtml so the <i> tag renders as italics instead of showing as
            // literal text.
            tvAPTermsConditionsLabel.TextFormatted = Html.FromHtml("By accepting the terms and conditions you consent to enrollment in <i>SIMPLICITY</i> Automatic Payments and adhere to the information described below.");
            tvAPTermsConditions.MovementMethod = new ScrollingMovementMethod();
            ivBack = FindViewById<ImageView>(Resource.Id.ivAPBack);
            APReviewSubmitButton = FindViewById<Button>(Resource.Id.buttonAPReviewSubmit);

            var accEndingNumbers = reviewDictionary["endingIn"];
            var accountType = reviewDictionary["isCardOrAccount"];
            // Only an exact "Card Payment" is worded as a card; any other value is worded as a
            // check. For example, endingIn "4321" with "Card Payment" reads "...using Card ending
            // in 4321".
            tvCardDetails.Text = "You are enabling Auto Pay as your payment method using " + (accountType == "Card Payment" ? "Card ending in " : "Check ending in ") + accEndingNumbers;
            var dueDateString = reviewDictionary["dueDate"];
            // The due date is expected as slash-separated with the day second, e.g. "03/21/2024"
            // gives "21" and "21st"; a string without a slash makes dateParts[1] throw.
            String[] dateParts = dueDateString.Split('/');
            tvDueDate.Text = "Your payment will occur on the " + getDateSubStringForDate(dateParts[1]) + " of each month";

            // The enrollment payload is parsed from the JsonCall string only at tap time. It is
            // sent only after the user picks Yes in the agreement prompt.
            APReviewSubmitButton.Click += delegate (object sender, EventArgs e)
            {
                var inputDataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(reviewDictionary["JsonCall"]);

                ShowAuthorisePaymentAlert("", "I Agree to the Terms and Conditions", inputDataDictionary);
            };
            // Back returns explicitly to payment selection and finishes this screen; the hardware
            // back key does nothing here.
            ivBack.Click += delegate (object sender, EventArgs e)
            {
                Intent i = new Intent(this, typeof(AutomaticPaymentSelectPaymentActivity));
                StartActivity(i);
                Finish();

            };
            makeAPICallToGetTermsConditions();

        }

        /// <summary>
        /// Appends an English ordinal suffix by exact string match, covering plain and zero-padded
        /// 1 to 3. For example, "22" gives "22nd", "03" gives "03rd", and "11", "12" and "13" fall
        /// through to "th". Any other spelling, such as one with spaces, also gets "th".
        /// </summary>
        string getDateSubStringForDate(string dayDate)
        {
            if (dayDate.Equals("1") || dayDate.Equals("01") || dayDate.Equals("21") || dayDate.Equals("31"))
            {
                return dayDate + "st";
            }
            else if (dayDate.Equals("2") || dayDate.Equals("02") || dayDate.Equals("22"))
            {
                return dayDate + "nd";
            }
            else if (dayDate.Equals("3") || dayDate.Equals("03") || dayDate.Equals("23"))
            {
                return dayDate + "rd";
            }
            else
            {
                return dayDate + "th";
            }
        }

        /// <summary>
        /// Posts the enrollment and, on a true "Success", forwards the review data to the
        /// confirmation screen; any other answer on a 200 shows a failure alert on this screen.
        /// </summary>
        private async void makeAPICallToUpdateSettings(Dictionary<string, string> dataDictionary)
        {
            // The dialog is shown before the await so it covers the whole request; each branch
            // below dismisses it exactly once before alerting or navigating.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, ServiceReferenceURL.AUTOMATICPAYMENTUPDATESETTINGS);
            string responseString = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = response.Content.ReadAsStringAsync().Result;
                // The body must be a flat JSON object of string values, and Success is indexed
                // directly.
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);
                if (string.IsNullOrEmpty(apiResponse["Success"]))
                {
                    StopProgress(progressDialog);
                    ShowAlert("Payment Status", "Update Unsuccessful");
                    return;
                }

                // Both sides are lowercased, so "True", "true" and "TRUE" all count as success.
                if (apiResponse["Success"].ToLower().Equals("True".ToLower()))
                {
                    StopProgress(progressDialog);

                    Intent i = new Intent(this, typeof(AutomaticPaymentConfirmation));
                    // The confirmation screen receives the original review data, not the server
                    // response.
                    i.PutExtra("APConfirmationDataDictionary", JsonConvert.SerializeObject(reviewDictionary));
                    StartActivity(i);
                    // Finishing removes this screen, so back on the confirmation screen cannot
                    // resubmit from here.
                    Finish();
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

        /// <summary>
        /// Posts an empty string to the terms endpoint and expects a JSON object whose
        /// SuccessAutomaticTerms value is HTML. The view is filled before the dialog is dismissed.
        /// An empty value leaves the view as it was and shows an alert instead.
        /// </summary>
        private async void makeAPICallToGetTermsConditions()
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            var response = await ServicePostDetails.ServiceSecurePostAPIData("" , ServiceReferenceURL.AUTOMATICPAYMENTTERMSCONDITIONS);
            string responseString = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = response.Content.ReadAsStringAsync().Result;
                var deSerializedTextObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);
                if (!string.IsNullOrEmpty(deSerializedTextObject["SuccessAutomaticTerms"]))
                {
                    tvAPTermsConditions.TextFormatted = Html.FromHtml(deSerializedTextObject["SuccessAutomaticTerms"]);
                    StopProgress(progressDialog);
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("", "Unable to fetch data");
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
        /// Hides and then dismisses the dialog; both the enrollment and terms handlers call it on
        /// every path.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Shows a single-button message that an outside touch cannot dismiss; OK just closes it.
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
        /// "No" goes in the SetButton slot and "Yes" in the SetButton2 slot, so on-screen order
        /// follows the platform's layout for those slots. Only Yes starts
        /// makeAPICallToUpdateSettings with the parsed payload. If building or showing the dialog
        /// throws, the generic network alert appears instead.
        /// </summary>
        private void ShowAuthorisePaymentAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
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
                    makeAPICallToUpdateSettings(dataDictionary);
                });

                alert.Show();

            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Decrements the inherited s_activitycounter that OnStart increments; each start is
        /// matched by a stop so the count stays balanced.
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
        /// and the flag is cleared. This makes the prompt appear once per return, before
        /// base.OnResume runs.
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
        /// Left empty so the hardware back key is ignored; the only way out is the on-screen back
        /// image.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Reached on a 401. It opens the home screen, finishes this one, and blanks the stored
        /// member details, username, password and token in User_Info while marking the user as
        /// logged out. Apply commits the edits asynchronously.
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
    }
}
