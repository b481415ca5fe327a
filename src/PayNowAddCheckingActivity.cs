/*
 * Runs an Android screen where a signed-in member enters checking account details to pay a chosen
 * amount now. On creation it reads member details from the "User_Info" preferences, and reads the
 * saved checks, amount and due date from the starting intent. It then wires two Yes/No popups and
 * the Pay Now button. Pay Now runs validateMandatoryFields and then isAccountDetailsValidated,
 * builds a request dictionary and posts it to ValidateRoutingNumber; on success it hands off to
 * PayNowConfirmationActivity. A 401 from any call clears the stored session through
 * NavigateToLoginScreen. The apiResponse field is shared: ShowSuccessAlert reads whatever
 * MakePayment response makeAPICallToUpdateData stored in it last.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Newtonsoft.Json;
using IxteRel.Helper;
using IxteRel.Models;

namespace IxteRel
{
    // Add Checking Activity
    [Activity(Label = "PayNowAddCheckingActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize))]
    public class PayNowAddCheckingActivity : CustomBaseActivity
    {

        // Views 
        string selectedAmount;
        /// <summary>
        /// Amount and due date arrive as strings from the previous screen and are passed on
        /// unchanged to the API and the confirmation screen.
        /// </summary>
        string dueDate;
        ImageView ivCheckCancel;
        /// <summary>
        /// Checks the member already has; used only to reject a description that duplicates an
        /// existing one.
        /// </summary>
        List<Echeck> myCheckDetails;
        // Controls
        EditText AddCheckingBankName;
        EditText AddCheckingNameOnAccount;
        EditText AddCheckingBankRoutingNumber;
        EditText AddCheckingBankAccountNumber;
        EditText AddCheckingDescription;
        EditText saveInfoTextView;
        EditText IsHSATextView;
        Button AddCheckingSaveButton, AddCheckingClearButton, payNowButton;


        // parsed Data from API
        Dictionary<string, string> memberDetails;
        /// <summary>
        /// Last parsed API response, overwritten by each call that succeeds; the View PDF button in
        /// ShowSuccessAlert reads its fields later.
        /// </summary>
        Dictionary<string, string> apiResponse;

        /// <summary>
        /// Startup order matters: member details, intent extras and view bindings must all be in
        /// place before the click handlers run, because the handlers read these fields.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.PayNowAddCheckingLayout);

            // get UseInfo Shared Prefrence
            var user_Data = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // get member details from Dictionary
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(user_Data.GetString("MemberDetails", ""));

            //getting Checking Details Passed from Previous Activity
            myCheckDetails = JsonConvert.DeserializeObject<List<Echeck>>(Intent.GetStringExtra("CheckDetails"));

            // getting amount and due date fromm previous activity
            selectedAmount = Intent.GetStringExtra("Amount").ToString();
            dueDate = Intent.GetStringExtra("DueDate").ToString();

            // cancel Button Image View
            ivCheckCancel = FindViewById<ImageView>(Resource.Id.add_email_cancel);
            // Closing this screen is the only exit here, since OnBackPressed swallows the back
            // key.
            ivCheckCancel.Click += (sender, e) =>
            {
                Finish();
            };
            // Binding Xamarin UI controls with java controls
            AddCheckingBankName = FindViewById<EditText>(Resource.Id.add_email_address);
            AddCheckingNameOnAccount = FindViewById<EditText>(Resource.Id.AddCheckingNameOnAccount);
            AddCheckingBankRoutingNumber = FindViewById<EditText>(Resource.Id.AddCheckingBankRoutingNumber);
            AddCheckingBankAccountNumber = FindViewById<EditText>(Resource.Id.confirmsAddCheckingBankAccountNumber);
            AddCheckingDescription = FindViewById<EditText>(Resource.Id.add_email_type);
            saveInfoTextView = FindViewById<EditText>(Resource.Id.add_email_signup_email_saveInfoTextViewBank);
            IsHSATextView = FindViewById<EditText>(Resource.Id.add_email_signup_email_IsHSATextView);

            AddCheckingSaveButton = FindViewById<Button>(Resource.Id.add_email_submit);
            // The save and clear buttons from the layout are hidden; this screen submits only
            // through Pay Now.
            AddCheckingSaveButton.Visibility = ViewStates.Gone;
            AddCheckingClearButton = FindViewById<Button>(Resource.Id.add_email_reset);
            AddCheckingClearButton.Visibility = ViewStates.Gone;

            payNowButton = FindViewById<Button>(Resource.Id.email_NextButton);
          
            // PopUp menu for is IsHSATextView field
            IsHSATextView.Click += ((sender, e) =>
            {
                // Builds a fresh menu on each tap with Yes (id 0) and No (id 1), plus whatever
                // items the Menulayout resource inflates.
                PopupMenu menu = new PopupMenu(this, IsHSATextView);
                menu.Menu.Add(0, 0, 0, "Yes");
                menu.Menu.Add(0, 1, 0, "No");
                menu.Inflate(Resource.Layout.Menulayout);
                menu.MenuItemClick += (s1, arg1) =>
                {
                    Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    // The chosen title becomes the field text; the pay handler later turns exactly
                    // "Yes" into "True" and anything else, including a never-touched empty field,
                    // into "False".
                    IsHSATextView.Text = arg1.Item.TitleFormatted.ToString();
                };

                menu.DismissEvent += (s2, arg2) =>
                {
                    Console.WriteLine("menu dismissed");
                };
                menu.Show();
            });

            // ON Click of Pay Now Button
            payNowButton.Click += ((sender, e) =>
            {
                // Short-circuit order: blank fields are reported first, and format and duplicate
                // checks run only once every field has text.
                if (validateMandatoryFields() && isAccountDetailsValidated())
                {
                        var dataObject = new Dictionary<string, string>();
                        dataObject.Add("AccountNumber", AddCheckingBankAccountNumber.Text);
                        dataObject.Add("BankName", AddCheckingBankName.Text);
                        // Dictionary keys are case-sensitive, so "InsuredRid", "emailaddress" and
                        // "userName" must match the stored member JSON exactly, or the indexer
                        // throws.
                        dataObject.Add("InsuredRID", memberDetails["InsuredRid"]);
                        dataObject.Add("IsActive", "True");
                        dataObject.Add("NameOnCard", AddCheckingNameOnAccount.Text);
                        dataObject.Add("PaymentMethod", "Check Payment");
                        dataObject.Add("RoutingNumber", AddCheckingBankRoutingNumber.Text);
                        // For example, choosing "No" or never opening the popup sends "False".
                        dataObject.Add("SavedMode", saveInfoTextView.Text == "Yes" ? "True" : "False");
                        dataObject.Add("IsHSA", IsHSATextView.Text == "Yes" ? "True" : "False");
                        dataObject.Add("Description", AddCheckingDescription.Text);
                        dataObject.Add("LastName", memberDetails["LastName"]);
                        dataObject.Add("emailAddress", memberDetails["emailaddress"]);
                        dataObject.Add("FirstName", memberDetails["FirstName"]);
                        dataObject.Add("ModifiedBy", memberDetails["userName"]);
                        dataObject.Add("Amount", selectedAmount);

                        // The method is async void, so the click handler returns at once while the
                        // progress dialog covers the request.
                        makeAPICallValidateRoutingNumber(dataObject);
                }
            });

            //On Click of  SAVE INFO TextView
            saveInfoTextView.Click += ((sender, e) =>
            {
                PopupMenu menu = new PopupMenu(this, saveInfoTextView);
                menu.Menu.Add(0, 0, 0, "Yes");
                menu.Menu.Add(0, 1, 0, "No");
                menu.Inflate(Resource.Layout.Menulayout);
                menu.MenuItemClick += (s1, arg1) =>
                {
                    Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                    saveInfoTextView.Text = arg1.Item.TitleFormatted.ToString();
                };

                menu.DismissEvent += (s2, arg2) =>
                {
                    Console.WriteLine("menu dismissed");
                };
                menu.Show();
            });

            // SHOW Terms & Conditions
            if (!user_Data.GetBoolean("TermsConditionsAccepted", false))
            {
                var TermsConditionIntent = new Intent(this, typeof(TermsConditionActivity));                
                TermsConditionIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(TermsConditionIntent, 0);
            }

        }

        // Termsa & Condtion check
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any request code is treated as the terms screen. A cancelled result finishes this
            // activity and those below it in the same task, so a member who declines cannot reach
            // payment.
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        // Method to Make API Call to Validate routing number
        async void makeAPICallValidateRoutingNumber(Dictionary<string, string> dataDictionary)
        {
            // show progress dialog
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            // The try covers the post, the JSON parse and the "Success" lookup, so a missing key
            // or malformed body also ends in the network-error alert.
            try
            {
                // call to Post Data API
                var httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.payments-api.example/simplicityapi/api/Payment/ValidateRoutingNumber");
                string content = string.Empty;
                if (httpresponse.StatusCode== System.Net.HttpStatusCode.OK)
                {
                    // if successfully recieved data then parse it to JSON Dictionary
                    content = httpresponse.Content.ReadAsStringAsync().Result;
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);

                    // hide progress dialog
                    StopProgress(progressDialog);

                    if (apiResponse != null)
                    {
                        // The comparison ignores case, so "true" or "TRUE" also counts as valid.
                        if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            //Payment Confirmation Page 
                            var dataObject = new Dictionary<string, string>();
                            dataObject.Add("DueDate", dueDate);
                            dataObject.Add("isCardOrAccount", "Check Payment");
                            // Safe because isAccountDetailsValidated requires at least 4
                            // characters; "12345678901" yields "8901".
                            string enteredAccountDetails = AddCheckingBankAccountNumber.Text.Substring(AddCheckingBankAccountNumber.Text.Length - 4, 4);
                            dataObject.Add("CardAccountDetails", enteredAccountDetails);
                            dataObject.Add("Amount", selectedAmount);
                            // The confirmation screen receives the full request, including routing
                            // and account numbers, as JSON under "JsonCall".
                            dataObject.Add("JsonCall", JsonConvert.SerializeObject(dataDictionary));

                            var intent = new Intent(this, typeof(PayNowConfirmationActivity));
                            intent.PutExtra("ConfirmationDictionary", JsonConvert.SerializeObject(dataObject));
                            StartActivity(intent);
                            Finish();
                        }
                        else
                        {
                            ShowAlert("Error !", "Invalid routing number!");
                        }
                    }
                }
                else if (httpresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    StopProgress(progressDialog);
                    // A 401 means the session is no longer accepted, so stored credentials are
                    // cleared and the user is sent to the home screen.
                    NavigateToLoginScreen();
                }
                else
                {
                    // hide progress dialog
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            }
            catch (Exception)
            {
                // hide progress dialog
                StopProgress(progressDialog);
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }


        // Show Pop-Up if payment for user's account is to be processed now 
        private void ShowAuthorisePaymentAlert(string title, string alertMsg, Dictionary<string, string> dataDictionary)
        {
            try
            {
                // Touching outside does not close the dialog. "No" only closes it, and "Yes"
                // starts the MakePayment call with the same dictionary.
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                AlertDialog alert = dialog.Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("No", (c, ev) =>
                {
                });
                alert.SetButton2("Yes", (c, ev) =>
                {
                    makeAPICallToUpdateData(dataDictionary);
                });

                alert.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        // Method to Make API call to make payment
        async void makeAPICallToUpdateData(Dictionary<string, string> dataDictionary)
        {
            // show progress dialog
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing your payment", true);

            // call to Post Data API
            var httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://view.payments-api.example/simplicityapi/api/Payment/MakePayment");
            // Posts to MakePayment and reports the outcome by the response's "Status" value. An
            // empty status, "Failed", or any other unknown value is shown as a rejection or
            // decline; "Pending" gets its own message.
            string content = string.Empty;
            if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // if successfully recieved data then parse it to JSON Dictionary
                content = httpresponse.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
                if (apiResponse != null)
                {
                    string accountNumber = apiResponse["AccountNumber"];
                    // Formatting with "{0}" turns a null account number into an empty string
                    // before it goes into the message.
                    accountNumber = string.Format("{0}", accountNumber);

                    if (string.IsNullOrEmpty(apiResponse["Status"]))
                    {
                        // hide progress dialog
                        StopProgress(progressDialog);
                        var result = string.Format("Your payment was rejected");
                        ShowAlert("Error", result); //alerts the user that their payment was rejected, to either verify their information is correct or they may need to contact their bank
                        return;
                    }

                    // The stored apiResponse is what ShowSuccessAlert's View PDF button reads, so
                    // it must still hold this response when the user taps that button.
                    if (apiResponse["Status"].Equals("Success", StringComparison.OrdinalIgnoreCase))
                    {
                        // hide progress dialog
                        StopProgress(progressDialog);
                        // Placeholders map in order: email, amount, today's date in the default
                        // format, the literal "Account ending", the returned account number, and
                        // the confirmation number.
                        var result = string.Format("Email Confirmation has been sent to {0} " +
                        " Payment Amount : ${1} " +
                        " Payment Date : {2} " +
                        " Payment received from : {3} {4}" +
                        " Payment Confirmation Number : {5} " +
                        " This Transaction will appear on Simplicity on your payment",
                        apiResponse["emailAddress"], apiResponse["Amount"], DateTime.Today, "Account ending", accountNumber, apiResponse["PaymentConfirmationNumber"]);
                        ShowSuccessAlert("Thank you for your Payment", result);
                    }
                    else if (apiResponse["Status"].Equals("Pending", StringComparison.OrdinalIgnoreCase))
                    {
                        // hide progress dialog
                        StopProgress(progressDialog);
                        ShowAlert("Payment Status", "Your Payment is pending");
                    }
                    else if (apiResponse["Status"].Equals("Failed", StringComparison.OrdinalIgnoreCase))
                    {
                        // hide progress dialog
                        StopProgress(progressDialog);
                        ShowAlert("Error", "Your payment has been declined");
                    }
                    else
                    {
                        // hide progress dialog
                        StopProgress(progressDialog);
                        // Any status other than Success, Pending or Failed is appended to the
                        // rejection text, so the user sees the raw server value.
                        var result = string.Format("Your payment was rejected,{0}", apiResponse["Status"]);
                        ShowAlert("Error", result);
                    }
                }
            }
            else if (httpresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                NavigateToLoginScreen();
            }
        }


        // Validate Mandatory Fields
        bool validateMandatoryFields()
        {

            // Fields are checked in a fixed order and only the first blank one is reported;
            // whitespace-only text counts as blank.
            if (string.IsNullOrWhiteSpace(AddCheckingBankAccountNumber.Text))
            {
                ShowAlert("Error", "Account Number field Cannot be blank");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(AddCheckingBankName.Text))
            {
                ShowAlert("Error", "Bank Name field Cannot be blank");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(AddCheckingNameOnAccount.Text))
            {
                ShowAlert("Error", " Name on Account field Cannot be blank");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(AddCheckingDescription.Text))
            {
                ShowAlert("Error", "Description field Cannot be blank");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(AddCheckingBankRoutingNumber.Text))
            {
                ShowAlert("Error", "Routing Number field Cannot be blank");
                return false;
            }
            return true;
        }


        // Validate account details
        bool isAccountDetailsValidated()
        {
            // Returns true only when all three checks pass, and each failure shows its own alert
            // before returning false.
            bool isDetailValidated = false;
            // Only the length is tested, so a 9-character value with letters passes here;
            // "12345678" (8 characters) fails.
            if (AddCheckingBankRoutingNumber.Text.Length == 9)
                isDetailValidated = true;
            else
            {
                ShowAlert("Error!", "Invalid Routing Number!");
                return isDetailValidated;
            }
            // long.TryParse fails on non-digit text or on values above long.MaxValue, so an
            // account number of more than 19 digits is invalid here even though up to 30
            // characters pass the length check.
            if ((AddCheckingBankAccountNumber.Text.Length >= 4) && (AddCheckingBankAccountNumber.Text.Length <= 30) && long.TryParse(AddCheckingBankAccountNumber.Text, out long accountNumber) && accountNumber > 0)
            {
                // For example, "0000" passes the length check but parses to 0 and is rejected,
                // while "12345678" is accepted.
                isDetailValidated = true;
            }
            else
            {
                ShowAlert("Error!", "Invalid Account Number!");
                return false;
            }

            // Matching is case-insensitive, so "Savings" clashes with an existing "savings". Saved
            // checks with a null description never match because of the ?. operator.
            var sameDescriptionAccounts = myCheckDetails.Where(n => n.Description?.ToLower() == AddCheckingDescription.Text.ToLower()).ToList();
            if (sameDescriptionAccounts.Count > 0)
            {
                ShowAlert("Error!", "Account Description already exists.");
                return false;
            }
            return isDetailValidated;
        }

        // Hiding the Progress Dialog
        private static void StopProgress(ProgressDialog progressDialog)
        {
            // Hides and then dismisses the dialog; every success, alert and 401 branch in the
            // calling code routes through here before showing anything else.
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        // Show simple Alert
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                // Used for every error and status message; touching outside does not close it, and
                // OK only closes it.
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                AlertDialog alert = dialog.Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("OK", (c, ev) =>
                {
                    // Ok button click task  
                });
                alert.Show();
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        // Show Success Alert
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                // The positive button "View PDF" posts fields from apiResponse to
                // ViewPaymentDetailPDF and opens DocumentViewerActivity with the returned URL. The
                // negative "OK" button only closes the dialog.
                AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                AlertDialog alert = dialog.Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("View PDF", async (c, ev) =>
                {
                    var viewPdfParams = new Dictionary<string, string>();
                    viewPdfParams.Add("FirstName", apiResponse["FirstName"]);
                    viewPdfParams.Add("LastName", apiResponse["LastName"]);
                    viewPdfParams.Add("Amount", apiResponse["Amount"]);
                    viewPdfParams.Add("CardNumber", apiResponse["CardNumber"]);
                    viewPdfParams.Add("AccountNumber", apiResponse["AccountNumber"]);
                    viewPdfParams.Add("Status", apiResponse["Status"]);

                    // show progress dialog
                    var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

                    // call to Post Data API
                    var httpresponse = await ServicePostDetails.ServiceSecurePostAPIData(viewPdfParams, "https://view.payments-api.example/simplicityapi/api/Payment/ViewPaymentDetailPDF");
                    string content = string.Empty;
                    if (httpresponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // if successfully recieved data then parse it to JSON Dictionary
                        content = httpresponse.Content.ReadAsStringAsync().Result;
                        // The PDF reply is kept in a local variable, so apiResponse still holds
                        // the payment result.
                        var pdfResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);

                        //hide progress dialog
                        StopProgress(progressDialog);

                        if (pdfResponse != null)
                        {
                            // An empty URL shows an alert instead of opening the viewer.
                            if (string.IsNullOrEmpty(pdfResponse["SuccessPaymentPDFUrl"]))
                            {
                                ShowAlert("Error!", "Unable to load Data");
                            }
                            else
                            {
                                Intent intent = new Intent(this, typeof(DocumentViewerActivity));
                                intent.PutExtra("PDF_PATH", pdfResponse["SuccessPaymentPDFUrl"]);
                                StartActivity(intent);
                            }
                        }
                    }
                    else if (httpresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // The same 401 handling as the other calls: clear the session and leave
                        // this screen.
                        NavigateToLoginScreen();
                    }
                });

                // SetButton2 places OK in the negative slot, next to View PDF.
                alert.SetButton2("OK", (c, ev) =>
                {
                    // Ok button click task  
                    
                });
                alert.Show();
            }
            catch (Exception)
            {
                // Reached only if building or showing the dialog throws; it does not cover the PDF
                // request, which runs later in the button handler.
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }


        // method for back button click
        public override void OnBackPressed()
        {
            
        }


        //setting a variable to find whether the app is in the background or not
        protected override void OnStop()
        {
            // Decrements the inherited counter on each stop; with the increment in OnStart it
            // tracks how many screens are visible.
            s_activitycounter--;
            base.OnStop();
        }
        //setting a variable to find whether the app is in the background or not
        protected override void OnStart()
        {
            // Incremented before base.OnStart so the counter already includes this screen when the
            // base class runs.
            s_activitycounter++;
            base.OnStart();
        }
        //checks if the app is in the background to know if it needs to show the passcode screen or not. 
        protected override void OnResume()
        {
            // When the inherited background flag is set, the passcode screen is opened and the
            // flag cleared, so it appears once per return from the background.
            if (m_isAppWentToBg)
            {
                Intent i = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(i);
                m_isAppWentToBg = false;
            }
            base.OnResume();
        }
        //method to redirect user to login screen
        public void NavigateToLoginScreen()
        {
            // The preferences object is read before Finish, and the edits after it still apply
            // because they target this stored file, not the activity.
            var user_Data = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent); // Opening Home screen
            Finish();
            var editor = user_Data.Edit();
            // Blanking "MemberDetails", "Username", "Password" and "AuthToken" and setting
            // "IsLogout" forces a fresh sign-in; Apply writes the change asynchronously.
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
