/*
 * Lets the member choose how statements are delivered, either "Online Only" or "Online and Mail",
 * and saves that choice to the server. The choice lives in selectedValue: setUpUI sets it from the
 * stored ReceiveMode, the option handlers change it, and the save handler sends it. Choosing
 * online only asks for confirmation before saving. A successful save writes the new mode back into
 * the stored member details, so the next visit shows it. The terms link fetches a PDF address and
 * opens it in the document viewer, and an unauthorized reply to either request signs the user out.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using Android.Content;
using IxteRel.Helper;
using System.Net.Http;
using System.Text;
using IxteRel.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using Android.Text;
using Android.Graphics;
using Android;

namespace IxteRel
{
    [Activity(Label = "SDPaperlessSettingsActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SDPaperlessSettingsActivity : CustomBaseActivity
    {
        ImageView backButton;
        TextView headerTitle;
        TextView txtOnline;
        TextView txtOnlineMail;
        CheckBox onlineCheckBox;
        CheckBox onlineMailCheckBox;
        RelativeLayout termsConditions;
        TextView txttermsConditions;
        ImageView disclosurebutton;
        Button saveButton;
        /// <summary>
        /// Current choice. After setUpUI it holds exactly "Online Only" or "Online and Mail", and
        /// it is sent as ReceiveMode.
        /// </summary>
        string selectedValue;
        Dictionary<string, string> memberDetails;
        /// <summary>
        /// Parsed body of the most recent reply, shared by the save and terms requests.
        /// </summary>
        Dictionary<string, string> apiResponse;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.SDPaperlessSettingsLayout);
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Member details come from preferences, not from an Intent extra. The keys
            // "emailaddress", "InsuredRid", "ReceiveMode", "NotificationFrequency" and "FirstName"
            // are looked up later, and a missing one throws.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", ""));
            headerTitle = FindViewById<TextView>(Resource.Id.headerTitle);
            // Requires the "emailaddress" key; the address is placed just before the closing
            // period.
            var emailLine = String.Format("Notifications will be sent to: {0}.", memberDetails["emailaddress"]);
            var summary = "See your <i>SIMPLICITY</i> statements online as soon as they are available. We will email you each month when your online statement is ready. \r\n" + emailLine + " \r\n\r\nHow would you like to receive your <i>SIMPLICITY</i> statements?";
            // Html.FromHtml turns the <i> tags into italic text.
            headerTitle.TextFormatted = Html.FromHtml(summary);
            backButton = FindViewById<ImageView>(Resource.Id.backButton);
            backButton.Click += delegate (object sender, EventArgs e)
            {
                GoToSDPreference();
            };
            txtOnline = FindViewById<TextView>(Resource.Id.txtOnline);
            onlineCheckBox = FindViewById<CheckBox>(Resource.Id.onlinecheck);
            txtOnlineMail = FindViewById<TextView>(Resource.Id.txtOnlineMail);
            onlineMailCheckBox = FindViewById<CheckBox>(Resource.Id.onlineMailcheck);
            disclosurebutton = FindViewById<ImageView>(Resource.Id.disclosurebutton);
            termsConditions = FindViewById<RelativeLayout>(Resource.Id.termsConditions);
            txttermsConditions = FindViewById<TextView>(Resource.Id.txtTermsConditions);

            var termsSummary = "<b>Terms & Conditions:</b> I have read and accept the Paperless Terms & Conditions. I understand that once I click the \"Save\" button below, I will no longer receive paper statements or documents for this account if I selected online only.";
            txttermsConditions.TextFormatted = Html.FromHtml(termsSummary);

            saveButton = FindViewById<Button>(Resource.Id.save);

            System.Console.WriteLine(memberDetails);
            // The text and the checkbox of each option call the same method, so the two boxes act
            // as a radio pair. Tapping an already checked box first toggles it off, and the
            // handler then sets it back on, so one box stays checked.
            txtOnline.Click += delegate (object sender, EventArgs e)
            {
                OptionOnlineSelected();
            };
            onlineCheckBox.Click += delegate (object sender, EventArgs e)
            {
                OptionOnlineSelected();
            };

            txtOnlineMail.Click += delegate (object sender, EventArgs e)
            {
                OptionOnlineMailSelected();
            };
            onlineMailCheckBox.Click += delegate (object sender, EventArgs e)
            {
                OptionOnlineMailSelected();
            };

            // Three views open the same terms PDF: the text, the disclosure icon and the
            // surrounding row.
            txttermsConditions.Click += delegate (object sender, EventArgs e)
            {
                ShowTermsAndConditionsPage();
            };
            disclosurebutton.Click += delegate (object sender, EventArgs e)
            {
                ShowTermsAndConditionsPage();
            };
            termsConditions.Click += delegate (object sender, EventArgs e)
            {
                ShowTermsAndConditionsPage();
            };
            // Online only goes through the confirm dialog, whose Yes button saves; the mail option
            // saves at once.
            saveButton.Click += async delegate (object sender, EventArgs e)
            {
                if (selectedValue == "Online Only")
                {
                    ShowValidationAlert("", "I have read and accept the Paperless Terms & Conditions.");
                }
                else
                {
                    this.callSaveMethod();
                }
            };

            // Runs after all views are found, because it sets their checked state and visibility.
            setUpUI();

            // Same terms check as the account list screen: a missing flag counts as not accepted.
            if (!prefs.GetBoolean("TermsConditionsAccepted", false))
            {
                Intent termsCondition = new Intent(this, typeof(TermsConditionActivity));
                termsCondition.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(termsCondition, 0);
            }
        }

        /// <summary>
        /// Cancelling the terms screen closes this activity and those below it in its task; any
        /// other result keeps it open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }
        /// <summary>
        /// Posts the current choice, together with fields of the stored member details, to the
        /// notification-update service. Any failure to read a key, send the request or parse the
        /// reply ends in the catch and shows the network-error alert.
        /// </summary>
        private async void callSaveMethod()
        {

            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            try
            {
                Dictionary<string, string> notificationUpdate = new Dictionary<string, string>();
                // Each key must exist in memberDetails; a missing one throws KeyNotFoundException,
                // which the catch below reports as a network error.
                notificationUpdate.Add("InsuredRID", memberDetails["InsuredRid"]);
                notificationUpdate.Add("NotificationFrequency", memberDetails["NotificationFrequency"]);
                notificationUpdate.Add("ReceiveMode", selectedValue);
                notificationUpdate.Add("RequestFrom", "App");
                notificationUpdate.Add("emailAddress", memberDetails["emailaddress"]);
                notificationUpdate.Add("FirstName", memberDetails["FirstName"]);

                HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(notificationUpdate, "https://payments.example/simplicityapi/api/MemberAccountSettings/NotifcationUpdate");

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                    StopProgress(progressDialog);

                    // With a null parse result, nothing more is shown after the dialog closes.
                    if (apiResponse != null)
                    {
                        // A reply without a "Success" key throws and ends in the network-error
                        // alert. The comparison ignores case, so "true" and "TRUE" both count as
                        // success; any other value shows "Unable to save your settings".
                        if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            // Updated in memory first, so the dictionary stored below carries the
                            // new mode and setUpUI picks it up on the next visit.
                            memberDetails["ReceiveMode"] = selectedValue;
                            StopProgress(progressDialog);
                            ShowAlert("Alert!", "Your preferences have been updated.");

                            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                            var editor = prefs.Edit();
                            // Rewrites the whole member-details JSON, not only the mode.
                            editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                            editor.Apply();
                        }
                        else
                        {
                            ShowAlert("Alert!", "Unable to save your settings");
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
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            }
            catch (Exception ex)
            {
                StopProgress(progressDialog);
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }
        /// <summary>
        /// Hides and then dismisses the dialog so it is removed.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// Single-button message. The empty OK handler only lets the button close the dialog, and
        /// tapping outside does not close it.
        /// </summary>
        void ShowAlert(String title, String alertMsg)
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
            catch
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }
        /// <summary>
        /// Confirmation for online-only delivery: Yes starts the save, and No only closes. If the
        /// dialog cannot be built or shown, the network-error alert is shown instead.
        /// </summary>
        void ShowValidationAlert(String title, String alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(this).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetCanceledOnTouchOutside(false);

                alert.SetButton("Yes", (s, ev) =>
                {
                    this.callSaveMethod();
                });
                alert.SetButton2("No", (s, ev) =>
                {
                });

                alert.Show();
            }
            catch
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }
        /// <summary>
        /// Only the exact stored value "Online and Mail" selects that option. Any other value, for
        /// example "Paper", selects online only and shows the terms row, which is visible only
        /// while online only is chosen.
        /// </summary>
        void setUpUI()
        {
            if (memberDetails["ReceiveMode"] == "Online and Mail")
            {
                onlineMailCheckBox.Checked = true;
                onlineCheckBox.Checked = false;
                selectedValue = "Online and Mail";
                termsConditions.Visibility = ViewStates.Gone;
            }
            else
            {
                onlineMailCheckBox.Checked = false;
                onlineCheckBox.Checked = true;
                selectedValue = "Online Only";
                termsConditions.Visibility = ViewStates.Visible;
            }
        }
        void GoToSDPreference()
        {
            Finish();
        }

        /// <summary>
        /// Checks online only, unchecks the other box, and shows the terms row that the save
        /// confirmation refers to.
        /// </summary>
        void OptionOnlineSelected()
        {
            onlineCheckBox.Checked = true;
            onlineMailCheckBox.Checked = false;
            termsConditions.Visibility = ViewStates.Visible;
            selectedValue = "Online Only";
        }

        /// <summary>
        /// Hides the terms row; with this option the save asks for no confirmation.
        /// </summary>
        void OptionOnlineMailSelected()
        {
            onlineCheckBox.Checked = false;
            onlineMailCheckBox.Checked = true;
            termsConditions.Visibility = ViewStates.Gone;
            selectedValue = "Online and Mail";
        }
        /// <summary>
        /// Posts a request for the paperless terms file and opens the returned PDF address in the
        /// document viewer.
        /// </summary>
        private async void ShowTermsAndConditionsPage()
        {
            var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

            try
            {
                Dictionary<string, string> termsRequest = new Dictionary<string, string>();
                termsRequest.Add("Content", "");
                termsRequest.Add("FileName", "Paperless Terms And Conditions");

                HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(termsRequest, "https://payments.example/simplicityapi/api/MemberAccountSettings/PaperlessTerms");

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                    StopProgress(progressDialog);

                    if (apiResponse != null)
                    {
                        // A reply without this key throws and ends in the catch. A key that is
                        // present but null shows the alert below.
                        if (apiResponse["SuccessPaperlessPDFUrl"] != null)
                        {
                            var filesPage = new Intent(this, typeof(DocumentViewerActivity));
                            // The address is passed under the "PDF_PATH" extra.
                            filesPage.PutExtra("PDF_PATH", apiResponse["SuccessPaperlessPDFUrl"]);
                            this.StartActivity(filesPage);
                        }
                        else
                        {
                            ShowAlert("Alert!", "Network Error, Please try again in a few moments.");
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
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            }
            catch (Exception ex)
            {
                StopProgress(progressDialog);
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }
        void SaveButtonTapped()
        {
        }
        public override void OnBackPressed()
        {
        }
        /// <summary>
        /// Drops an unsaved choice by reapplying the stored ReceiveMode.
        /// </summary>
        void CancelButtonTapped()
        {
            setUpUI();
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
        /// After a return from the background, the PIN sign-in screen opens over this one and the
        /// flag is cleared.
        /// </summary>
        protected override void OnResume()
        {
            if (m_isAppWentToBg)
            {
                var passcodeSignInPage = new Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(passcodeSignInPage);
                m_isAppWentToBg = false;
            }
            base.OnResume();

        }
        /// <summary>
        /// Returns to the home screen and finishes this one. It then blanks the stored member
        /// details, username, password and auth token, and marks the user as logged out. The
        /// preference edits still run, because Finish does not end the method.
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
