/*
 * Runs the screen where a member chooses how much to pay (full, minimum or a typed amount), picks
 * card or check payment and one of their saved cards or accounts, and then either goes to a
 * confirmation screen or to a screen for entering a new card or account. OnResume posts to the
 * PaymentDetails endpoint on every resume, stores the result in myCards and calls updateUI to fill
 * the amount labels. The amount choice lives in the shared field selectedAmount: payFull,
 * payMinimum, payOther and updateUI set it, and the pay and new-card handlers read it. The pay
 * handler builds the request dictionary and sets jsonString and cardAccountDetailsValue. Card
 * payments then go straight to callPayNowConfirmationActivity, while check payments first pass a
 * server routing-number check. Both handlers need myCards to have been loaded first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Java.Interop;
using System.Collections.Generic;
using System.Linq;
using IxteRel.Helper;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Runtime;
using Android.Support.V4.App;
using IxteRel.Models;
using System.Security.Cryptography;
using System.Text;
using Java.Util;
using Java.Security;

namespace IxteRel
{
    /// <summary>
    /// Locks the screen to portrait and declares orientation and screen-size changes as handled, so
    /// rotating the device does not recreate the activity or lose the fields below.
    /// </summary>
    [Activity(Label = "PayNowActivity", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class PayNowActivity : CustomBaseActivity
    {
        //all the widgets
        ImageView backButton;
        TextView tvPayNowHeader;
        TextView tvPayinFull, tvPayMinimum;
        EditText edPayOtherEditText;
        TextView SelectPaymentMethod;
        TextView useCardAccountEndingIn, EnterNewCardInfor;
        CheckBox checkBoxFull, checkBoxMinimum, checkBoxOther;
        TextView titleUseCardEnding;
        Button payNowButton;
        //added
        TableRow payMinimumRow;

        //declare data datastructures
        Dictionary<string, string> memberDetails;
        /// <summary>
        /// Payment details from the last successful PaymentDetails response; null until one
        /// arrives. The handlers read its creditCard and echeck lists, DueDate and
        /// CurrentStatementBalance, so tapping them before it loads has no data to work on.
        /// </summary>
        PayNowAllResponse myCards;
        public bool isViewBackFromConfirmationPage;
        /// <summary>
        /// Number part of the chosen saved entry, everything before the first '-', set by the pay
        /// handler and sent to the confirmation screen as CardAccountDetails.
        /// </summary>
        string cardAccountDetailsValue;
        /// <summary>
        /// JSON of the payment request dictionary built by the pay handler; it travels to the
        /// confirmation screen as JsonCall, so that screen receives the full request without
        /// rebuilding it.
        /// </summary>
        string jsonString;
        /// <summary>
        /// Amount text with any '$' removed, e.g. label "$1,234.50" becomes "1,234.50". The amount
        /// helpers and updateUI set it, and the pay and new-card handlers overwrite it with the
        /// typed field when Other is checked at tap time.
        /// </summary>
        string selectedAmount;
        /// <summary>
        /// Last dictionary parsed from ValidateRoutingNumber or MakePayment. The success dialog's
        /// View PDF button reads it when tapped, so it must still hold the MakePayment response at
        /// that moment.
        /// </summary>
        Dictionary<string, string> apiResponse;

        //added
        TextView tvPayamountSeparator;

        /// <summary>
        /// Binds the views, wires every handler and opens the terms screen if needed. It makes no
        /// network call: the payment data, amounts and saved entries arrive in OnResume, which runs
        /// after this.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PayNow);

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Member details are kept in preferences as one JSON object. Later code indexes the
            // keys InsuredRid, emailaddress, FirstName, LastName, userName and PayFull, so each
            // must be present or the indexer throws.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentUnhandledExceptionRaiser;

            //hook to android widgets
            backButton = FindViewById<ImageView>(Resource.Id.backButton);

            backButton.Click += (sender, e) =>
            {
                backButtonTapped();
            };

            tvPayNowHeader = FindViewById<TextView>(Resource.Id.tvPayNowHeader);
            // FromHtml is used so the <i> tag renders as italic text instead of showing literally.
            tvPayNowHeader.TextFormatted = Android.Text.Html.FromHtml("<i>SIMPLICITY</i> accepts electronic checks, credit or debit cards, Health Savings Accounts (HSAs) and Flexible Spending Accounts (FSAs).");

            tvPayinFull = FindViewById<TextView>(Resource.Id.tvPayinFull);
            tvPayMinimum = FindViewById<TextView>(Resource.Id.tvPayMinimum);
            edPayOtherEditText = FindViewById<EditText>(Resource.Id.edPayOtherEditText);
            // The typed-amount field stays disabled until Other is chosen; payOther enables it and
            // payFull and payMinimum disable it again.
            edPayOtherEditText.Enabled = false;

            //added row for minimuym payness
            payMinimumRow = FindViewById<TableRow>(Resource.Id.raltivelayout2);

            SelectPaymentMethod = FindViewById<TextView>(Resource.Id.SelectPaymentMethod);
            useCardAccountEndingIn = FindViewById<TextView>(Resource.Id.useCardAccountEndingIn);
            EnterNewCardInfor = FindViewById<TextView>(Resource.Id.EnterNewCardInfor);

            //added
            tvPayamountSeparator = FindViewById<TextView>(Resource.Id.tvPayamountSeparator);

            titleUseCardEnding = FindViewById<TextView>(Resource.Id.titleUseCardEnding);
            checkBoxFull = FindViewById<CheckBox>(Resource.Id.checkBoxFull);

            // Full is the default choice, so updateUI, which picks the minimum only when that box
            // is checked, fills selectedAmount with the full amount on first load.
            checkBoxFull.Checked = true;
            checkBoxMinimum = FindViewById<CheckBox>(Resource.Id.checkBoxMinimum);
            checkBoxOther = FindViewById<CheckBox>(Resource.Id.checkBoxOther);
            payNowButton = FindViewById<Button>(Resource.Id.payNowButton);


            //setting up tap gestures manually
            checkBoxFull.Click += (sender, e) =>
            {
                // All three boxes route through helpers that check one and uncheck the other two,
                // so they act as a single choice. The full and minimum labels are tappable too,
                // but Other has no label handler.
                payFull();
            };

            checkBoxMinimum.Click += (sender, e) =>
            {
                payMinimum();
            };

            checkBoxOther.Click += (sender, e) =>
            {
                payOther();
            };

            tvPayinFull.Click += (sender, e) =>
            {
                payFull();
            };

            tvPayMinimum.Click += (sender, e) =>
            {
                payMinimum();
            };

            //single tap for selecting payment method
            SelectPaymentMethod.Click += (sender, e) =>
            {
                // Builds a new menu on every tap, anchored to the method label; the two items get
                // ids 0 and 1.
                var popup = new PopupMenu(this, SelectPaymentMethod);

                popup.Menu.Add(0, 0, 0, "Card Payment");
                popup.Menu.Add(0, 1, 0, "Check Payment");

                // Inflating adds any items from the myPopupMenu resource after the two added
                // above.
                popup.Inflate(Resource.Layout.myPopupMenu);
                popup.MenuItemClick += (s1, arg1) =>
                {
                    System.Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    // The chosen method is stored only as this label's text. Everything later
                    // compares it with "Card Payment" or "Check Payment", so those strings must
                    // stay identical to the menu titles; any other title takes the account wording
                    // here.
                    SelectPaymentMethod.Text = arg1.Item.TitleFormatted.ToString();
                    if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        titleUseCardEnding.Text = "Use Card Ending In:";
                        EnterNewCardInfor.Text = "Enter New Card Information";

                        //remove the the previous card detail from the selected one
                        useCardAccountEndingIn.Text = "";
                    }
                    else
                    {
                        titleUseCardEnding.Text = "Use Account Ending In:";
                        EnterNewCardInfor.Text = "Enter New Account Information";

                        //remove the the previous account detail from the selected one
                        useCardAccountEndingIn.Text = "";
                    }
                };
                popup.DismissEvent += (s2, arg2) =>
                {
                    System.Console.WriteLine("menu dismissed");
                };
                popup.Show();
            };

            //card selection pop up menu
            useCardAccountEndingIn.Click += (sender, e) =>
            {

                // Anchored to the method label rather than the tapped label; the menu is rebuilt
                // on every tap from the current myCards lists.
                var popup = new PopupMenu(this, SelectPaymentMethod);

                if (SelectPaymentMethod.Text.Length == 0)
                {
                    ShowAlert("Alert!", "Please select your Payment Method");
                    return;
                }
                else if (SelectPaymentMethod.Text == "Card Payment")
                {
                    // Each saved card becomes an item with its list index as id and the title
                    // "number-Description", e.g. "4242-Personal Visa". The pay handler later finds
                    // the card again by rebuilding exactly this text.
                    var cardInfo = myCards.creditCard;
                    for (int i = 0; i < cardInfo.Count; i++)
                    {
                        popup.Menu.Add(0, i, 0, cardInfo[i].cardNumber + "-" + cardInfo[i].Description);
                    }
                }
                else
                {
                    // Any method text other than "Card Payment" lists the saved checking accounts,
                    // titled "AccountNumber-Description" in the same way.
                    var checkInfo = myCards.echeck;
                    for (int i = 0; i < checkInfo.Count; i++)
                    {
                        popup.Menu.Add(0, i, 0, checkInfo[i].AccountNumber + "-" + checkInfo[i].Description);
                    }
                }

                popup.Inflate(Resource.Layout.myPopupMenu);
                popup.MenuItemClick += (s1, arg1) =>
                {
                    System.Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    // The title text is the only record of the choice; nothing else stores the
                    // index.
                    useCardAccountEndingIn.Text = arg1.Item.TitleFormatted.ToString();
                };
                popup.DismissEvent += (s2, arg2) =>
                {
                    System.Console.WriteLine("menu dismissed");
                };
                popup.Show();
            };

            //enter new card information
            EnterNewCardInfor.Click += (sender, e) =>
            {
                // Adding a new card or account needs a valid amount but no saved-entry pick; the
                // amount checks below match those in the pay handler.
                edPayOtherEditText = FindViewById<EditText>(Resource.Id.edPayOtherEditText);

                if (checkBoxOther.Checked)
                {
                    // When Other is checked, the field is reread at tap time, so edits made after
                    // ticking Other still count. The '$' stripping in payOther is not repeated
                    // here.
                    selectedAmount = edPayOtherEditText.Text;
                }

                //validate if amount is empty
                if (selectedAmount.Length == 0)
                {
                    ShowAlert("Error", "Please input amount to pay");
                    return;
                }

                //validate the value of amount not to be zero; an amount that does not parse counts as zero
                double.TryParse(selectedAmount, out double payAmount);
                // TryParse uses the current culture and allows group separators, so "1,234.50"
                // gives 1234.5 where ',' groups digits. For example, "0" and "abc" both reach this
                // alert, "0.3" passes it but fails the next check, and "0.5" passes both.
                if (selectedAmount.Length == 0 || payAmount <= 0)
                {
                    ShowAlert("Error", "Amount cannot be less than or equal to Zero");
                    return;
                }

                //validate if amount is less than 50cent
                else if (payAmount < 0.5)
                {
                    ShowAlert("Error", "Amount cannot be less than $0.5");
                    return;
                }
                else if ((SelectPaymentMethod.Text == "Check Payment"))
                {
                    if (string.IsNullOrEmpty(selectedAmount) && string.IsNullOrEmpty(edPayOtherEditText.Text))
                    {
                        ShowAlert("Error", "Please select Amount to pay");
                        return;
                    }

                    // Hands the check screen the member details, the amount, the due date and the
                    // saved accounts as JSON extras, then finishes this screen so it is not left
                    // behind the new one.
                    Intent intent = new Intent(this, typeof(PayNowAddCheckingActivity));
                    intent.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                    intent.PutExtra("Amount", selectedAmount.Length == 0 ? edPayOtherEditText.Text : selectedAmount);
                    intent.PutExtra("DueDate", myCards.DueDate);
                    intent.PutExtra("CheckDetails", JsonConvert.SerializeObject(myCards.echeck));
                    this.StartActivity(intent);
                    Finish();
                }
                else
                {
                    if (string.IsNullOrEmpty(selectedAmount) && string.IsNullOrEmpty(edPayOtherEditText.Text))
                    {
                        ShowAlert("Error", "Please select Amount to pay");
                        return;
                    }

                    // Same hand-off for cards, sending the saved cards list under CardDetails to
                    // the new-card screen.
                    Intent intent = new Intent(this, typeof(PayNowAddCardActivity));
                    intent.PutExtra("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                    intent.PutExtra("Amount", selectedAmount.Length == 0 ? edPayOtherEditText.Text : selectedAmount);
                    intent.PutExtra("DueDate", myCards.DueDate);
                    intent.PutExtra("CardDetails", JsonConvert.SerializeObject(myCards.creditCard));

                    this.StartActivity(intent);
                    Finish();
                }
            };

            //makePaymentButton
            payNowButton.Click += (sender, e) =>
            {
                //validate if amount is empty
                edPayOtherEditText = FindViewById<EditText>(Resource.Id.edPayOtherEditText);

                // Mirrors the new-card handler: a checked Other box replaces selectedAmount with
                // the typed text before validating.
                if (checkBoxOther.Checked)
                {
                    selectedAmount = edPayOtherEditText.Text;
                }

                if (selectedAmount.Length == 0)
                {
                    ShowAlert("Error", "Please input amount to pay");
                    return;
                }

                //validate the value of amount not to be zero; an amount that does not parse counts as zero
                double.TryParse(selectedAmount, out double payAmount);
                if (selectedAmount.Length == 0 || payAmount <= 0)
                {
                    ShowAlert("Error", "Amount cannot be less than or equal to Zero");
                    return;
                }

                //validate if amount is less than 50cent
                else if (payAmount < 0.5)
                {
                    ShowAlert("Error", "Amount cannot be less than $0.5");
                    return;
                }


                // Method and entry checks run only after the amount is valid, so amount errors are
                // reported first.
                if (SelectPaymentMethod.Text.Length == 0)
                {
                    ShowAlert("Error", "Please select your Payment Method");
                    return;
                }
                else if ((SelectPaymentMethod.Text == "Card Payment") && (useCardAccountEndingIn.Text.Length == 0))
                {
                    ShowAlert("Error", "Please select your Card details");
                    return;
                }
                else if ((SelectPaymentMethod.Text == "Check Payment") && (useCardAccountEndingIn.Text.Length == 0))
                {
                    ShowAlert("Error", "Please select your Account details");
                    return;
                }

                // The popup built each entry as number + "-" + Description, so element 0 is the
                // card or account number; the saved entry is found again by building its text the
                // same way, as a description may itself hold a '-'.
                string[] cardAccountDetails = useCardAccountEndingIn.Text.Split('-');
                var dataDictionary = new Dictionary<string, string>();

                if (SelectPaymentMethod.Text == "Card Payment")
                {
                    // The selection must equal a string built from the current list, so
                    // selectedCard[0] needs at least one match; with duplicate number and
                    // description the first match is used.
                    var selectedCard = myCards.creditCard.Where(n => n.cardNumber + "-" + n.Description == useCardAccountEndingIn.Text).ToList();

                    // Field names here form the request body for ValidateRoutingNumber and for the
                    // confirmation screen via jsonString; IsActive and SavedMode are fixed
                    // strings, and numeric ids are sent as text.
                    dataDictionary.Add("BillingAddress1", selectedCard[0].Address1);
                    dataDictionary.Add("BillingAddress2", selectedCard[0].Address2);
                    dataDictionary.Add("BillingAddress3", selectedCard[0].Address3);
                    dataDictionary.Add("BillingCity", selectedCard[0].City);
                    dataDictionary.Add("BillingState", selectedCard[0].State);
                    dataDictionary.Add("BillingZip", selectedCard[0].ZIP);
                    dataDictionary.Add("CVC", selectedCard[0].CVC);
                    dataDictionary.Add("CardNumber", selectedCard[0].cardNumber);
                    dataDictionary.Add("ExpirationDate", selectedCard[0].ExpirationDate);
                    // The member's id, email, names and user name come from the stored member
                    // details, not from the card.
                    dataDictionary.Add("InsuredRID", memberDetails["InsuredRid"]);
                    dataDictionary.Add("IsActive", "True");
                    dataDictionary.Add("NameOnCard", selectedCard[0].Name);
                    dataDictionary.Add("PaymentMethod", selectedCard[0].PaymentMethod);
                    dataDictionary.Add("RoutingNumber", selectedCard[0].RoutingNumber);
                    dataDictionary.Add("SavedMode", "False");
                    dataDictionary.Add("Description", selectedCard[0].Description);
                    dataDictionary.Add("SecuredReferenceID", selectedCard[0].SecuredReferenceID.ToString());
                    dataDictionary.Add("Amount", selectedAmount);
                    dataDictionary.Add("emailAddress", memberDetails["emailaddress"]);
                    dataDictionary.Add("FirstName", memberDetails["FirstName"]);
                    dataDictionary.Add("LastName", memberDetails["LastName"]);
                    dataDictionary.Add("ModifiedBy", memberDetails["userName"]);
                    dataDictionary.Add("CardCustomerID", selectedCard[0].CardCustomerID);
                    dataDictionary.Add("CardFingerPrintID", selectedCard[0].CardFingerPrintID);
                    dataDictionary.Add("InsuredPaymentSettingRID", selectedCard[0].InsuredPaymentSettingRID.ToString());
                }
                else
                {
                    // Accounts are matched the same way; the account holder's name is sent under
                    // the NameOnCard key and card-only fields are left out.
                    var selectedAccount = myCards.echeck.Where(n => n.AccountNumber + "-" + n.Description == useCardAccountEndingIn.Text).ToList();

                    dataDictionary.Add("AccountNumber", selectedAccount[0].AccountNumber);
                    dataDictionary.Add("BankName", selectedAccount[0].BankName);
                    dataDictionary.Add("InsuredRID", memberDetails["InsuredRid"]);
                    dataDictionary.Add("IsActive", "True");
                    dataDictionary.Add("NameOnCard", selectedAccount[0].NameOnAccount);
                    dataDictionary.Add("PaymentMethod", selectedAccount[0].PaymentMethod);
                    dataDictionary.Add("RoutingNumber", selectedAccount[0].RoutingNumber);
                    dataDictionary.Add("SavedMode", "False");
                    dataDictionary.Add("Description", selectedAccount[0].Description);
                    dataDictionary.Add("SecuredReferenceID", selectedAccount[0].SecuredReferenceID.ToString());
                    dataDictionary.Add("Amount", selectedAmount);
                    dataDictionary.Add("emailAddress", memberDetails["emailaddress"]);
                    dataDictionary.Add("FirstName", memberDetails["FirstName"]);
                    dataDictionary.Add("LastName", memberDetails["LastName"]);
                    dataDictionary.Add("ModifiedBy", memberDetails["userName"]);
                    dataDictionary.Add("InsuredPaymentSettingRID", selectedAccount[0].InsuredPaymentSettingRID.ToString());
                }

                // Stays 0 when nothing is typed, which happens whenever Full or Minimum was
                // chosen, as those helpers clear the field.
                var payOtherAmount = 0.0;

                // Element 0 of the split is the part before the first '-', e.g. "4242-Home - card"
                // gives "4242".
                cardAccountDetailsValue = cardAccountDetails[0];

                // Serialised before any warning dialog, so a later Continue still carries this
                // request to the confirmation screen.
                jsonString = JsonConvert.SerializeObject(dataDictionary);

                // The label reads e.g. "$25.00": the '$' becomes a space and is trimmed, leaving
                // "25.00", which parses to 25 with the current culture.
                double payMinimumValue = Convert.ToDouble(tvPayMinimum.Text.Replace('$', ' ').Trim(' '));
                if (edPayOtherEditText.Text.Length > 0)
                {
                    payOtherAmount = Convert.ToDouble(edPayOtherEditText.Text);
                }

                if (edPayOtherEditText.Text.Length > 0)
                {
                    // Members with PayFull "True" are measured against the statement balance and
                    // members with "False" against the minimum. For example, with a balance of 100
                    // a typed 60 shows the payment-plan warning; with a minimum of 25, 20 shows
                    // the plain warning and 30 proceeds.
                    if (payOtherAmount < Convert.ToDouble(myCards.CurrentStatementBalance) && memberDetails["PayFull"] == "True")
                    {
                        ShowPaymentPlanValidationAlert("Warning", "You are paying less than the amount due on your SIMPLICITY Statement. Your next SIMPLICITY Statement will show that your account is past due in the amount of your remaining balance for this statement period and you may be subject to a late payment fee.    If you are not already enrolled, please click \"Payment Plan Enrollment\" if you would like to learn more about SIMPLICITY interest-free payment plans before making your payment.", dataDictionary);
                        return;
                    }
                    else if (payOtherAmount < payMinimumValue && memberDetails["PayFull"] == "False")
                    {
                        ShowOnlyPayOtherValidationAlert("Warning", "You are paying less than the amount due on your SIMPLICITY Statement. Your next SIMPLICITY Statement will show that your account is past due in the amount of your remaining balance for this statement period and you may be subject to a late payment fee.", dataDictionary);
                        return;
                    }
                    else if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        callPayNowConfirmationActivity();
                    }
                    else
                    {
                        makeAPICallValidateRoutingNumber(dataDictionary);
                    }
                }
                else
                {
                    // Full or minimum amounts skip the warnings because nothing was typed.
                    if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        callPayNowConfirmationActivity();
                    }
                    else
                    {
                        makeAPICallValidateRoutingNumber(dataDictionary);
                    }
                }
            };

            // The terms screen is started for a result after all handlers are wired; its outcome
            // is handled in OnActivityResult.
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                //go to terms and conditions screen
                Intent intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(intent, 0);
            }
        }

        /// <summary>
        /// Only the terms screen is started for a result here, so the request code is not checked.
        /// A cancel closes this activity and the ones below it in the task that share its affinity;
        /// any other result leaves the screen open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        /// <summary>
        /// Posts the payment dictionary through ServicePostDetails.ServiceSecurePostAPIData and,
        /// being async void, returns to the caller at the first await; the outcome is shown only
        /// through dialogs or navigation.
        /// </summary>
        private async void makeAPICallValidateRoutingNumber(Dictionary<string, string> dataDictionary)
        {
            // The indeterminate dialog is closed through StopProgress on the exit paths below.
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            try
            {
                HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.simplicity.example/simplicityapi/api/Payment/ValidateRoutingNumber");

                string respuestaJson = string.Empty;

                // Only a 200 response with "Success" equal to "True" (in any letter case) moves on to
                // confirmation. A 401 logs the member out. Any other status, or a call that throws,
                // closes the dialog and shows the network error.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    respuestaJson = response.Content.ReadAsStringAsync().Result;
                    // Overwrites the shared apiResponse field with this response.
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(respuestaJson);

                    StopProgress(progressDialog);

                    // A body that deserialises to null closes the dialog and shows nothing
                    // further.
                    if (apiResponse != null)
                    {
                        // A response without a Success key makes the indexer throw, which the
                        // catch below turns into the network error alert. The comparison ignores
                        // case, so "true" also passes.
                        if (apiResponse["Success"].Equals("True", System.StringComparison.OrdinalIgnoreCase))
                        {
                            callPayNowConfirmationActivity();
                        }
                        else
                        {
                            ShowAlert("Error !", "Invalid routing number!");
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
            catch (System.Exception)
            {
                StopProgress(progressDialog);
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Bundles the screen state into one JSON extra for the confirmation screen. It reads
        /// cardAccountDetailsValue and jsonString, so it must run after the pay handler has set
        /// them. Its OtherChecked, Amount, isCardOrAccount and useCardAccountEndingIn keys are the
        /// ones OnResume reads back when restoring.
        /// </summary>
        private void callPayNowConfirmationActivity()
        {
            var dataDictionary = new Dictionary<string, string>();

            dataDictionary.Add("DueDate", myCards.DueDate);
            dataDictionary.Add("isCardOrAccount", SelectPaymentMethod.Text);
            dataDictionary.Add("CardAccountDetails", cardAccountDetailsValue);
            dataDictionary.Add("Amount", selectedAmount);
            // Stored as a null entry, which serialises as JSON null.
            dataDictionary.Add("PayNewCardDictionary", null);
            dataDictionary.Add("JsonCall", jsonString);
            dataDictionary.Add("isNewCard", "False");
            dataDictionary.Add("OtherChecked", checkBoxOther.Checked ? "True" : "False");
            dataDictionary.Add("didComeFromConfirmationPage", "YES");
            dataDictionary.Add("useCardAccountEndingIn", useCardAccountEndingIn.Text);

            Intent intent = new Intent(this, typeof(PayNowConfirmationActivity));
            intent.PutExtra("ConfirmationDictionary", JsonConvert.SerializeObject(dataDictionary));

            this.StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Yes sends the dictionary to MakePayment and No only dismisses. The try covers building
        /// and showing the dialog, not the button callbacks, which run later. The overloads place
        /// No in the positive slot and Yes in the negative slot.
        /// </summary>
        private void ShowAuthorisePaymentAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("No", (s, ev) =>
                {
                    return;

                });
                alert.SetButton2("Yes", (s, ev) =>
                {
                    makeAPICallToUpdateData(dataDictionary);
                });
                alert.Show();
            }
            catch (System.Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Offers three ways out of the under-balance warning: Cancel leaves the form as filled,
        /// Payment Plan Enrollment opens that screen and finishes this one, and Continue follows
        /// the same card or check route as the pay handler.
        /// </summary>
        private void ShowPaymentPlanValidationAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("Cancel", (s, ev) =>
                {
                    return;
                });
                alert.SetButton2("Payment Plan Enrollment", (s, ev) =>
                {
                    Intent intent = new Intent(this, typeof(PaymentPlanEnrollmentActivity));
                    this.StartActivity(intent);
                    Finish();
                });
                // The third overload sets the neutral button.
                alert.SetButton3("Continue", (s, ev) =>
                {
                    if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        callPayNowConfirmationActivity();
                    }
                    else
                    {
                        makeAPICallValidateRoutingNumber(dataDictionary);
                        return;
                    }
                });

                alert.Show();
            }
            catch (System.Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Same warning without the enrollment choice, used for members whose PayFull is "False".
        /// </summary>
        private void ShowOnlyPayOtherValidationAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("Cancel", (s, ev) =>
                {
                    return;
                });
                alert.SetButton2("Continue", (s, ev) =>
                {
                    if (SelectPaymentMethod.Text == "Card Payment")
                    {
                        callPayNowConfirmationActivity();
                    }
                    else
                    {
                        makeAPICallValidateRoutingNumber(dataDictionary);
                        return;
                    }
                });

                alert.Show();
            }
            catch (System.Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Posts to MakePayment and reports the result by status. There is no try/catch, so a
        /// failed call propagates out of this async void method, and status codes other than OK and
        /// 401 leave the dialog open.
        /// </summary>
        private async void makeAPICallToUpdateData(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.simplicity.example/simplicityapi/api/Payment/MakePayment");

            string respuestaJson = string.Empty;

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                respuestaJson = response.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(respuestaJson);

                if (apiResponse != null)
                {
                    // Shows the card number unless it is empty, otherwise the account number, e.g.
                    // CardNumber "" and AccountNumber "6789" give "6789". Both keys must be
                    // present in the response.
                    var endingText = string.IsNullOrEmpty(apiResponse["CardNumber"]) ? apiResponse["AccountNumber"] : apiResponse["CardNumber"];
                    // Formatting with "{0}" turns a null into an empty string.
                    string formatEndingtext = String.Format("{0}", endingText);

                    // Statuses are compared ignoring case: Success, Pending and Failed each get
                    // their own message, and any other value is echoed back.
                    if (apiResponse["Status"].Equals("Success", System.StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        // DateTime.Today is formatted with the current culture's default pattern,
                        // which includes a midnight time.
                        string modifiedMessage = String.Format("Email Confirmation has been sent to {0}" + " " + " Payment Amount : ${1}" + " " + " Payment Date : {2}" + " " + " Payment received from : {3} {4}" + " " + " " + "This Transaction will appear on Simplicity on your payment",
                            apiResponse["emailAddress"], apiResponse["Amount"], DateTime.Today, SelectPaymentMethod.Text == "Card Payment" ? "Card ending" : "Account ending", formatEndingtext);
                        ShowSuccessAlert("Thank you for your Payment", modifiedMessage);

                    }
                    else if (apiResponse["Status"].Equals("Pending", System.StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Payment Status", "Your Payment is pending");
                    }
                    else if (apiResponse["Status"].Equals("Failed", System.StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error", "Your payment has been declined");
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        // For example, a status of "Blocked" gives "Your payment was
                        // rejected,Blocked".
                        string errorMessage = String.Format("Your payment was rejected,{0}", apiResponse["Status"]);
                        ShowAlert("Error", errorMessage);
                    }
                }
            }

            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                NavigateToLoginScreen();
            }
        }

        private void backButtonTapped()
        {
            // The on-screen back button is the only way back, since OnBackPressed below is empty.
            Finish();
        }

        /// <summary>
        /// Selecting the minimum clears and disables the typed field, and the amount becomes the
        /// minimum label without '$', e.g. "$1,234.50" becomes "1,234.50".
        /// </summary>
        private void payMinimum()
        {
            checkBoxMinimum.Checked = true;
            checkBoxFull.Checked = false;
            checkBoxOther.Checked = false;
            edPayOtherEditText.Enabled = false;

            //clear paythisamountfield
            edPayOtherEditText.Text = "";

            //populate new amount depending on the new card type
            selectedAmount = tvPayMinimum.Text;
            // The '$' is replaced with a space and then trimmed rather than removed, which leaves
            // the same text; group separators stay in.
            selectedAmount = selectedAmount.Replace('$', ' ');
            selectedAmount = selectedAmount.Trim();
        }

        private void payFull()
        {
            checkBoxFull.Checked = true;
            checkBoxMinimum.Checked = false;
            checkBoxOther.Checked = false;
            edPayOtherEditText.Enabled = false;

            //clear paythisamountfield
            edPayOtherEditText.Text = "";

            //populate new amount depending on the new card type
            selectedAmount = tvPayinFull.Text;
            selectedAmount = selectedAmount.Replace('$', ' ');
            selectedAmount = selectedAmount.Trim();
        }

        /// <summary>
        /// Takes whatever is typed at that moment, usually nothing because the other choices
        /// cleared the field, so selectedAmount is often "" here. The tap handlers read the field
        /// again before validating.
        /// </summary>
        private void payOther()
        {
            checkBoxOther.Checked = true;
            checkBoxMinimum.Checked = false;
            checkBoxFull.Checked = false;
            edPayOtherEditText.Enabled = true;

            selectedAmount = edPayOtherEditText.Text;
            selectedAmount = selectedAmount.Replace('$', ' ');
            selectedAmount = selectedAmount.Trim();
        }

        protected override async void OnResume()
        {
            // The background flag is shared through CustomBaseActivity. It is cleared before
            // opening the passcode screen so the prompt appears once per return from the
            // background.
            if (CustomBaseActivity.m_isAppWentToBg)
            {
                CustomBaseActivity.m_isAppWentToBg = false;

                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
            }

            base.OnResume();

            //get what is stored in this custom var.
            var confirmationJson = Intent.GetStringExtra("didComeFromConfirmationPage");
            // The extra holds a JSON dictionary; its didComeFromConfirmationPage value chooses
            // between restoring the previous choices and a plain load.
            Dictionary<string, string> dataDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(confirmationJson);

            if (dataDict["didComeFromConfirmationPage"] == "YES")
            {
                //create empty dictionary
                var dataDictionary = new Dictionary<string, string>();

                // The PaymentDetails request sends only InsuredRid; the bank fields go as JSON
                // nulls.
                dataDictionary.Add("AccountNumber", null);
                dataDictionary.Add("BankName", null);
                dataDictionary.Add("NameOnAccount", null);
                dataDictionary.Add("RoutingNumber", null);
                dataDictionary.Add("InsuredRid", memberDetails["InsuredRid"]);

                //make api call
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                try
                {
                    System.Net.Http.HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.simplicity.example/simplicityapi/api/Payment/PaymentDetails");
                    string responsedata = string.Empty;

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        responsedata = response.Content.ReadAsStringAsync().Result;
                        // An empty body only closes the dialog; myCards keeps its earlier value
                        // and the form is still restored below.
                        if (responsedata == "")
                        {
                            StopProgress(progressDialog);
                        }
                        else
                        {
                            // myCards is replaced on every successful resume, and updateUI runs
                            // only if the body parsed to an object.
                            myCards = JsonConvert.DeserializeObject<PayNowAllResponse>(responsedata);
                            StopProgress(progressDialog);
                            if (myCards != null)
                            {
                                updateUI();
                            }
                        }

                        // Only Other and Full are restored: Full is checked whenever Other is not,
                        // and the saved amount goes into the typed field only for Other. updateUI
                        // has already set selectedAmount before this, so a restored Other amount
                        // is picked up when a button rereads the field.
                        checkBoxOther.Checked = dataDict["OtherChecked"] == "True" ? true : false;
                        checkBoxFull.Checked = !checkBoxOther.Checked;
                        edPayOtherEditText.Text = checkBoxOther.Checked ? dataDict["Amount"] : "";
                        SelectPaymentMethod.Text = dataDict["isCardOrAccount"];
                        if (SelectPaymentMethod.Text == "Card Payment")
                        {
                            titleUseCardEnding.Text = "Use Card Ending In:";
                            EnterNewCardInfor.Text = "Enter New Card Information";

                            // Restores the saved entry text exactly, so the pay handler can match
                            // it against the list loaded just above.
                            useCardAccountEndingIn.Text = dataDict["useCardAccountEndingIn"];
                        }
                        else
                        {
                            titleUseCardEnding.Text = "Use Account Ending In:";
                            EnterNewCardInfor.Text = "Enter New Account Information";

                            useCardAccountEndingIn.Text = dataDict["useCardAccountEndingIn"];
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
                        // myCards keeps its value across resumes, so OK closes the screen only
                        // when no earlier load succeeded and there is nothing to pay against.
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.", myCards == null);
                    }
                }
                catch (System.Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.", myCards == null);
                }
            }
            else
            {
                //make api call
                var dataDictionary = new Dictionary<string, string>();

                dataDictionary.Add("AccountNumber", null);
                dataDictionary.Add("BankName", null);
                dataDictionary.Add("NameOnAccount", null);
                dataDictionary.Add("RoutingNumber", null);
                dataDictionary.Add("InsuredRid", memberDetails["InsuredRid"]);

                //make api call
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                try
                {
                    System.Net.Http.HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.simplicity.example/simplicityapi/api/Payment/PaymentDetails");
                    string responsedata = string.Empty;

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        responsedata = response.Content.ReadAsStringAsync().Result;
                        if (responsedata == "")
                        {
                            // In a plain load an empty body returns straight away, leaving the
                            // labels and any earlier data as they were.
                            StopProgress(progressDialog);
                            return;
                        }
                        else
                        {
                            myCards = JsonConvert.DeserializeObject<PayNowAllResponse>(responsedata);
                            StopProgress(progressDialog);
                            if (myCards != null)
                            {
                                updateUI();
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
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.", myCards == null);
                    }
                }
                catch (System.Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.", myCards == null);
                }
            }
        }

        /// <summary>
        /// The minimum row's visibility is set before the amounts. The chosen amount, stripped of
        /// "$", follows the checked box: the minimum when it is checked, else the full amount.
        /// </summary>
        public void updateUI()
        {
            //set the visibilty of the pay minimum section
            validatePayMinimumFieldVisibility();

            //update data into fields
            tvPayinFull.Text = checkNegativeAmountValue(myCards.PaymentAmount);
            // Amounts shown are always at least "$0.00", so the minimum label parsed later in the
            // pay handler never holds a negative value.
            tvPayMinimum.Text = checkNegativeAmountValue(myCards.PayMinimum);

            //auto-fill the neccessary amount
            selectedAmount = checkBoxMinimum.Checked ? tvPayMinimum.Text : tvPayinFull.Text;
            selectedAmount = selectedAmount.Replace('$', ' ');
            selectedAmount = selectedAmount.Trim();
        }

        /// <summary>
        /// Parses with the current culture; zero, negatives and null, which converts to 0, all give
        /// "$0.00". Positive values get "$" plus the n format with two decimals and group
        /// separators, e.g. 1234.5 gives "$1,234.50" under en-US and -12 gives "$0.00".
        /// </summary>
        private string checkNegativeAmountValue(string value)
        {
            string returnValue = "$0.00";
            double originalValue = Convert.ToDouble(value);
            if (originalValue <= 0)
            {
                returnValue = "$0.00";
            }
            else
            {
                returnValue = "$" + string.Format("{0:n}", originalValue);
            }
            return returnValue;
        }

        /// <summary>
        /// Hides and then dismisses the dialog; each progress dialog in this class is closed
        /// through here.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>With finish set (payment details that never loaded), OK closes the screen.</summary>
        private void ShowAlert(string title, string alertMsg, bool finish = false)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                // The first overload sets the positive button; finish is captured, so the choice
                // made when the alert is built applies when OK is tapped.
                alert.SetButton("OK", (s, ev) =>
                {
                    if (finish)
                    {
                        Finish();
                    }
                    return;
                });
                alert.Show();
            }
            catch (System.Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// OK only closes the dialog. View PDF reads the shared apiResponse at tap time, so it
        /// reports the payment held there then. It posts those fields to ViewPaymentDetailPDF, and
        /// a non-empty SuccessPaymentPDFUrl opens DocumentViewerActivity with that path.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("View PDF", async (sender, e) =>
                {
                    Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                    // Each of the six keys must be present in apiResponse, or the indexer throws
                    // inside this async handler, which is outside the try.
                    dataDictionary.Add("FirstName", apiResponse["FirstName"]);
                    dataDictionary.Add("LastName", apiResponse["LastName"]);
                    dataDictionary.Add("Amount", apiResponse["Amount"]);
                    dataDictionary.Add("CardNumber", apiResponse["CardNumber"]);
                    dataDictionary.Add("AccountNumber", apiResponse["AccountNumber"]);
                    dataDictionary.Add("Status", apiResponse["Status"]);

                    ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                    //webserive call
                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.simplicity.example/simplicityapi/api/Payment/ViewPaymentDetailPDF");
                    string respuestaJson = string.Empty;

                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        respuestaJson = response.Content.ReadAsStringAsync().Result;
                        Dictionary<string, string> modelResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(respuestaJson);

                        StopProgress(progressDialog);

                        if (modelResponse != null)
                        {
                            // An empty or missing URL value gets the "Unable to load Data" alert;
                            // a response that parses to null shows nothing after the dialog
                            // closes.
                            if (!String.IsNullOrEmpty(modelResponse["SuccessPaymentPDFUrl"]))
                            {
                                //go to the next page to sho pdf
                                Intent intent = new Intent(this, typeof(DocumentViewerActivity));
                                intent.PutExtra("PDF_PATH", modelResponse["SuccessPaymentPDFUrl"]);
                                this.StartActivity(intent);
                            }
                            else
                            {
                                ShowAlert("Error!", "Unable to load Data");
                            }
                        }
                    }

                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        NavigateToLoginScreen();
                    }
                });

                alert.SetButton2("OK", (s, ev) =>
                {
                    return;
                });
                alert.Show();
            }
            catch (System.Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        //added
        private void validatePayMinimumFieldVisibility()
        {
            // Only the exact string "False" shows the minimum row and its separator. Any other
            // value hides both with Gone, so they take no layout space, and updateUI then never
            // offers the minimum.
            if (memberDetails["PayFull"].Equals("False"))
            {
                payMinimumRow.Visibility = ViewStates.Visible;
                tvPayamountSeparator.Visibility = ViewStates.Visible;
            }
            else
            {
                payMinimumRow.Visibility = ViewStates.Gone;
                tvPayamountSeparator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Left empty, so the hardware back key does nothing on this screen.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnStop()
        {
            // Paired with the increment in OnStart, so the shared counter counts this screen only
            // while it is started.
            CustomBaseActivity.s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            CustomBaseActivity.s_activitycounter++;
            base.OnStart();
        }

        private void AndroidEnvironmentUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
        }

        /// <summary>
        /// Sends the member to HomeActivity, finishes this screen and clears the stored member
        /// details, user name, password and auth token while marking the session as logged out.
        /// Apply writes the changes in the background.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            this.StartActivity(intent);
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
