/*
 * Shows the confirmation after automatic payments are set up and keeps the user on it until they
 * close it. OnCreate reads the confirmation values from the APConfirmationDataDictionary extra and
 * the member profile from shared preferences. It greets the member by first name and builds a
 * sentence from the due date's day, the card description and the card's ending digits. Tapping the
 * help text opens the dialer with the support number, and the same terms check as on other screens
 * runs at the end of OnCreate.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Text;
using System.Collections.Generic;
using Android.Content.PM;
using Newtonsoft.Json;
using IxteRel.Helper;
using Android.Net;

namespace IxteRel
{
    [Activity(Label = "AutomaticPaymentConfirmation", Theme = "@android:style/Theme.Holo.Light.NoActionBar")]
    public class AutomaticPaymentConfirmation : CustomBaseActivity
    {
        private Dictionary<string, string> confirmDictionary;
        private Dictionary<string, string> memberDetails;
        private TextView tvClose;
        private TextView tvAPHeaderName;
        private TextView tvAPcardDetails;
        private TextView tvAutoPayPhoneNumber;
        private Button OkButton;
       
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AutomaticPaymentConfirmation);
            // The extra must hold JSON with dueDate, cardAccountDescription and endingIn keys,
            // since each is read with the indexer.
            confirmDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Intent.GetStringExtra("APConfirmationDataDictionary"));
            ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(preferences.GetString("MemberDetails", ""));
            tvClose = FindViewById<TextView>(Resource.Id.tvAutoPayClose);
            tvAPcardDetails = FindViewById<TextView>(Resource.Id.tvAPcardDetails);
            tvAPHeaderName = FindViewById<TextView>(Resource.Id.tvAPHeaderName);
            tvAutoPayPhoneNumber = FindViewById<TextView>(Resource.Id.tvAutoPayPhoneNumber);
           
            // FromHtml renders the b tags, so the number shows in bold.
            tvAutoPayPhoneNumber.TextFormatted = Html.FromHtml("Please call <b>1-800-555-0100</b> if you have any questions or need any assistance related to your Automatic Payments.");


            tvAutoPayPhoneNumber.Click += (sender, e) =>
            {

                // ActionDial opens the dialer with the number filled in; no call is placed until
                // the user confirms.
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:1-800-555-0100");
               Android.Content.Intent intent = new Android.Content.Intent(Intent.ActionDial, uri);
                StartActivity(intent);
            };

            tvAPHeaderName.Text = string.Format("Congratulations {0}!", memberDetails["FirstName"].Trim());
            // Get the day of the month from the due date
            string dayDate = String.Empty;
            string[] dateArray;
            // The checked due date is split on slashes and its second part is taken as the day, so
            // a month/day/year string such as "07/15/…" yields "15". Without a slash, a single
            // space is passed and the day shows as a dash.
            dateArray = DataHelper.checkForMinimumDate(confirmDictionary["dueDate"]).Split('/');

            dayDate = getDateSubStringForDate(dateArray.Length > 1 ? dateArray[1] : " ");
            tvAPcardDetails.Text = (String.Format("Your amount due will be paid on the {0} of each month using {1} ending in {2} when a charge has been added to your account", dayDate, confirmDictionary["cardAccountDescription"], confirmDictionary["endingIn"]));
            tvClose.Click += (sender, e) =>
            {
                Finish();
            };


            // An unaccepted terms state opens the terms screen, and a cancel there closes the task
            // through OnActivityResult.
            if (!preferences.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent nextScreen = new Intent(this, typeof(TermsConditionActivity));
                nextScreen.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(nextScreen, 0);
            }
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }
        private string getNextMonthDate(string currentDateValue)
        {
            DateTime currentDate;
            DateTime nextMonthDate;
            currentDate = Convert.ToDateTime(currentDateValue);
            nextMonthDate = currentDate.AddMonths(1);
            return nextMonthDate.Date.ToString("MM/dd/yyyy");
        }
        /// <summary>
        /// Adds an ordinal suffix by exact string match and keeps any leading zero: "01" gives
        /// "01st", "22" gives "22nd", and 11, 12 and 13 fall through to "th".
        /// </summary>
        private string getDateSubStringForDate(string dayDate)
        {
            if (dayDate.Equals("1") || dayDate.Equals("01") || dayDate.Equals("21") || dayDate.Equals("31"))
            {
                return String.Format("{0}st",dayDate);
            }
            else if (dayDate.Equals("2") || dayDate.Equals("02") || dayDate.Equals("22"))
            {
                return String.Format("{0}nd", dayDate);
            }
            else if (dayDate.Equals("3") || dayDate.Equals("03") || dayDate.Equals("23"))
            {
                 return String.Format("{0}rd", dayDate);
            }
            else if(dayDate.Equals(" "))
            {
                return String.Format("-");
            }
            else
            {
                return String.Format("{0}th", dayDate);
            }

        }
        //do not allow back press
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Start and stop pair for the shared activity counter; they must stay paired to keep the
        /// count balanced.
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

        /// <summary>
        /// Shows the passcode screen once after the app returns from the background, then clears
        /// the shared flag.
        /// </summary>
        protected override void OnResume()
        {
            if (CustomBaseActivity.m_isAppWentToBg)
            {
                Intent passcodeScreen = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(passcodeScreen);
                CustomBaseActivity.m_isAppWentToBg = false;
            }
            base.OnResume();
        }
    }
}
