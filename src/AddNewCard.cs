/*
 * Collects a payment card and billing address for the signed-in member, either to add a new card
 * or to edit one chosen from the card list passed in the intent. OnCreate wires the views and
 * click handlers. Save validates the form, encrypts the card and address fields with one fresh IV
 * and a hashed key, and adds member data from shared preferences. The request goes first to a
 * payment gateway endpoint, and only when that endpoint replies with success is its reply
 * dictionary posted to the member account endpoint. The shared fields _date, editCard and
 * editExpMonth/editExpYear carry the expiration choice and edit mode between the dialogs,
 * validation and the save.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Content.PM;
using IxteRel.Models;
using IxteRel.Helper;
using Android.Runtime;
using System.Linq;

namespace IxteRel
{
    /// <summary>
    /// Portrait only; declaring orientation and screen-size changes as handled keeps the activity
    /// from being recreated on those changes, so typed fields and _date survive. It also receives
    /// the chosen state from StateListDialog through onFinishEditDialog.
    /// </summary>
    [Activity(Label = "Simplicity", MainLauncher = false, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AddNewCard : CustomBaseActivity, StateListDialog.StateListDialogListener
    {
        /// <summary>
        /// Expiration that Save sends. It starts at today, becomes the first of the card's month
        /// when editing, and is replaced by HandleDateSet; only its Month and Year are ever sent.
        /// </summary>
        DateTime _date = DateTime.Today;
        private ImageView ivCardCancel;
        /// <summary>
        /// Member's existing cards from the CardDetails extra; stays null when the extra is absent.
        /// Used to find the card being edited and to reject duplicate descriptions.
        /// </summary>
        private List<CreditCard> myCardDetails;
        private EditText etCardNumber, etBillingAddressLine1, etBillingAddressLine2;
        private EditText etCity, etZip, etCardCVC;
        private TextView etState;
        private TextView etExpirationDate;
        private EditText etNameOnCard, etDescription;
        private EditText etSaveInfo;
        private Button btnSave, btnClear;
        private Button payNowButton;
        private TextView tvUserInfo;
        private EditText IsHSATextView;
        /// <summary>
        /// RID of the card being edited; stays 0 when adding. isCardDetailsValidated skips cards
        /// with this RID in the duplicate-description check.
        /// </summary>
        private long editCardRID;
        /// <summary>
        /// Non-null means edit mode: Save then sends this card's RID, customer ID and fingerprint
        /// ID, and the success message says updated rather than saved.
        /// </summary>
        private CreditCard editCard;
        /// <summary>
        /// Nonzero only after PopulateEditCardData; OnCreateDialog uses it to open the picker on
        /// the card's current expiration instead of _date.
        /// </summary>
        private int editExpMonth = 0;
        private int editExpYear = 0;
        /// <summary>
        /// Stored member profile. Save and the terms check read InsuredRid, LastName, emailaddress,
        /// FirstName and userName from it, and the dictionary indexer throws if one of these keys
        /// is missing.
        /// </summary>
        private Dictionary<string, string> memberDetails;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AddNewCard);
            ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(preferences.GetString("MemberDetails", ""));



            // The card list is needed only for edit mode and the duplicate-description check, so
            // it may be left null.
            if (!string.IsNullOrEmpty(Intent.GetStringExtra("CardDetails")))
            {
                myCardDetails = JsonConvert.DeserializeObject<List<CreditCard>>(Intent.GetStringExtra("CardDetails"));
            }

            btnSave = FindViewById<Button>(Resource.Id.btnSave);
            btnClear = FindViewById<Button>(Resource.Id.btnClear);

            // The pay-now button and, further down, the save-info field are hidden on this screen.
            payNowButton = FindViewById<Button>(Resource.Id.btnPayNow);
            payNowButton.Visibility = ViewStates.Gone;

            etCardNumber = FindViewById<EditText>(Resource.Id.etCardNumber);
            etBillingAddressLine1 = FindViewById<EditText>(Resource.Id.etBillingAddressLine1);
            etBillingAddressLine2 = FindViewById<EditText>(Resource.Id.etBillingAddressLine2);
            etCity = FindViewById<EditText>(Resource.Id.etCity);
            etZip = FindViewById<EditText>(Resource.Id.etZip);
            etCardCVC = FindViewById<EditText>(Resource.Id.etAddCardCVC);
            etExpirationDate = FindViewById<TextView>(Resource.Id.etExpirationDate);
            etNameOnCard = FindViewById<EditText>(Resource.Id.etNameOnCard);
            etDescription = FindViewById<EditText>(Resource.Id.etCardDescription);
            etState = FindViewById<TextView>(Resource.Id.etState);
            tvUserInfo = (TextView)FindViewById(Resource.Id.tvUserInfo);
            IsHSATextView = (EditText)FindViewById(Resource.Id.etIsHSA);


            // An EditCardRID extra switches to edit mode: the matching card fills the form and the
            // labels change to Update/Edit. The card must be present in myCardDetails, since
            // PopulateEditCardData reads its fields directly.
            if (!string.IsNullOrEmpty(Intent.GetStringExtra("EditCardRID")))
            {
                editCardRID = Convert.ToInt64(Intent.GetStringExtra("EditCardRID"));
                editCard = myCardDetails.Find(x => x.InsuredPaymentSettingRID == editCardRID);

                PopulateEditCardData(editCard);
                btnSave.Text = "Update Card";
                tvUserInfo.Text = "Edit Card";
            }
            else
            {
                btnSave.Text = "Save Card";
                tvUserInfo.Text = "Add Card";
            }


            // The state picker is a dialog fragment; its selection comes back through
            // onFinishEditDialog, not through this handler.
            etState.Click += (sender, e) =>
            {
                FragmentTransaction ft = FragmentManager.BeginTransaction();
                StateListDialog newFragment = new StateListDialog();
                newFragment.Show(ft, null);
            };

            etSaveInfo = FindViewById<EditText>(Resource.Id.etSaveInfo);
            etSaveInfo.Visibility = ViewStates.Gone;
            ivCardCancel = FindViewById<ImageView>(Resource.Id.ivCardCancel);
            ivCardCancel.Click += delegate
            {
                Finish();
            };

            // Builds a new popup on each tap with Yes and No items plus those from the popup_menu
            // resource. The chosen title becomes the field text, and Save sends IsHSA True only
            // when that text is exactly Yes.
            IsHSATextView.Click += (sender, e) =>
            {
                PopupMenu menu = new PopupMenu(this, IsHSATextView);
                menu.Menu.Add(0, 0, 0, "Yes");
                menu.Menu.Add(0, 1, 0, "No");
                menu.Inflate(Resource.Menu.popup_menu);

                menu.MenuItemClick += (s1, arg1) =>
                {
                    System.Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    IsHSATextView.Text = arg1.Item.TitleFormatted.ToString();
                };
                menu.DismissEvent += (s2, arg2) =>
                {
                    System.Console.WriteLine("menu dismissed");
                };

                menu.Show();
            };

            // Set up expiration click event
            etExpirationDate.Click += (sender, e) =>
            {
                // ShowDialog(0) goes through OnCreateDialog. Android's managed dialogs create the
                // picker for an id once and reuse it on later taps, so its starting date is fixed
                // at the first tap.
                ShowDialog(0);
            };

            btnSave.Click += (sender, e) =>
            {
                // The && short-circuits, so the zip and description checks run only after every
                // mandatory field is filled, and at most one error alert shows per tap.
                if (validateMandatoryFields() && isCardDetailsValidated())
                {
                    Dictionary<string, string> dataDictionary = new Dictionary<string, string>();

                    AESEcryptor aesEcryptor = new AESEcryptor();
                    // One new IV of length 16 and one hashed key are used for every encrypted
                    // field of this request. The member fields, flags and IDs added below go
                    // unencrypted.
                    string initVector = AESEcryptor.GenerateRandomIV(16);
                    string encryptionKey = AESEcryptor.getHashSha256("YOUR_ENCRYPTION_PASSPHRASE", 31);

                    dataDictionary.Add("BillingAddress1", aesEcryptor.encrypt(etBillingAddressLine1.Text, encryptionKey, initVector));
                    dataDictionary.Add("BillingAddress2", aesEcryptor.encrypt(etBillingAddressLine2.Text, encryptionKey, initVector));
                    dataDictionary.Add("BillingCity", aesEcryptor.encrypt(etCity.Text, encryptionKey, initVector));
                    // BillingState takes the first two characters of the state text, so that text
                    // must hold at least two characters; the state dialog path stores exactly two.
                    dataDictionary.Add("BillingState", aesEcryptor.encrypt(string.Format(Convert.ToString(etState.Text[0]) + Convert.ToString(etState.Text[1])), encryptionKey, initVector));
                    dataDictionary.Add("BillingZip", aesEcryptor.encrypt(etZip.Text, encryptionKey, initVector));
                    dataDictionary.Add("CVC", aesEcryptor.encrypt(etCardCVC.Text, encryptionKey, initVector));
                    dataDictionary.Add("CardNumber", aesEcryptor.encrypt(etCardNumber.Text, encryptionKey, initVector));
                    // Expiration is formatted from _date as month/year without padding; for
                    // example, month 3 gives "3/" followed by the four-digit year. The displayed
                    // field text is not read here.
                    dataDictionary.Add("ExpirationDate", aesEcryptor.encrypt(string.Format(Convert.ToString(_date.Month) + "/" + Convert.ToString(_date.Year)), encryptionKey, initVector));
                    dataDictionary.Add("NameOnCard", aesEcryptor.encrypt(etNameOnCard.Text, encryptionKey, initVector));
                    dataDictionary.Add("Description", aesEcryptor.encrypt(etDescription.Text, encryptionKey, initVector));
                    dataDictionary.Add("InsuredRID", memberDetails["InsuredRid"]);
                    dataDictionary.Add("IsHSA", IsHSATextView.Text == "Yes" ? "True" : "False");
                    dataDictionary.Add("IsActive", Convert.ToString(true));
                    dataDictionary.Add("PaymentMethod", "Card Payment");
                    dataDictionary.Add("SavedMode", Convert.ToString(true));
                    dataDictionary.Add("LastName", memberDetails["LastName"]);
                    dataDictionary.Add("emailAddress", memberDetails["emailaddress"]);
                    dataDictionary.Add("FirstName", memberDetails["FirstName"]);
                    dataDictionary.Add("ModifiedBy", memberDetails["userName"]);

                    // The three ID keys are always present. In add mode they carry null values, so
                    // both modes send the same set of keys.
                    if (editCard != null)
                    {
                        dataDictionary.Add("InsuredPaymentSettingRID", editCard.InsuredPaymentSettingRID.ToString());
                        dataDictionary.Add("CardCustomerID", editCard.CardCustomerID);
                        dataDictionary.Add("CardFingerPrintID", editCard.CardFingerPrintID);
                    }
                    else
                    {
                        dataDictionary.Add("InsuredPaymentSettingRID", null);
                        dataDictionary.Add("CardCustomerID", null);
                        dataDictionary.Add("CardFingerPrintID", null);
                    }

                    // The async void call returns at once; its results arrive later as alerts.
                    makeStripeApiToSaveNewCard(dataDictionary);

                }
            };

            // Set up clear click event
            btnClear.Click += (sender, e) =>
            {
                // Clears the visible fields only. editCard, editCardRID, _date and the edit
                // month/year stay set, so after Clear in edit mode a save still targets the same
                // card once the fields are refilled.
                FindViewById<EditText>(Resource.Id.etCardNumber).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etAddCardCVC).Text = string.Empty;
                FindViewById<TextView>(Resource.Id.etExpirationDate).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etNameOnCard).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etBillingAddressLine1).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etBillingAddressLine2).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etCity).Text = string.Empty;
                FindViewById<TextView>(Resource.Id.etState).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etZip).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etCardDescription).Text = string.Empty;
                FindViewById<EditText>(Resource.Id.etIsHSA).Text = string.Empty;
            };

            // When terms are not yet accepted, the terms screen opens over this one; a cancel
            // result there is handled in OnActivityResult.
            if (!preferences.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent nextScreen = new Intent(this, typeof(TermsConditionActivity));
                nextScreen.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(nextScreen, 0);
            }


        }

        /// <summary>
        /// Any request code counts. A canceled result from the terms screen calls FinishAffinity,
        /// closing this activity and those below it in the same task.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        private void ShowAuthorisePaymentAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("No", (c, ev) =>
                {
                });
                alert.SetButton2("Yes", (c, ev) =>
                {
                });
                alert.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Second step of a save: posts the dictionary returned by the gateway call to the member
        /// account endpoint. On OK, a Success value of True (any case) shows the success alert that
        /// finishes the screen. A Failed value of CardIncorrect shows the card-number error, and
        /// every other reply, including a body that deserializes to null, shows the already-exists
        /// message. Unauthorized logs the member out.
        /// </summary>
        private async void makeSimplicityApiCallToSaveNewCard(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage memberAccountSettingsResponseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.member-portal.example/simplicityapi/api/MemberAccountSettings/MemberNewCard");

            switch (memberAccountSettingsResponseMessage.StatusCode)
            {

                case System.Net.HttpStatusCode.OK:
                    var memberAccountSettingsResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(memberAccountSettingsResponseMessage.Content.ReadAsStringAsync().Result);
                    StopProgress(progressDialog);
                    if (memberAccountSettingsResponse != null)
                    {
                        if (memberAccountSettingsResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            if (editCard != null)
                            {
                                ShowSuccessAlert("Success !", "Card information is successfully updated.");
                            }
                            else
                            {
                                ShowSuccessAlert("Success !", "Card information is successfully saved.");
                            }
                        }
                        else if(memberAccountSettingsResponse["Failed"].Equals("CardIncorrect", StringComparison.OrdinalIgnoreCase))
                        {
                            ShowAlert("Failed !", "Card number incorrect");
                        }
                        else
                        {
                            ShowAlert("Error !", "This card number already exists");
                        }
                    }

                    else
                    {
                        ShowAlert("Error !", "This card number already exists");
                    }

                    break;
                case System.Net.HttpStatusCode.Unauthorized:
                    StopProgress(progressDialog);
                    NavigateToLoginScreen();
                    break;
                default:
                    StopProgress(progressDialog);
                    break;
            }
        }

        /// <summary>
        /// First step of a save: posts the encrypted form to the payment gateway endpoint. Only an
        /// errorBrief of Success (any case) continues to the account call, and the gateway's whole
        /// reply dictionary, not the form dictionary, becomes that call's body. Any other
        /// errorBrief text is shown as the error, and a null body shows nothing.
        /// </summary>
        private async void makeStripeApiToSaveNewCard(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage stripeResponseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://gateway.payments.example/paymentgateway/api/Payment/MemberNewCardStripeDetails");

            switch (stripeResponseMessage.StatusCode)
            {

                case System.Net.HttpStatusCode.OK:
                    var stripeResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(stripeResponseMessage.Content.ReadAsStringAsync().Result);
                    StopProgress(progressDialog);

                    if (stripeResponse != null)
                    {
                        if (stripeResponse["errorBrief"].Equals("Success", StringComparison.OrdinalIgnoreCase))
                        {
                            // The CVC entry is set to null before the reply is passed on, so the
                            // account call receives no CVC value.
                            stripeResponse["CVC"] = null;
                            makeSimplicityApiCallToSaveNewCard(stripeResponse);
                          
                        }
                        else
                        {
                            ShowAlert("Error !", stripeResponse["errorBrief"]);
                        }
                      
                    }

                    break;
                case System.Net.HttpStatusCode.Unauthorized:
                    StopProgress(progressDialog);
                    NavigateToLoginScreen();
                    break;
                // Statuses other than OK and Unauthorized only close the progress dialog, with no
                // message.
                default:
                    StopProgress(progressDialog);
                    break;
            }
        }

        /// <summary>
        /// Fills the form from an existing card for editing. Card number and CVC stay blank, so
        /// they must be typed again to pass validateMandatoryFields.
        /// </summary>
        private void PopulateEditCardData(CreditCard editCardDetail)
        {
            etBillingAddressLine1.Text = editCardDetail.Address1;
            etBillingAddressLine2.Text = editCardDetail.Address2;
            etCity.Text = editCardDetail.City;
            etState.Text = editCardDetail.State;
            etZip.Text = editCardDetail.ZIP;
            etCardCVC.Text = string.Empty; // Do not populate CVC
            etCardNumber.Text = string.Empty; // Do not populate CardNumber
            etNameOnCard.Text = editCardDetail.Name;
            // ExpirationDate is read as month, slash, two-digit year. For example, "5/31" gives
            // month 5 and year "20"+"31" = 2031, and _date becomes the first of that month.
            editExpMonth = Convert.ToInt32(editCardDetail.ExpirationDate.Substring(0, editCardDetail.ExpirationDate.IndexOf("/")));
            editExpYear = Convert.ToInt32("20" + editCardDetail.ExpirationDate.Substring(editCardDetail.ExpirationDate.IndexOf("/") + 1));
            etExpirationDate.Text = editExpMonth + "/" + editExpYear;
            _date = new DateTime(editExpYear, editExpMonth, 1);
            etNameOnCard.Text = editCardDetail.Name;
            etDescription.Text = editCardDetail.Description;
            // Only the exact string True maps to Yes; anything else, including null, shows No.
            if (editCardDetail.IsHSA == "True")
            {
                IsHSATextView.Text = "Yes";
            }
            else
            {
                IsHSATextView.Text = "No";
            }
        }

        private bool validateMandatoryFields()
        {
            if (String.IsNullOrWhiteSpace(etCardNumber.Text))
            {
                ShowAlert("Error", "Card number field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etCardCVC.Text))
            {
                ShowAlert("Error", "CVC field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etExpirationDate.Text))
            {
                ShowAlert("Error", " Expiration date field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etNameOnCard.Text))
            {
                ShowAlert("Error", "Name on card field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etBillingAddressLine1.Text))
            {
                ShowAlert("Error", "BillingAddressLine1 field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etCity.Text))
            {
                ShowAlert("Error", "City field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etState.Text))
            {
                ShowAlert("Error", "State field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etZip.Text))
            {
                ShowAlert("Error", "ZIP field cannot be blank");
                return false;
            }
            if (String.IsNullOrWhiteSpace(etDescription.Text))
            {
                ShowAlert("Error", "Card description field cannot be blank");
                return false;
            }


            return true;
        }

        /// <summary>
        /// Checks the zip format through Validator.IsValidZip, then rejects a description already
        /// used by another card, compared case-insensitively through ToLower.
        /// </summary>
        private bool isCardDetailsValidated()
        {
            bool isValid = true;

            if (!Validator.IsValidZip(etZip.Text))
            {
                ShowAlert("Error!", "Invalid ZIP!");
                return false;
            }

            // Cards whose RID equals editCardRID are skipped, so an edited card may keep its own
            // description. When myCardDetails is null, the ?. yields a null count, and null > 0 is
            // false, so the check passes.
            if (myCardDetails?.Where(n => n.Description.ToLower() == etDescription.Text.ToLower() && !(n.InsuredPaymentSettingRID == editCardRID)).ToList().Count > 0)
            {
                ShowAlert("Error!", "Card description already exists.");
                return false;
            }

            return isValid;
        }

        private static void StopProgress(ProgressDialog progressDialog)
        {
            // Dismiss after Hide removes the dialog from the window, not just from view.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Shows a one-button alert whose OK does nothing; touching outside it does not close it.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (c, ev) =>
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
        /// Works like ShowAlert, but OK finishes this activity. If showing fails, it falls back to
        /// ShowAlert with a network error message.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (c, ev) =>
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
        /// Stores the picked date in _date and clamps any date before today to today, so the field
        /// never shows a past month; for example, picking a day in an earlier month shows the
        /// current month. The field shows month/year without padding, matching what Save sends.
        /// </summary>
        void HandleDateSet(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
        {

            _date = e.Date;
            TextView tvExpDate = FindViewById<TextView>(Resource.Id.etExpirationDate);
            if (_date < DateTime.Today)
            {
                _date = DateTime.Today;
                tvExpDate.Text = string.Format(Convert.ToString(DateTime.Today.Month) + "/" + Convert.ToString(DateTime.Today.Year));
            }
            else
            {
                tvExpDate.Text = string.Format(Convert.ToString(_date.Month) + "/" + Convert.ToString(_date.Year));
            }
        }
        /// <summary>
        /// DatePickerDialog months are zero-based, hence Month - 1. In edit mode the picker starts
        /// on the last day of the card's month (month 4 gives DaysInMonth = 30); otherwise it
        /// starts on _date.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            if (editExpMonth != 0)
            {
                return new Android.App.DatePickerDialog(this, HandleDateSet, editExpYear, editExpMonth - 1, DateTime.DaysInMonth(editExpYear, editExpMonth));
            }
            else
            {
                return new Android.App.DatePickerDialog(this, HandleDateSet, _date.Year, _date.Month - 1, _date.Day);
            }
        }

        public void ValidateAddCardExpirationDate(Object sender, EventArgs e)
        {

            EditText date = FindViewById<EditText>(Resource.Id.etExpirationDate);
            DateTime expirationDate;
            DateTime.TryParse(date.Text, out expirationDate);

            if (!date.HasFocus && (expirationDate == DateTime.MinValue))
            {
                date.Error = "Please enter a valid date!";
            }

            if (expirationDate < DateTime.Now.AddMonths(1))
            {
                date.Error = "Card needs to be valid for atleast a month!";
            }
        }


        //Interface method for state list data
        public void okclick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Receives the state chosen in StateListDialog and keeps its first two characters, which
        /// Save sends as BillingState.
        /// </summary>
        public void onFinishEditDialog(string selectedState)
        {
           etState.Text = selectedState.Substring(0, 2);
        }

        /// <summary>
        /// OnStart and OnStop raise and lower the shared activity counter in CustomBaseActivity;
        /// the two must stay paired for the count to stay balanced.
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
        /// When the shared went-to-background flag is true, the passcode screen opens and the flag
        /// is cleared, so the screen appears once per return.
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

        /// <summary>
        /// Called on an Unauthorized reply: opens HomeActivity, finishes this screen, clears the
        /// stored member details, credentials and auth token, and marks the session as logged out.
        /// Apply writes the preferences asynchronously.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent loginScreen = new Intent(this, typeof(HomeActivity));
            StartActivity(loginScreen);
            Finish();
            ISharedPreferencesEditor editor = preferences.Edit();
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
