/*
 * Lets a member choose the saved card or checking account used for automatic payments, then hands
 * that choice to the review screen. OnCreate reads the stored member details and wires the pickers
 * and buttons. If acceptance is not yet recorded, it also starts the terms screen for a result.
 * OnResume fetches the member's saved cards and accounts into myCards and pre-selects the one
 * flagged as automatic. The text of two views holds the current selection, which the Next handler
 * reads back, matches against myCards and serialises for the review activity. DataHelper holds
 * static formatters for money amounts and a placeholder date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Models;
using IxteRel.Helper;
using System.Net.Http;
using Android.Net;
using System.IO;

namespace IxteRel
{
    /// <summary>
    /// The texts of SelectPaymentMethod and useCardAccountEndingIn hold the current selection, so
    /// every handler below reads and writes that text rather than a separate field.
    /// </summary>
    [Activity(Label = "AutomaticPaymentSelectPaymentActivity", Theme = ("@android:style/Theme.Holo.Light.NoActionBar"))]
    public class AutomaticPaymentSelectPaymentActivity : CustomBaseActivity
    {
        Button APNextButton;
        ImageView ivBackButton;
        TextView SelectPaymentMethod;
        TextView titleUseCardEnding;
        TextView useCardAccountEndingIn;
        TextView EnterNewCardInfor;
        TextView APLastUpdatedLabel;

        /// <summary>
        /// Filled in OnCreate from the "MemberDetails" preference; the InsuredRid, emailaddress and
        /// FirstName keys are read later, and a missing key throws KeyNotFoundException.
        /// </summary>
        Dictionary<string, string> memberDetails;

        // Empty until the fetch in OnResume answers, so a failed fetch leaves nothing to pick.
        PayNowAllResponse myCards = new PayNowAllResponse { creditCard = new List<CreditCard>(), echeck = new List<Echeck>() };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.APSelectPaymentMethod);

            var prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // GetString falls back to an empty string when nothing is stored, and Json.NET turns
            // that into a null dictionary rather than an empty one.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            APNextButton = FindViewById<Button>(Resource.Id.APNextButton);
            ivBackButton = FindViewById<ImageView>(Resource.Id.ivBackButton);
            SelectPaymentMethod = FindViewById<TextView>(Resource.Id.SelectPaymentMethod);
            useCardAccountEndingIn = FindViewById<TextView>(Resource.Id.useCardAccountEndingIn);
            EnterNewCardInfor = FindViewById<TextView>(Resource.Id.EnterNewCardInfor);
            APLastUpdatedLabel = FindViewById<TextView>(Resource.Id.APLastUpdatedLabel);
            titleUseCardEnding = FindViewById<TextView>(Resource.Id.titleUseCardEnding);

            // Going back opens a new set-up screen and finishes this one, so this screen is not
            // left on the stack behind it.
            ivBackButton.Click += delegate
            {
                var setUpIntent = new Intent(this, typeof(AutomaticPaymentSetUpActivity));
                StartActivity(setUpIntent);
                Finish();

            };

            // Checks run in order: first that a method is chosen, then that an entry is picked for
            // the chosen method; each failure shows an alert and returns before myCards is
            // searched.
            APNextButton.Click += delegate
            {
                if (SelectPaymentMethod.Text.Length == 0)
                {
                    ShowAlert("Error", "Please select your Payment Method");
                    return;
                }

                if (SelectPaymentMethod.Text == "Card Payment" && useCardAccountEndingIn.Text.Length == 0)
                {
                    ShowAlert("Error", "Please select your Card details");
                    return;
                }

                if (SelectPaymentMethod.Text == "Check Payment" && useCardAccountEndingIn.Text.Length == 0)
                {
                    ShowAlert("Error", "Please select your Account details");
                    return;
                }


                // The picked entry is built as number, a hyphen, then description, so splitting at
                // the first '-' gives the number at index 0 and the whole description, hyphens and
                // all, at index 1.
                string[] numberAndDescription = useCardAccountEndingIn.Text.Split(new[] { '-' }, 2);

                // dictParameters is serialised into the JsonCall entry of reviewDetails, so the
                // review screen receives the request parameters as one nested JSON string.
                Dictionary<string, string> dictParameters = new Dictionary<string, string>();
                Dictionary<string, string> reviewDetails;
                if (SelectPaymentMethod.Text == "Card Payment")
                {

                    // Both parts must match, so two saved cards with the same number but different
                    // descriptions stay distinct. For example, picking "1234-Home" searches for
                    // number "1234" and description "Home". Only the first match is used.
                    var matchingCards = myCards.creditCard.Where(n => n.cardNumber == numberAndDescription[0] && n.Description == numberAndDescription[1]).ToList();


                    // The card branch puts the setting RID in CardNumber and leaves AccountNumber
                    // null. The account branch mirrors this, so exactly one of the two keys
                    // carries a value.
                    dictParameters.Add("CardNumber", Convert.ToString(matchingCards[0].InsuredPaymentSettingRID));
                    dictParameters.Add("AccountNumber", null);
                    dictParameters.Add("Automate", "True");
                    dictParameters.Add("Amount", "True");
                    dictParameters.Add("InsuredRID", memberDetails["InsuredRid"]);
                    dictParameters.Add("PaymentType", matchingCards[0].PaymentType);
                    dictParameters.Add("InsuredPaymentSettingRID", Convert.ToString(matchingCards[0].InsuredPaymentSettingRID));
                    dictParameters.Add("emailAddress", memberDetails["emailaddress"]);
                    dictParameters.Add("FirstName", memberDetails["FirstName"]);
                    dictParameters.Add("Description", matchingCards[0].Description);
                    dictParameters.Add("AccountEndingIn", matchingCards[0].cardNumber);
                    dictParameters.Add("IsPaymentPlanUpdate", "False");

                }
                else
                {

                    // Same number-and-description match as the card branch, run against the eCheck
                    // list and its AccountNumber.
                    var matchingAccounts = myCards.echeck.Where(n => n.AccountNumber == numberAndDescription[0] && n.Description == numberAndDescription[1]).ToList();

                    dictParameters.Add("CardNumber", null);
                    dictParameters.Add("AccountNumber", Convert.ToString(matchingAccounts[0].InsuredPaymentSettingRID));
                    dictParameters.Add("Automate", "True");
                    dictParameters.Add("Amount", "True");
                    dictParameters.Add("InsuredRID", memberDetails["InsuredRid"]);
                    dictParameters.Add("PaymentType", matchingAccounts[0].PaymentType);
                    dictParameters.Add("InsuredPaymentSettingRID", Convert.ToString(matchingAccounts[0].InsuredPaymentSettingRID));
                    dictParameters.Add("emailAddress", memberDetails["emailaddress"]);
                    dictParameters.Add("FirstName", memberDetails["FirstName"]);
                    dictParameters.Add("Description", matchingAccounts[0].Description);
                    dictParameters.Add("AccountEndingIn", matchingAccounts[0].AccountNumber);
                    dictParameters.Add("IsPaymentPlanUpdate", "False");
                }



                // endingIn and cardAccountDescription come from the split picker text, not from
                // the matched record, and dueDate comes from the last successful fetch.
                reviewDetails = new Dictionary<string, string>();
                reviewDetails.Add("endingIn", numberAndDescription[0]);
                reviewDetails.Add("isCardOrAccount", SelectPaymentMethod.Text);
                reviewDetails.Add("dueDate", myCards.DueDate);
                reviewDetails.Add("cardAccountDescription", numberAndDescription[1]);
                reviewDetails.Add("JsonCall", JsonConvert.SerializeObject(dictParameters));

                var reviewIntent = new Intent(this, typeof(AutomaticPaymentReviewDetails));

                // Everything travels as one JSON string under APReviewDataDictionary, and this
                // screen finishes once the review screen is started.
                reviewIntent.PutExtra("APReviewDataDictionary", JsonConvert.SerializeObject(reviewDetails));

                StartActivity(reviewIntent);
                Finish();

            };

            // Picking a method clears the entry text, so an entry picked under one method can
            // never be submitted under the other.
            SelectPaymentMethod.Click += delegate
            {
                PopupMenu methodMenu = new PopupMenu(this, SelectPaymentMethod);

                methodMenu.Menu.Add(0, 0, 0, "Card Payment");
                methodMenu.Menu.Add(0, 1, 0, "Check Payment");

                methodMenu.Inflate(Resource.Menu.popup_menu);
                methodMenu.MenuItemClick += (sender, e) =>
                {
                    Console.WriteLine("{0} selected", e.Item.TitleFormatted);
                    // The menu title becomes the selection, which the other handlers compare
                    // literally against "Card Payment" and "Check Payment".
                    SelectPaymentMethod.Text = e.Item.TitleFormatted.ToString();

                    if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        titleUseCardEnding.Text = "Use Card Ending In:";
                        EnterNewCardInfor.Text = "Enter New Card Information";
                        useCardAccountEndingIn.Text = "";

                    }
                    else
                    {
                        titleUseCardEnding.Text = "Use Account Ending In:";
                        EnterNewCardInfor.Text = "Enter New Account Information";
                        useCardAccountEndingIn.Text = "";
                    }


                };

                methodMenu.DismissEvent += (sender, e) =>
                {
                    Console.WriteLine("menu dismissed");
                };

                methodMenu.Show();
            };

            // Entries are written as number, '-', description, the shape the Next handler splits,
            // and each item id is its list index. Until a fetch succeeds, both lists are empty and
            // no saved entries are added. Any method text other than "Card Payment" lists checking
            // accounts.
            useCardAccountEndingIn.Click += delegate
            {

                PopupMenu ccDropDown = new PopupMenu(this, SelectPaymentMethod);


                if (SelectPaymentMethod.Text.Length == 0)
                {
                    ShowAlert("Alert!", "Please select your Payment Method");
                    return;
                }

                if (SelectPaymentMethod.Text == "Card Payment") //Its Returns Credit card
                {
                    List<CreditCard> cardList = myCards.creditCard;
                    for (int i = 0; i < cardList.Count; i++)
                    {
                        ccDropDown.Menu.Add(0, i, 0, cardList[i].cardNumber + "-" + cardList[i].Description);
                    }
                }
                else // Its for ECheck
                {
                    List<Echeck> eCheckList = myCards.echeck;

                    for (int i = 0; i < eCheckList.Count; i++)
                    {
                        ccDropDown.Menu.Add(0, i, 0, eCheckList[i].AccountNumber + "-" + eCheckList[i].Description);
                    }

                }

                ccDropDown.Inflate(Resource.Menu.popup_menu);
                ccDropDown.MenuItemClick += (sender, e) =>
                {
                    Console.WriteLine("{0} selected", e.Item.TitleFormatted);
                    useCardAccountEndingIn.Text = e.Item.TitleFormatted.ToString();
                };

                ccDropDown.DismissEvent += (sender, e) =>
                {
                    Console.WriteLine("menu dismissed");
                };
                ccDropDown.Show();
            };

            // Opens the add screen for the current method and passes it the existing list as JSON;
            // with no method chosen, the card screen opens. This screen is not finished, so
            // OnResume refetches the lists when the user returns.
            EnterNewCardInfor.Click += delegate
            {
                if (SelectPaymentMethod.Text == "Check Payment")
                {
                    var addCheckingIntent = new Intent(this, typeof(AddChecking));
                    addCheckingIntent.PutExtra("CheckDetails", JsonConvert.SerializeObject(myCards.echeck));
                    StartActivity(addCheckingIntent);
                }
                else
                {
                    var addCardIntent = new Intent(this, typeof(AddNewCard));
                    addCardIntent.PutExtra("CardDetails", JsonConvert.SerializeObject(myCards.creditCard));
                    StartActivity(addCardIntent);
                }
            };

            // Runs after every handler is wired. The terms screen writes this flag on submit, and
            // its result comes back to OnActivityResult with request code 0.
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                var termsIntent = new Intent(this, typeof(TermsConditionActivity));
                termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsIntent, 0);
            }
        }

        //if terms and conditions accepted it will stay where it is, else the activity stack is closed.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            //Terms and Conditions were declined, so close the activity stack
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        /// <summary>
        /// Modal alert whose OK button only closes it; touching outside the alert does not dismiss
        /// it.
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


        //Stops a dialog progress
        private static void StopProgress(ProgressDialog progressDialog)
        {
            // Each status branch in OnResume calls this exactly once before it alerts, navigates
            // or returns.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// OnStop and OnStart change the shared s_activitycounter in pairs, so the count rises
        /// while this screen is started and falls when it stops.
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
        /// Runs on first show and again whenever a screen started from here returns, so the saved
        /// lists are refetched each time. The passcode screen is started before base.OnResume, and
        /// the fetch still runs behind it.
        /// </summary>
        protected override async void OnResume()
        {
            if (m_isAppWentToBg)
            {
            //If the app was in the background then lock users into the passcode screen they were remebered previously
            Intent logInIntent = new Intent(this, typeof(PasscodeSignInActivity));
                StartActivity(logInIntent);

                m_isAppWentToBg = false;
            }

            base.OnResume();

            // Only InsuredRid carries a value; the other keys are sent as nulls.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("AccountNumber", null);
            parameters.Add("BankName", null);
            parameters.Add("NameOnAccount", null);
            parameters.Add("RoutingNumber", null);
            parameters.Add("InsuredRid", memberDetails["InsuredRid"]);

            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            var responseObj = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://view.paymentapi.example/simplicityapi/api/MemberAccountSettings/CardInformationList");

            //Fetching response data from JSON API
            var jsonContent = string.Empty;
            if (responseObj.StatusCode == System.Net.HttpStatusCode.OK)
            {
                jsonContent = responseObj.Content.ReadAsStringAsync().Result;
                // An empty body leaves myCards as it was and says so.
                if (jsonContent == "")
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    return;
                }
                else
                {
                    // Replaces myCards as a whole, so the pickers and the Next handler see only
                    // the lists from the latest response.
                    myCards = JsonConvert.DeserializeObject<PayNowAllResponse>(jsonContent);
                    checkIfAutomaticPayment();// Grab default value from API

                    StopProgress(progressDialog);
                }
            }
            else if (responseObj.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // This activity finishes on the way to the home screen.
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
        /// Pre-selects the first card with Automate == "True". Only when no card is flagged does it
        /// look at checking accounts, and with neither flagged only the label changes. The entry
        /// text uses the same number-dash-description form the Next handler splits. For example, an
        /// automatic card "4321" described "Home" with an empty ModifiedDate gives "Last updated
        /// on: --" and the entry "4321-Home".
        /// </summary>
        private void checkIfAutomaticPayment()
        {
            var automaticCards = myCards.creditCard.Where(n => n.Automate == "True").ToList();

            if (automaticCards == null || automaticCards.Count == 0)
            {
                var checkPayments = myCards.echeck.Where(n => n.Automate == "True").ToList();

                if (checkPayments == null || checkPayments.Count == 0)
                {
                    APLastUpdatedLabel.Text = string.Format("Last updated on: -- ");

                }
                else
                {

                    APLastUpdatedLabel.Text = string.Format("Last updated on: {0}", (string.IsNullOrEmpty(checkPayments[0].ModifiedDate) ? "--" : checkPayments[0].ModifiedDate));
                    useCardAccountEndingIn.Text = checkPayments[0].AccountNumber + "-" + checkPayments[0].Description;
                    titleUseCardEnding.Text = "Use Account Ending In";
                    SelectPaymentMethod.Text = "Check Payment";
                    EnterNewCardInfor.Text = "Enter New Account Information";
                }

                return;
            }

            APLastUpdatedLabel.Text = string.Format("Last updated on: {0}", (string.IsNullOrEmpty(automaticCards[0].ModifiedDate) ? "--" : automaticCards[0].ModifiedDate));
            useCardAccountEndingIn.Text = automaticCards[0].cardNumber + "-" + automaticCards[0].Description;
            titleUseCardEnding.Text = "Use Card Ending In";
            SelectPaymentMethod.Text = "Card Payment";
            EnterNewCardInfor.Text = "Enter New Card Information";
        }

        /// <summary>
        /// Opens the home screen, finishes this one, then blanks the stored member details,
        /// credentials and auth token and sets IsLogout. Apply updates the in-memory preferences at
        /// once and writes to disk in the background.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            var homeIntent = new Intent(this, typeof(HomeActivity));
            StartActivity(homeIntent);
            Finish();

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



    public static class DataHelper
    {
        public static Boolean isAppIsInBackground()
        {
            return true;
        }

        //Checks for negative values for display on ListPage
        public static string checkForNegativeValueReturnZero(Double value)
        {
            // Negative values become "$0.00"; all others use the n format of the current culture,
            // so 1234.5 gives "$1,234.50" under en-US.
            if (value < 0)
            {
                return "$0.00";
            }

            return String.Format("${0:n}", value);
        }

        //Checks for negative values for display on ListPage
        public static string checkForNegativeValue(Double value)
        {
            // Negative values are shown in parentheses, with the sign stripped from plain ToString
            // output. Under en-US, -12.5 gives "($12.5)", with no grouping or fixed decimals,
            // while 12.5 gives "$12.50".
            if (value < 0)
            {
                return "(" + "$" + value.ToString().Replace("-", "") + ")";
            }

            return String.Format("${0:n}", value);
        }

        public static string checkForMinimumDate(string value)
        {
            // Only the exact string "01/01/1900" is blanked; the same date written in any other
            // form passes through unchanged.
            if (value == "01/01/1900")
            {
                return "";
            }

            return value;
        }
    }
}
