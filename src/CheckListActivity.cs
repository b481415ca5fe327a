/*
 * Shows the member's saved checking (e-check) accounts in an expandable list and leads to the
 * add-account screen. OnCreate reads the stored member details from the "User_Info" preferences
 * and binds an empty adapter. Each OnResume then posts the insured ID to the card-information
 * service and rebinds the list with the returned accounts, or shows the no-record label. An
 * unauthorized reply clears the stored sign-in data and returns to the home screen. If the terms
 * have not been accepted, the terms screen opens over this one, and cancelling it closes the whole
 * task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Support.V4.Widget;
using Android.Widget;
using IxteRel.Activities;
using IxteRel.Helper;
using System.Net.Http;
using System.Text;
using IxteRel.Models;
using Newtonsoft.Json;
using com.refractored;
using System.Collections.Generic;
using Android.Graphics.Pdf;

namespace IxteRel
{
    [Activity(Label = "Simplicity", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CheckListActivity : CustomBaseActivity
    {
        /// <summary>
        /// Account list from the last load. OnResume resets it to a new empty list before its
        /// request, so the add screen receives at least an empty JSON array.
        /// </summary>
        List<Echeck> myChecks;
        ExpandableListView listView;
        /// <summary>
        /// Insured record ID taken from the stored member details; it is the only non-null field in
        /// the list request.
        /// </summary>
        string insuredRID;
        Dictionary<string, string> memberDetails;
        ImageView ivCheckCancel;
        TextView txtAddCheck;
        TextView tvCheckNoRecord;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CheckingList);

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // The "MemberDetails" preference must hold a JSON object with an "InsuredRid" key, or
            // the lookup on the next line throws and the screen fails to open.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));
            insuredRID = memberDetails["InsuredRid"].ToString();

            ivCheckCancel = FindViewById<ImageView>(Resource.Id.checkBackButton);
            tvCheckNoRecord = FindViewById<TextView>(Resource.Id.tvCheckNoRecord);
            txtAddCheck = FindViewById<TextView>(Resource.Id.txtAddCheck);
            listView = FindViewById<ExpandableListView>(Resource.Id.expandCheckingListView);
            // Bound with no data, so the list stays empty until OnResume has fetched the accounts.
            listView.SetAdapter(new CheckingDataAdapter(this, null, null));

            txtAddCheck.Click += delegate (object sender, EventArgs e)
            {
                var addCheckPage = new Intent(this, typeof(AddChecking));
                // Hands the current account list to the add screen as a JSON string.
                addCheckPage.PutExtra("CheckDetails", JsonConvert.SerializeObject(myChecks));
                this.StartActivity(addCheckPage);
            };

            ivCheckCancel.Click += delegate (object sender, EventArgs e)
            {
                Finish();
            };

            // A missing preference reads as false, which counts as not accepted.
            bool termsConditionsAccepted = prefs.GetBoolean("TermsConditionsAccepted", false);

            if (!termsConditionsAccepted.Equals(true))
            {
                Intent termsCondition = new Intent(this, typeof(TermsConditionActivity));
                termsCondition.PutExtra("Insured", memberDetails["InsuredRid"]);
                // Request code 0; OnActivityResult does not check the code.
                StartActivityForResult(termsCondition, 0);
            }
        }

        /// <summary>
        /// Only a Canceled result acts: FinishAffinity closes this activity and those below it in
        /// the same task. Any other result leaves the screen open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        /// <summary>
        /// Being async void, this returns to the framework at the first await, and the rest runs
        /// when the reply arrives, so the list fills in after the screen is visible. It runs on
        /// every return to the screen, so coming back from the add screen reloads the list.
        /// </summary>
        protected override async void OnResume()
        {
            // When the base class reports that the app went to the background, the PIN sign-in
            // screen is opened on top and the flag is cleared, so the PIN is asked once per
            // return.
            if (m_isAppWentToBg)
            {
                var passcodeSignInPage = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(passcodeSignInPage);
                m_isAppWentToBg = false;
            }
            base.OnResume();
            // The insured ID identifies the member; the four account fields are sent as null.
            Dictionary<string, string> cardListRequest = new Dictionary<string, string>();
            cardListRequest.Add("AccountNumber", null);
            cardListRequest.Add("BankName", null);
            cardListRequest.Add("NameOnAccount", null);
            cardListRequest.Add("RoutingNumber", null);
            cardListRequest.Add("InsuredRid", insuredRID);
            myChecks = new List<Echeck>();

            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(cardListRequest, "https://payments.example/simplicityapi/api/MemberAccountSettings/CardInformationList");
            var stringContent = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                stringContent = await response.Content.ReadAsStringAsync();
                // An OK reply with an empty body leaves the current adapter and label as they
                // were.
                if(stringContent == "")
                {
                    StopProgress(progressDialog);
                }
                else
                {
                    CardInformation cardInformation = JsonConvert.DeserializeObject<CardInformation>(stringContent);
                    myChecks = cardInformation.echeck;
                    StopProgress(progressDialog);
                    // With zero accounts, the no-record label is shown over an empty adapter.
                    if (myChecks.Count > 0)
                    {
                        tvCheckNoRecord.Visibility = ViewStates.Gone;
                        listView.SetAdapter(new CheckingDataAdapter(this, myChecks, memberDetails));
                    }
                    else
                    {
                        tvCheckNoRecord.Visibility = ViewStates.Visible;
                        listView.SetAdapter(new CheckingDataAdapter(this, null, null));
                    }
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // Clears the stored credentials and leaves for the home screen.
                this.NavigateToLoginScreen();
            }
            else
            {
                // Other status codes only close the progress dialog; the list keeps its previous
                // contents and no message is shown.
                StopProgress(progressDialog);
            }
        }

        /// <summary>
        /// Hides and then dismisses the dialog so it is removed from the window.
        /// </summary>
        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// The hardware back key does nothing; the back image, which calls Finish, is the way out.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        /// <summary>
        /// Paired with OnStart: the base-class counter goes up when this screen starts and down
        /// when it stops.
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
        /// Opens the home screen and finishes this one. It then blanks the stored member details,
        /// username, password and auth token, and marks the user as logged out. The edits still run
        /// after Finish, because Finish does not end the method. Apply updates the preferences in
        /// memory at once and writes them to disk in the background.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            var home = new Intent(this, typeof(HomeActivity));
            this.StartActivity(home);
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
