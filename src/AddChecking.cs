/*
 * Collects a new checking account for a signed-in member and saves it through two web calls.
 * OnCreate reads the member record from shared preferences and, optionally, a JSON list of
 * existing accounts from the launching intent, then wires the buttons. Save runs the local checks,
 * posts the form to a routing-number service and, only when that answers success, posts the same
 * dictionary to the save service. A 401 from either call clears the stored login and leaves for
 * HomeActivity. Terms acceptance is enforced on entry, and OnResume sends the user to the passcode
 * screen after the app was in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Newtonsoft.Json;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Net;
using Android.Support.V7.App;
using Java.IO;
using Android.Provider;
using Java.Lang.Ref;
using IxteRel.Helper;
using IxteRel.Models;

namespace IxteRel
{
    [Activity(Label = "Simplicity", MainLauncher = false, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AddChecking : CustomBaseActivity
    {
        ImageView txtCheckCancel;
        /// <summary>
        /// Existing accounts taken from the "CheckDetails" intent extra and used only for the
        /// duplicate-description check; it stays null when the extra is absent or empty.
        /// </summary>
        List<Echeck> myCheckDetails;
        EditText AddCheckingBankName;
        EditText AddCheckingNameOnAccount;
        EditText AddCheckingBankRoutingNumber;
        EditText AddCheckingBankAccountNumber;
        EditText AddCheckingDescription;
        EditText saveInfoTextView;
        EditText IsHSATextView;
        Button AddCheckingSaveButton, AddCheckingClearButton;
        /// <summary>
        /// Member record parsed from preferences; the save handler and terms launch read the keys
        /// InsuredRid, LastName, emailaddress, FirstName and userName from it, so a stored record
        /// without them makes the dictionary indexer throw.
        /// </summary>
        Dictionary<string, string> memberDetails = new Dictionary<string, string>();
        /// <summary>
        /// Holds the last parsed server reply and is overwritten by each of the two web calls.
        /// </summary>
        Dictionary<string, string> apiResponse = new Dictionary<string, string>();
        Button payNowButton;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AddChecking);

            var sharedPreferences = Android.App.Application.Context.GetSharedPreferences("User_Info", Android.Content.FileCreationMode.Private);

            // Key order matters nowhere; the stored value is a flat JSON object of string pairs
            // written elsewhere at sign-in.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(sharedPreferences.GetString("MemberDetails", ""));

            if (!String.IsNullOrEmpty(Intent.GetStringExtra("CheckDetails")))
            {
                myCheckDetails = JsonConvert.DeserializeObject<List<Echeck>>(Intent.GetStringExtra("CheckDetails"));
            }

            txtCheckCancel = FindViewById<ImageView>(Resource.Id.txtCheckCancel);

            AddCheckingBankName = FindViewById<EditText>(Resource.Id.AddCheckingBankName);
            AddCheckingNameOnAccount = FindViewById<EditText>(Resource.Id.AddCheckingNameOnAccount);
            AddCheckingBankRoutingNumber = FindViewById<EditText>(Resource.Id.AddCheckingBankRoutingNumber);
            AddCheckingBankAccountNumber = FindViewById<EditText>(Resource.Id.AddCheckingBankAccountNumber);
            AddCheckingDescription = FindViewById<EditText>(Resource.Id.AddCheckingDescription);

            AddCheckingSaveButton = FindViewById<Button>(Resource.Id.AddCheckingSaveButton);
            AddCheckingClearButton = FindViewById<Button>(Resource.Id.AddCheckingClearButton);

            payNowButton = FindViewById<Button>(Resource.Id.PayNowButton);
            // The pay-now button and the save-info field belong to the shared layout and are
            // hidden on this screen.
            payNowButton.Visibility = Android.Views.ViewStates.Gone;



            saveInfoTextView = FindViewById<EditText>(Resource.Id.checkingSaveinfo);
            saveInfoTextView.Visibility = Android.Views.ViewStates.Gone;
            IsHSATextView = FindViewById<EditText>(Resource.Id.ischeckHSA);

            // The checks are chained with &&, so account rules run only after every field is
            // filled, and each failing check shows its own alert and stops the save.
            AddCheckingSaveButton.Click += delegate
            {
                if (this.validateMandatoryFields() && this.isAccountDetailsValidated())
                {
                    var parameters = new Dictionary<string, string>();

                    parameters.Add("AccountNumber", AddCheckingBankAccountNumber.Text);
                    parameters.Add("BankName", AddCheckingBankName.Text);
                    // Member fields come from the stored record rather than the form, so the
                    // account is filed under the signed-in member.
                    parameters.Add("InsuredRID", memberDetails["InsuredRid"]);
                    parameters.Add("IsActive", Convert.ToString(true));
                    parameters.Add("NameOnCard", AddCheckingNameOnAccount.Text);
                    parameters.Add("PaymentMethod", "Check Payment");
                    parameters.Add("RoutingNumber", AddCheckingBankRoutingNumber.Text);
                    parameters.Add("SavedMode", Convert.ToString(true));
                    // Only the exact text "Yes" sends "True"; "No", an empty field or any other
                    // text sends "False".
                    parameters.Add("IsHSA", IsHSATextView.Text == "Yes" ? "True" : "False");
                    parameters.Add("Description", AddCheckingDescription.Text);
                    parameters.Add("LastName", memberDetails["LastName"]);
                    parameters.Add("emailAddress", memberDetails["emailaddress"]);
                    parameters.Add("FirstName", memberDetails["FirstName"]);
                    parameters.Add("ModifiedBy", memberDetails["userName"]);

                    // The call runs without being awaited, so the handler returns at once while
                    // the progress dialog blocks input.
                    makeAPICallValidateRoutingNumber(parameters);
                }
            };

            // The HSA choice is left as it was; only the typed fields and the hidden save-info
            // field are reset.
            AddCheckingClearButton.Click += delegate
            {
                AddCheckingBankName.Text = String.Empty;
                AddCheckingNameOnAccount.Text = String.Empty;
                AddCheckingBankRoutingNumber.Text = String.Empty;
                AddCheckingBankAccountNumber.Text = String.Empty;
                AddCheckingDescription.Text = String.Empty;
                saveInfoTextView.Text = String.Empty;


            };

            // The popup offers Yes and No as items 0 and 1, and the chosen item's title is copied
            // into the field that the save handler later reads.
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

            txtCheckCancel.Click += delegate { Finish(); };

            // Until terms are accepted, the terms screen opens over this one and its result
            // decides whether the user may stay.
            bool termsAccepted = sharedPreferences.GetBoolean("TermsConditionsAccepted", false);
            if (!termsAccepted)
            {
                Intent termsIntent = new Intent(this, typeof(TermsConditionActivity));
                termsIntent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsIntent, 0);
            }
        }

        /// <summary>
        /// Request codes are not compared, since this screen starts only one activity for a result;
        /// a Canceled result closes this activity together with the ones below it in its task, and
        /// any other result leaves the form open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (resultCode)
            {
                case Result.Canceled:
                    FinishAffinity();
                    break;
            }
        }

        /// <summary>
        /// Fields are checked in a fixed order of account number, bank name, name on account,
        /// description and routing number, and only the first blank one is reported; text of spaces
        /// only counts as blank.
        /// </summary>
        private bool validateMandatoryFields()
        {

            if (string.IsNullOrWhiteSpace(AddCheckingBankAccountNumber.Text))
            {
                this.ShowAlert("Error", "Account Number field Cannot be blank");
                return false;
            }

            if (string.IsNullOrWhiteSpace(AddCheckingBankName.Text))
            {
                this.ShowAlert("Error", "Bank Name field Cannot be blank");
                return false;
            }

            if (string.IsNullOrWhiteSpace(AddCheckingNameOnAccount.Text))
            {
                this.ShowAlert("Error", " Name on Account field Cannot be blank");
                return false;
            }


            if (string.IsNullOrWhiteSpace(AddCheckingDescription.Text))
            {
                this.ShowAlert("Error", "Description field Cannot be blank");
                return false;
            }

            if (string.IsNullOrWhiteSpace(AddCheckingBankRoutingNumber.Text))
            {
                this.ShowAlert("Error", "Routing Number field Cannot be blank");
                return false;
            }

            return true;

        }

        /// <summary>
        /// Runs after validateMandatoryFields, so every field holds text here; the routing number
        /// is checked only for length, leaving its digits to the server call.
        /// </summary>
        private bool isAccountDetailsValidated()
        {
            bool valid = false;
            // For example "021000021" has 9 characters and passes, while "12345678" fails.
            if (AddCheckingBankRoutingNumber.Text.Length == 9)
            {
                valid = true;
            }
            else
            {
                this.ShowAlert("Error!", "Invalid Routing Number!");
                return false;
            }

            // Account number must be 4 to 30 characters and parse as a positive Int64. Non-digit
            // text and values past Int64.MaxValue (19 digits) do not parse, so the upper bound of
            // 30 is reached only by text that is refused anyway.
            if (AddCheckingBankAccountNumber.Text.Length >= 4 && AddCheckingBankAccountNumber.Text.Length <= 30 && long.TryParse(AddCheckingBankAccountNumber.Text, out long accountNumber) && accountNumber > 0)
            {
                valid = true;
            }
            else
            {
                this.ShowAlert("Error!", "Invalid Account Number!");
                return false;
            }


            // Matching ignores case, so "Savings" and "savings" count as the same description.
            // Without a "CheckDetails" extra there is no list to match against.
            if (myCheckDetails?.Where(n => n.Description.ToLower() == AddCheckingDescription.Text.ToLower()).ToList().Count > 0)
            {
                this.ShowAlert("Error!", "Account Description already exists.");
                return false;
            }

            return valid;

        }


        /// <summary>
        /// The dialog cannot be closed by touching outside it; "No" only closes it, and "Yes" posts
        /// the dictionary straight to the save call without routing validation.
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

                });

                alert.SetButton2("Yes", (s, ev) =>
                {
                    this.makeAPICallToUpdateData(dataDictionary);
                });

                alert.Show();
            }
            catch (Exception)
            {
                this.ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }


        /// <summary>
        /// Sends the account to the save service; on 200 a reply whose "Success" is "True" in any
        /// letter case shows the success alert, whose OK ends this screen.
        /// </summary>
        private async void makeAPICallToUpdateData(Dictionary<string, string> dataDictionary)
        {
            var progressDialog = Android.App.ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);

            string resultStr = string.Empty;


            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://portal.payments.example/simplicityapi/api/MemberAccountSettings/MemberNewCard");
            // Any status other than 200 and 401 closes the progress dialog and shows the network
            // error.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                resultStr = response.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(resultStr);
                StopProgress(progressDialog);


                // A body of JSON null parses to null, and then the dialog is closed with no alert.
                if (apiResponse != null)
                {
                    if (apiResponse["Success"].Equals("True", StringComparison.CurrentCultureIgnoreCase))
                    {
                        ShowSuccessAlert("Success !", "Checking information is successfully saved.");
                    }
                    else
                    {
                        this.ShowAlert("Error !", "Unable to save your settings");
                    }
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                StopProgress(progressDialog);
                this.NavigateToLoginScreen();
            }
            else
            {
                StopProgress(progressDialog);
                this.ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }


        /// <summary>
        /// First step of saving: the whole form dictionary goes to the routing service, and only a
        /// reply with "Success" equal to "True" in any case passes the same dictionary on to
        /// makeAPICallToUpdateData, which shows its own progress dialog.
        /// </summary>
        private async void makeAPICallValidateRoutingNumber(Dictionary<string, string> dataDictionary)
        {
            var progressDialog = Android.App.ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);

            string resultStr = string.Empty;

            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(dataDictionary, "https://portal.payments.example/simplicityapi/api/Payment/ValidateRoutingNumber");
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                resultStr = response.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(resultStr);
                // The progress dialog is closed before the next call, so two dialogs are never
                // open at once.
                StopProgress(progressDialog);


                if (apiResponse != null)
                {
                    if (apiResponse["Success"].Equals("True", StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.makeAPICallToUpdateData(dataDictionary);
                    }
                    else
                    {
                        this.ShowAlert("Error !", "Invalid routing number!");
                    }
                }
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                StopProgress(progressDialog);
                this.NavigateToLoginScreen();
            }
            else
            {
                StopProgress(progressDialog);
                this.ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }



        /// <summary>
        /// The dialog is hidden and then dismissed, so it leaves the screen and releases its
        /// window.
        /// </summary>
        private static void StopProgress(Android.App.ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Generic one-button alert used for every validation and network message; OK only closes
        /// it and the alert cannot be closed by touching outside.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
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
        /// Unlike ShowAlert, OK here finishes the activity and returns to the screen that opened
        /// the form; if the alert cannot be shown, the network error alert is tried instead.
        /// </summary>
        private void ShowSuccessAlert(string title, string alertMsg)
        {
            try
            {
                Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);

                alert.SetButton("OK", (s, ev) =>
                {
                    this.Finish();
                });



                alert.Show();
            }
            catch (Exception)
            {
                this.ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Left empty, so the hardware back key does nothing here and the cancel image is the way
        /// out of the form.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        /// <summary>
        /// The start and stop counter changes pair up, so the counter rises while this screen is
        /// visible and falls when it is hidden.
        /// </summary>
        protected override void OnStop()
        {
            --s_activitycounter;
            base.OnStop();
        }
        protected override void OnStart()
        {
            ++s_activitycounter;
            base.OnStart();
        }

        /// <summary>
        /// When the background flag is set, the passcode screen opens on top of this one; the flag
        /// is then cleared so the passcode screen is not opened again on the next resume.
        /// </summary>
        protected override void OnResume()
        {
            if (m_isAppWentToBg)
            {
                Intent intent = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
            }
            m_isAppWentToBg = false;

            base.OnResume();
        }

        /// <summary>
        /// Starts HomeActivity, ends this screen and then clears the stored member record, user
        /// name, password and token and marks the session as logged out; Apply stores these in
        /// memory at once and writes them to disk later.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences preference = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this, typeof(HomeActivity));
            this.StartActivity(intent);
            Finish();
            ISharedPreferencesEditor prefEditor = preference.Edit();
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
