/*
 * Shows the signed-in member's saved cards. OnCreate reads the member details stored as JSON in
 * the User_Info preferences, wires the add and close actions and, if the terms are not yet
 * accepted, opens the terms screen for a result. Every OnResume first sends the user to the PIN
 * screen when CustomBaseActivity's shared background flag is set, then posts the insured id to the
 * card list service and rebuilds the adapter from the reply. myCards is shared between that reload
 * and the add-card action, and OnStart and OnStop keep the shared screen counter that the
 * background check relies on.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxteRel.Helper;
using IxteRel.Models;
using Newtonsoft.Json;

namespace IxteRel
{
    /// <summary>
    /// Lists the member's saved cards in an expandable list and links to adding a new one.
    /// </summary>
    [Activity(Label = "Simplicity", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CardListActivity : CustomBaseActivity
    {
        /// <summary>
        /// Null until the first OnResume, then replaced by a fresh list on each reload and filled
        /// from the reply; the add screen receives whatever it holds at the time of the tap.
        /// </summary>
        List<CreditCard> myCards;
        ExpandableListView listView;
        /// <summary>
        /// Read once in OnCreate from the stored member details and sent with every card list
        /// request.
        /// </summary>
        string insuredRID;
        Dictionary<string, string> memberDetails;
        ImageView ivCardCancel;
        TextView tvAddCard;
        TextView tvCardNoRecord;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CardList);

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Expects the member details saved at sign-in as a JSON object of strings; if nothing
            // is stored or the InsuredRid entry is absent, the next line throws.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));
            insuredRID = memberDetails["InsuredRid"].ToString();

            ivCardCancel = FindViewById<ImageView>(Resource.Id.tvCardCancel);
            tvCardNoRecord = FindViewById<TextView>(Resource.Id.tvCardNoRecord);
            tvAddCard = FindViewById<TextView>(Resource.Id.tvAddCard);
            listView = FindViewById<ExpandableListView>(Resource.Id.cardExpListView);
            // Starts with an empty adapter so the list can draw before the cards arrive in
            // OnResume.
            listView.SetAdapter(new CardListDataAdapter(this, null, null));

            tvAddCard.Click += delegate (object sender, EventArgs e)
            {
                var addCardPage = new Intent(this, typeof(AddNewCard));
                // The add screen checks the new description against this list.
                addCardPage.PutExtra("CardDetails", JsonConvert.SerializeObject(myCards));
                this.StartActivity(addCardPage);
            };

            ivCardCancel.Click += delegate (object sender, EventArgs e)
            {
                Finish();
            };

            bool termsConditionsAccepted = prefs.GetBoolean("TermsConditionsAccepted", false);

            // Until the terms are accepted, the terms screen opens on top of the list and its
            // outcome arrives in OnActivityResult.
            if (!termsConditionsAccepted.Equals(true))
            {
                Intent termsCondition = new Intent(this, typeof(TermsConditionActivity));
                termsCondition.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsCondition, 0);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Every request code is treated alike: cancelling the terms closes this screen and the
            // ones beneath it in the task, so the cards cannot be used without acceptance.
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        /// <summary>
        /// The cards reload every time the page resumes, so returning from the add or edit screen
        /// shows the change.
        /// </summary>
        protected override async void OnResume()
        {
            // Set by CustomBaseActivity.OnStop once no screen is started; the PIN screen is
            // started and the flag cleared, so it is asked for once per return from the
            // background.
            if (m_isAppWentToBg)
            {
                var passcodeSignInPage = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(passcodeSignInPage);
                m_isAppWentToBg = false;
            }
            base.OnResume();
            Dictionary<string, string> cardListRequest = new Dictionary<string, string>();
            // The bank fields go out as JSON nulls, since the serializer keeps nulls, next to the
            // insured id that selects the member.
            cardListRequest.Add("AccountNumber", null);
            cardListRequest.Add("BankName", null);
            cardListRequest.Add("NameOnAccount", null);
            cardListRequest.Add("RoutingNumber", null);
            cardListRequest.Add("InsuredRid", insuredRID);
            // Reset before the request, so a failed or empty reply leaves an empty list rather
            // than the previous cards.
            myCards = new List<CreditCard>();

            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(cardListRequest, "https://payments.example/simplicityapi/api/MemberAccountSettings/CardInformationList");
            var stringContent = string.Empty;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                stringContent = await response.Content.ReadAsStringAsync();
                // An empty 200 body only closes the spinner; the adapter already set stays in
                // place.
                if (stringContent == "")
                {
                    StopProgress(progressDialog);
                }
                else
                {
                    CardInformation cardInformation = JsonConvert.DeserializeObject<CardInformation>(stringContent);
                    // A reply without a card list counts as no cards.
                    myCards = cardInformation.creditCard ?? new List<CreditCard>();
                    StopProgress(progressDialog);
                    // With cards, the adapter gets both the cards and the member details; with
                    // none, the empty adapter comes back and the no-record text shows.
                    if (myCards.Count > 0)
                    {
                        tvCardNoRecord.Visibility = ViewStates.Gone;
                        listView.SetAdapter(new CardListDataAdapter(this, myCards, memberDetails));
                    }
                    else
                    {
                        tvCardNoRecord.Visibility = ViewStates.Visible;
                        listView.SetAdapter(new CardListDataAdapter(this, null, null));
                    }
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // A 401 means the saved token was refused; the session is dropped and the user
                // returns to HomeActivity.
                this.NavigateToLoginScreen();
            }
            else
            {
                StopProgress(progressDialog);
            }
        }

        static void StopProgress(ProgressDialog progressDialog)
        {
            // Hide and then Dismiss remove the spinner and release the dialog.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// Back is ignored; the cancel icon's Finish is the way out.
        /// </summary>
        public override void OnBackPressed()
        {
        }
        protected override void OnStop()
        {
            // Decrements before base.OnStop, so the background check there already counts this
            // screen as stopped; for example, with one screen started the counter falls to 0 and
            // the flag is set.
            s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            // Increments before base.OnStart; while any screen is started the counter stays above
            // zero and OnStop sets no background flag.
            s_activitycounter++;
            base.OnStart();
        }
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            var home = new Intent(this, typeof(HomeActivity));
            this.StartActivity(home);
            Finish();

            // Empties the stored details, credentials and token and sets IsLogout; since
            // ServiceSecurePostAPIData reads AuthToken on every call, later posts carry an empty
            // bearer token until the next sign-in.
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
