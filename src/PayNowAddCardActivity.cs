/*
 * Runs the screen where a member enters a new card and billing address to pay an amount chosen on
 * an earlier screen. OnCreate reads the stored member record and the launching Intent's cards,
 * amount and due date, then wires the field pickers and the Pay Now button. Pay Now validates the
 * form, encrypts the card fields and passes a serialized request plus a summary to
 * PayNowConfirmationActivity. The other methods post dictionaries to payment endpoints, branch on
 * the returned status text and show alerts. An HTTP 401 clears the stored login and returns to
 * HomeActivity. State passes between methods through _date, confirmDictionary and the apiResponse
 * field.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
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
using static Android.App.DatePickerDialog;
using static Android.Widget.PopupMenu;
using Application = Android.App.Application;
using Android.Util;

namespace IxteRel
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so Android does not recreate
    /// the activity on them, and typed fields and _date are kept.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, Label = "PayNowAddCardActivity")]
    public class PayNowAddCardActivity : CustomBaseActivity, Helper.StateListDialog.StateListDialogListener
    {
        /// <summary>
        /// selectedAmount stays the string received in the Intent and is sent unchanged in both
        /// dictionaries; it is parsed only for the minimum-amount check.
        /// </summary>
        private string selectedAmount, dueDate;
        private ImageView ivCardCancel;
        /// <summary>
        /// The chosen expiration date starts at today. OnCreateDialog reads it to place the picker,
        /// and Pay Now reads it to build the encrypted expiration value.
        /// </summary>
        DateTime _date = DateTime.Today;
        /// <summary>
        /// The member's existing cards, used only to reject a description that is already taken.
        /// </summary>
        private List<CreditCard> myCardDetails;

        EditText AddCardNumber, AddCardBillingAddressLine1, AddCardBillingAddressLine2, AddCardCity, AddCardZip, AddCardCVC;
        TextView AddCardExpirationDate, AddCardState;
        EditText AddCardNameOnCard, AddCardDescription, saveInfoTextView, IsHSATextView;
        Button saveButton, clearButton, payNowButton;
        /// <summary>
        /// The apiResponse field holds the last MakePayment response, which the View PDF button
        /// reads later. confirmDictionary is rebuilt on each Pay Now and can be extended after the
        /// new-card call.
        /// </summary>
        Dictionary<string, string> memberDetails, apiResponse, confirmDictionary;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_paynowAddCard);

            // MemberDetails is a JSON object in the User_Info preferences. Its keys InsuredRid,
            // LastName, emailaddress, FirstName and userName are indexed directly later, so a
            // missing key throws KeyNotFoundException.
            ISharedPreferences settings = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            string memberDetailString = settings.GetString("MemberDetails", "");
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(memberDetailString);

            // The CardDetails, Amount and DueDate extras are required; GetStringExtra returns null
            // for a missing extra, and the ToString calls would then throw.
            myCardDetails = JsonConvert.DeserializeObject<List<CreditCard>>(Intent.GetStringExtra("CardDetails"));
            selectedAmount = Intent.GetStringExtra("Amount").ToString();
            dueDate = Intent.GetStringExtra("DueDate").ToString();

            AddCardNumber = FindViewById<EditText>(Resource.Id.etAddCardNumber);
            AddCardBillingAddressLine1 = FindViewById<EditText>(Resource.Id.etBillingAddressLine1);
            AddCardBillingAddressLine2 = FindViewById<EditText>(Resource.Id.etBillingAddressLine2);
            AddCardCity = FindViewById<EditText>(Resource.Id.etCity);
            AddCardZip = FindViewById<EditText>(Resource.Id.etZIP);
            AddCardCVC = FindViewById<EditText>(Resource.Id.etCVC);
            AddCardExpirationDate = FindViewById<TextView>(Resource.Id.tvExpirationDate);
            AddCardNameOnCard = FindViewById<EditText>(Resource.Id.etNameOnCard);
            AddCardDescription = FindViewById<EditText>(Resource.Id.etCardDescription);
            AddCardState = FindViewById<TextView>(Resource.Id.tvState);
            saveInfoTextView = FindViewById<EditText>(Resource.Id.tvSaveInfo);
            IsHSATextView = FindViewById<EditText>(Resource.Id.tvIsHSA);

            ivCardCancel = FindViewById<ImageView>(Resource.Id.ivCardCancel);
            // Cancel closes the screen without sending anything.
            ivCardCancel.Click += (sender, e) =>
            {
                this.Finish();
            };

            // The state dialog is shown without a tag, and its selection arrives through
            // onFinishEditDialog rather than through this handler.
            AddCardState.Click += delegate
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                Helper.StateListDialog dialog = new Helper.StateListDialog();
                dialog.Show(transaction, null);
            };

            // The field's text becomes the chosen item's title, so Pay Now can compare it with
            // "Yes" exactly. Any other text, including an untouched field, is sent as False.
            saveInfoTextView.Click += (sender, e) =>
            {
                PopupMenu menu = new PopupMenu(this, saveInfoTextView);
                menu.Menu.Add(0, 0, 0, "Yes");
                menu.Menu.Add(0, 1, 0, "No");
                menu.Inflate(Resource.Menu.pop_menu);

                menu.MenuItemClick += (s1, arg1) =>
                {
                    System.Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    saveInfoTextView.Text = arg1.Item.TitleFormatted.ToString();
                };

                menu.DismissEvent += (s2, arg2) =>
                {
                    System.Console.WriteLine("menu dismissed");
                };

                menu.Show();
            };

            // Same Yes/No popup as the save-info field; only the exact text "Yes" marks the card
            // as HSA.
            IsHSATextView.Click += (sender, e) =>
            {
                PopupMenu menu = new PopupMenu(this, IsHSATextView);
                menu.Menu.Add(0, 0, 0, "Yes");
                menu.Menu.Add(0, 1, 0, "No");
                menu.Inflate(Resource.Menu.pop_menu);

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

            // ShowDialog(0) uses Android's managed dialogs: OnCreateDialog builds the picker for
            // id 0 the first time, and later calls reuse that dialog.
            AddCardExpirationDate.Click += (sender, e) =>
            {
                ShowDialog(0);
            };

            // Save and Clear are hidden here, so Pay Now is the only action on this screen.
            saveButton = FindViewById<Button>(Resource.Id.btnSave);
            saveButton.Visibility = ViewStates.Gone;
            clearButton = FindViewById<Button>(Resource.Id.btnClear);
            clearButton.Visibility = ViewStates.Gone;

            payNowButton = FindViewById<Button>(Resource.Id.btnPayNow);
            payNowButton.Click += (sender, e) =>
           {
               double amount = Convert.ToDouble(selectedAmount);
               if (amount <= 0)
               {
                   ShowAlert("Error", "Amount cannot be Zero");
                   return;
               }
               else if (amount < 0.50)
               {
                   ShowAlert("Error", "Amount cannot be less than or equal to $0.5");
                   return;
               }
               else if (validateMandatoryFields() && isCardDetailsValidated())
               {
                   AESEcryptor encryptor = new AESEcryptor();
                   // One random IV and one derived key are created per submission, and every
                   // encrypted field below uses that same pair.
                   String passwordIV = AESEcryptor.GenerateRandomIV(16);
                   String encryptionKey = AESEcryptor.getHashSha256("YOUR_ENCRYPTION_KEY", 31);

                   Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                   dataDictionary.Add("BillingAddress1", encryptor.encrypt(AddCardBillingAddressLine1.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("BillingAddress2", encryptor.encrypt(AddCardBillingAddressLine2.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("BillingCity", encryptor.encrypt(AddCardCity.Text, encryptionKey, passwordIV));
                   // Only the first two characters of the state text are sent, so the text must be
                   // at least two long; onFinishEditDialog already trims it to two.
                   dataDictionary.Add("BillingState", encryptor.encrypt(string.Format(Convert.ToString(AddCardState.Text[0]) + Convert.ToString(AddCardState.Text[1])), encryptionKey, passwordIV));
                   dataDictionary.Add("BillingZip", encryptor.encrypt(AddCardZip.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("CVC", encryptor.encrypt(AddCardCVC.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("CardNumber", encryptor.encrypt(AddCardNumber.Text, encryptionKey, passwordIV));
                   // The expiration comes from _date, not from the label, as month/year without
                   // padding; for example 15 March 2027 becomes "3/2027".
                   dataDictionary.Add("ExpirationDate", encryptor.encrypt(string.Format(Convert.ToString(_date.Month) + "/" + Convert.ToString(_date.Year)), encryptionKey, passwordIV));
                   // Identity fields are copied from the stored member record in plain text,
                   // unlike the card and address fields.
                   dataDictionary.Add("InsuredRID", memberDetails["InsuredRid"]);
                   dataDictionary.Add("IsActive", "True");
                   dataDictionary.Add("NameOnCard", encryptor.encrypt(AddCardNameOnCard.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("PaymentMethod", "Card Payment");
                   dataDictionary.Add("SavedMode", (saveInfoTextView.Text == "Yes") ? "True" : "False");
                   dataDictionary.Add("IsHSA", (IsHSATextView.Text == "Yes") ? "True" : "False");
                   dataDictionary.Add("Description", encryptor.encrypt(AddCardDescription.Text, encryptionKey, passwordIV));
                   dataDictionary.Add("LastName", memberDetails["LastName"]);
                   dataDictionary.Add("emailAddress", memberDetails["emailaddress"]);
                   dataDictionary.Add("FirstName", memberDetails["FirstName"]);
                   dataDictionary.Add("ModifiedBy", memberDetails["userName"]);
                   // The amount is sent as the original string, not the parsed double.
                   dataDictionary.Add("Amount", selectedAmount);

                   // confirmDictionary is what the confirmation screen receives: due date, method,
                   // last four digits, amount and a new-card flag.
                   confirmDictionary = new Dictionary<string, string>();
                   confirmDictionary.Add("DueDate", dueDate);
                   confirmDictionary.Add("isCardOrAccount", "Card Payment");

                   // The length check in isCardDetailsValidated guarantees at least four
                   // characters here; for example "4111111111111111" gives "1111".
                   String cardNumber = AddCardNumber.Text.Substring(AddCardNumber.Text.Length - 4, 4);
                   confirmDictionary.Add("CardAccountDetails", cardNumber);
                   confirmDictionary.Add("Amount", selectedAmount);
                   confirmDictionary.Add("isNewCard", "True");

                   // The full request travels as one JSON string under JsonCall, inside the
                   // already-serialized confirmation dictionary.
                   confirmDictionary.Add("JsonCall", JsonConvert.SerializeObject(dataDictionary));

                   Intent intent = new Intent(this, typeof(PayNowConfirmationActivity));
                   intent.PutExtra("ConfirmationDictionary", JsonConvert.SerializeObject(confirmDictionary));
                   this.StartActivity(intent);
                   // Finishing here means Back from the confirmation screen does not return to
                   // this filled-in form.
                   this.Finish();
               }
           };

            // The terms check runs after all handlers are wired. If the terms were never accepted,
            // the terms screen opens with request code 0 and its result is handled in
            // OnActivityResult.
            if (!settings.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(intent, 0);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The request code is not checked. A cancelled result calls FinishAffinity, which
            // closes this activity and those below it with the same affinity in the task; any
            // other result leaves the form open.
            if (resultCode == Result.Canceled)
                FinishAffinity();
        }

        /// <summary>
        /// Posts to MemberNewCardPayment. A null body means the card already exists, and "Success"
        /// (any case) in errorBrief opens the confirmation screen; any other errorBrief is shown as
        /// the error. confirmDictionary must already be built, or the Add on success throws.
        /// </summary>
        private async void makeSimplicityApiCallToSaveNewCard(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://portal.example/paymentsapi/api/MemberAccountSettings/MemberNewCardPayment");
            string getResponseString = string.Empty;

            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
            {
                getResponseString = responseMessage.Content.ReadAsStringAsync().Result;
                Dictionary<string, string> apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(getResponseString);
                StopProgress(progressDialog);

                if (apiResponse == null)
                {
                    ShowAlert("Error !", "This card number already exists");
                }
                else if (apiResponse["errorBrief"].Equals("Success", StringComparison.OrdinalIgnoreCase))
                {
                    Intent intent = new Intent(this, typeof(PayNowConfirmationActivity));
                    // The new-card response is added to the existing summary under
                    // PayNewCardDictionary, so the confirmation screen gets both.
                    confirmDictionary.Add("PayNewCardDictionary", JsonConvert.SerializeObject(apiResponse));
                    intent.PutExtra("ConfirmationDictionary", JsonConvert.SerializeObject(confirmDictionary));
                    this.StartActivity(intent);
                    Finish();
                }
                else
                {
                    ShowAlert("Error !", apiResponse["errorBrief"]);
                }
            }
        }

        /// <summary>
        /// Posts card details to the gateway endpoint. On a "Success" errorBrief, the gateway's own
        /// response dictionary becomes the request for makeSimplicityApiCallToSaveNewCard, chaining
        /// the two calls. A 401 logs the member out.
        /// </summary>
        private async void makeStripeApiToSaveNewCard(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://gateway.example/paymentgateway/api/Payment/MemberNewCardStripeDetails");
            string getResponseString = string.Empty;

            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
            {
                getResponseString = responseMessage.Content.ReadAsStringAsync().Result;
                Dictionary<string, string> apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(getResponseString);
                StopProgress(progressDialog);

                if (apiResponse != null)
                {
                    if (apiResponse["errorBrief"].Equals("Success", StringComparison.OrdinalIgnoreCase))
                    {
                        makeSimplicityApiCallToSaveNewCard(apiResponse);
                    }
                    else
                    {
                        ShowAlert("Error !", apiResponse["errorBrief"]);
                    }
                }
            }
            else if(responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                NavigateToLoginScreen();
            }
        }

        /// <summary>
        /// Asks the member to confirm before charging. With the legacy AlertDialog API, SetButton
        /// fills the positive slot with "No", which only closes. SetButton2 fills the negative slot
        /// with "Yes", which starts the payment post.
        /// </summary>
        private void ShowAuthorisePaymentAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                var alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetButton("No", (s, ev) =>
                {
                });
                alertDialog.SetButton2("Yes", (s, ev) =>
                {
                    makeAPICallToUpdateData(dataDictionary);
                });
                alertDialog.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Posts to MakePayment and keeps the parsed body in the apiResponse field, because the
        /// success alert's View PDF button reads it later. Status is compared case-insensitively;
        /// an empty value or anything other than Success, Pending or Failed is reported as
        /// rejected.
        /// </summary>
        private async void makeAPICallToUpdateData(Dictionary<string, string> dataDictionary)
        {
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing your payment", true);
            HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://portal.example/paymentsapi/api/Payment/MakePayment");
            string getResponseString = string.Empty;

            if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
            {
                getResponseString = responseMessage.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(getResponseString);

                if (apiResponse != null)
                {
                    // Formatting with "{0}" turns a null CardNumber into an empty string in the
                    // message.
                    string lastFourDigits = apiResponse["CardNumber"];
                    lastFourDigits = string.Format("{0}", lastFourDigits);

                    if (String.IsNullOrEmpty(apiResponse["Status"]))
                    {
                        StopProgress(progressDialog);
                        string msg = string.Format("Your payment was rejected");
                        ShowAlert("Error", msg);
                    }
                    else if (apiResponse["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        // The placeholders take, in order, email, amount, today's date, the
                        // literal "Card ending", the card digits and the confirmation number.
                        string msg = string.Format("Email Confirmation has been sent to {0}" +
                           "  Payment Amount : ${1}  Payment Date : {2}  Payment received from : {3} {4}" +
                           " Payment Confirmation Number : {5}  This Transaction will appear on Simplicity on your payment", apiResponse["emailAddress"], apiResponse["Amount"], DateTime.Today, "Card ending", lastFourDigits, apiResponse["PaymentConfirmationNumber"]);
                        ShowSuccessAlert("Thank you for your Payment", msg);
                    }
                    else if (apiResponse["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Payment Status", "Your Payment is pending");
                    }
                    else if (apiResponse["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error", "Your payment has been declined");
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        // An unrecognised status is appended to the message, for example "Your
                        // payment was rejected,Refunded".
                        string msg = string.Format("Your payment was rejected,{0}", apiResponse["Status"]);
                        ShowAlert("Error", msg);
                    }
                }
            }
            else if (responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                NavigateToLoginScreen();
            }
        }

        private bool validateMandatoryFields()
        {
            if (String.IsNullOrWhiteSpace(AddCardNumber.Text))
            {
                ShowAlert("Error", "Card Number field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardCVC.Text))
            {
                ShowAlert("Error", "CVC field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardExpirationDate.Text))
            {
                ShowAlert("Error", " Expiration Date field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardNameOnCard.Text))
            {
                ShowAlert("Error", "Name on Card field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardBillingAddressLine1.Text))
            {
                ShowAlert("Error", "BillingAddressLine1 field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardCity.Text))
            {
                ShowAlert("Error", "City Field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardState.Text))
            {
                ShowAlert("Error", "State field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardZip.Text))
            {
                ShowAlert("Error", "ZIP Field Cannot be blank");
                return false;
            }
            else if (String.IsNullOrWhiteSpace(AddCardDescription.Text))
            {
                ShowAlert("Error", "Card Description field Cannot be blank");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Runs only after validateMandatoryFields succeeds, so every field read here is non-blank.
        /// It stops at the first failing rule with its own alert.
        /// </summary>
        private bool isCardDetailsValidated()
        {
            bool isValidated = true;

            // The confirmation shows the last four digits, so a shorter number cannot be used.
            if (AddCardNumber.Text.Length < 4)
            {
                ShowAlert("Error!", "Invalid Card Number!");
                return false;
            }

            // ZIP format rules live in Validator.IsValidZip.
            if (!Validator.IsValidZip(AddCardZip.Text))
            {
                ShowAlert("Error!", "Invalid Zip!");
                return false;
            }

            // The description match ignores case through ToLower, so an existing "Work" blocks a
            // new "WORK". Saved cards with a null Description never match.
            List<CreditCard> sameDescriptionCards = myCardDetails.Where(n => n.Description?.ToLower() == AddCardDescription.Text.ToLower()).ToList();

            if (sameDescriptionCards.Count > 0)
            {
                ShowAlert("Error!", "Card Description already exists.");
                return false;
            }

            return isValidated;
        }

        /// <summary>
        /// Picker result handler. A date before today is clamped to today; for example, choosing a
        /// date in a past year shows the current month and year and stores today in _date.
        /// </summary>
        void HandleDateSet(object sender, Android.App.DatePickerDialog.DateSetEventArgs e)
        {
            _date = e.Date;

            if (_date < DateTime.Today)
            {
                _date = DateTime.Today;
                AddCardExpirationDate.Text = string.Format(Convert.ToString(DateTime.Today.Month) + "/" + Convert.ToString(DateTime.Today.Year));
            }
            else
            {
                AddCardExpirationDate.Text = string.Format(Convert.ToString(_date.Month) + "/" + Convert.ToString(_date.Year));
            }
        }

        /// <summary>
        /// DatePickerDialog months are zero-based, so Month - 1 makes March (3) open on index 2.
        /// The picker opens on the last chosen _date.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            return new Android.App.DatePickerDialog(this, HandleDateSet, _date.Year, _date.Month - 1, _date.Day);
        }

        /// <summary>
        /// Sets an inline error only when the field has lost focus and holds fewer than 16
        /// characters; 15 digits flags it, 16 or more do not.
        /// </summary>
        public void ValidateAddCardNumber(object sender, EventArgs e)
        {
            EditText etAddCardNumber = FindViewById<EditText>(Resource.Id.etAddCardNumber);
            if (!etAddCardNumber.HasFocus && etAddCardNumber.Text.Length < 16)
            {
                etAddCardNumber.Error = "16 digits card number required!";
            }
        }

        public void onFinishEditDialog(string selectedState)
        {
            // Only the first two characters of the chosen entry are kept; Pay Now sends that text
            // as BillingState and needs it to be at least two long.
            AddCardState.Text = selectedState.Substring(0, 2); //get selected State..
        }

        /// <summary>
        /// Hides and then dismisses the dialog; each network path calls it once its response has
        /// been read.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Shared error alert with a single OK button that only closes it. Tapping outside does not
        /// close it.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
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

        /// <summary>
        /// Success alert whose View PDF button posts details of the completed payment to
        /// ViewPaymentDetailPDF. It opens the returned URL in DocumentViewerActivity and shows an
        /// error if the URL is empty.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                var alertDialog = new AlertDialog.Builder(this).Create();
                alertDialog.SetTitle(title);
                alertDialog.SetMessage(alertMsg);
                alertDialog.SetCanceledOnTouchOutside(false);
                alertDialog.SetButton("View PDF", async (sender, e) =>
                {
                    Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                    // These reads use the apiResponse field set by makeAPICallToUpdateData, so
                    // each key must be present in the MakePayment response.
                    dataDictionary.Add("FirstName", apiResponse["FirstName"]);
                    dataDictionary.Add("LastName", apiResponse["LastName"]);
                    dataDictionary.Add("Amount", apiResponse["Amount"]);
                    dataDictionary.Add("CardNumber", apiResponse["CardNumber"]);
                    dataDictionary.Add("AccountNumber", apiResponse["AccountNumber"]);
                    dataDictionary.Add("Status", apiResponse["Status"]);

                    ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
                    HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://portal.example/paymentsapi/api/Payment/ViewPaymentDetailPDF");
                    string getResponseString = string.Empty;

                    if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        getResponseString = responseMessage.Content.ReadAsStringAsync().Result;
                        // This local shadows the field inside this block only; the field still
                        // holds the payment response for a later tap.
                        Dictionary<string, string> apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(getResponseString);
                        StopProgress(progressDialog);

                        if (apiResponse != null)
                        {
                            if (String.IsNullOrEmpty(apiResponse["SuccessPaymentPDFUrl"]))
                            {
                                ShowAlert("Error!", "Unable to load Data");
                            }
                            else
                            {
                                Intent intent = new Intent(this, typeof(DocumentViewerActivity));
                                // The URL is passed under PDF_PATH, the key the document viewer
                                // reads.
                                intent.PutExtra("PDF_PATH", apiResponse["SuccessPaymentPDFUrl"]);
                                this.StartActivity(intent);
                            }
                        }
                    }
                    else if (responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        NavigateToLoginScreen();
                    }
                });

                alertDialog.SetButton2("OK", (s, ev) =>
                {
                });

                alertDialog.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        protected override void OnStop()
        {
            // s_activitycounter is shared through the base class; it is decremented on each stop
            // and incremented on each start of this screen.
            s_activitycounter -= 1;
            base.OnStop();
        }

        protected override void OnStart()
        {
            s_activitycounter += 1;
            base.OnStart();
        }

        protected override void OnResume()
        {
            // If m_isAppWentToBg is set, the passcode screen opens before this one resumes, and
            // the flag is cleared so it is shown only once.
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
                m_isAppWentToBg = false;
            }

            base.OnResume();
        }

        /// <summary>
        /// Used on any 401 response. It opens HomeActivity and finishes this screen, then blanks
        /// the stored member details, username, password and auth token and sets IsLogout. Apply
        /// writes these preferences in the background.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences sharedPreferences = Android.App.Application.Context.GetSharedPreferences("User_Info",
            FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            this.StartActivity(intent);
            Finish();
            ISharedPreferencesEditor editor = sharedPreferences.Edit();
            editor.PutString("IsAppInBackground", "False");
            editor.PutString("MemberDetails", string.Empty);
            editor.PutString("Username", string.Empty);
            editor.PutString("Password", string.Empty);
            editor.PutString("IsLogout", "True");
            editor.PutString("AuthToken", String.Empty);
            editor.Apply();
        }
    }
}
