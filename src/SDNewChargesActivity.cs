/*
 * Lets a signed-in member choose between two charge-notification options and save the choice to
 * the server. The member record comes from the "MemberDetails" JSON in the "User_Info"
 * preferences; it sets the initial checkbox state through setUpUI and supplies the identifiers for
 * the save request. Two checkboxes act as one exclusive choice held in selectedValue, "1" for the
 * email option and "2" for the other. A successful save writes the new value back into the stored
 * member record, and a 401 clears stored session data and returns to the home screen. If the terms
 * have not been accepted, a terms screen is started for a result, and cancelling it closes the
 * task's activities.
 */
using System;
using System.Collections.Generic;


using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using Newtonsoft.Json;
using System.Net.Http;
using IxteRel.Helper;
using System.Net;
using static Android.Provider.Settings;
using Android.Telecom;
namespace IxteRel
{
    /// <summary>
    /// With Orientation and ScreenSize listed in ConfigurationChanges, the activity is not
    /// recreated when these change, so OnCreate and the unsaved checkbox choice survive them.
    /// </summary>
    [Activity(Label = "SDNewChargesActivity", Theme = "@android:style/Theme.Holo.Light.NoActionBar", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SDNewChargesActivity : CustomBaseActivity
    {
        ImageView backButton;

        /// <summary>
        /// Must hold InsuredRid, ReceiveMode, emailaddress, FirstName and NotificationFrequency,
        /// because OnCreate, setUpUI and the save handler index them directly.
        /// </summary>
        Dictionary<String, String> memberDetails;

        TextView txtYesEmailMe;
        TextView txtDoNOtModify;
        CheckBox txtYesEmailMeCheckBox;
        CheckBox txtDoNOtModifyCheckBox;
        Button saveButton;
        Dictionary<String, String> apiResponse;
        /// <summary>
        /// The value sent as NotificationFrequency. Only "1" or "2" is ever assigned, first by
        /// setUpUI and then by the option handlers.
        /// </summary>
        String selectedValue;
        TextView headerTitleNewCharge;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.sd_new_charges_screen_layout);

            ISharedPreferences savedMemberLocal = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails = JsonConvert.DeserializeObject<Dictionary<String, String>>(savedMemberLocal.GetString("MemberDetails", ""));

            backButton = FindViewById<ImageView>(Resource.Id.backButton);
            backButton.Click += delegate (object sender, EventArgs e)
            {
                GoToSDPreference();
            };
            txtYesEmailMe = FindViewById<TextView>(Resource.Id.txtYesEmailMe);
            txtYesEmailMeCheckBox = FindViewById<CheckBox>(Resource.Id.txtYesEmailMeCheckBox);
            txtDoNOtModify = FindViewById<TextView>(Resource.Id.txtDoNOtModify);
            txtDoNOtModifyCheckBox = FindViewById<CheckBox>(Resource.Id.txtDoNOtModifyCheckBox);
            saveButton = FindViewById<Button>(Resource.Id.txtSave);

            System.Console.WriteLine(memberDetails);

            // Label and checkbox share one handler per option, so tapping either text or box
            // selects the same option.
            txtYesEmailMe.Click += delegate (object sender, EventArgs e)
            {
                OptionYesEmailMeSelected();
            };

            txtYesEmailMeCheckBox.Click += delegate (object sender, EventArgs e)
            {
                OptionYesEmailMeSelected();
            };

            txtDoNOtModify.Click += delegate (object sender, EventArgs e)
            {
                OptionDoNotModifyMailSelected();
            };

            txtDoNOtModifyCheckBox.Click += delegate (object sender, EventArgs e)
            {
                OptionDoNotModifyMailSelected();
            };

            headerTitleNewCharge = FindViewById<TextView>(Resource.Id.headerTitleNewCharge);
            headerTitleNewCharge.TextFormatted = Html.FromHtml("You may also elect to receive notifications when charges are applied to your <i>SIMPLICITY</i> account. This will not replace your monthly statement.");

            saveButton.Click += async (sender, e) =>
            {

                // InsuredRID is copied from the stored InsuredRid key, and ReceiveMode, email and
                // first name are sent as stored. Only the frequency comes from the screen.
                var notificationUpdate = new Dictionary<String, String>();

                notificationUpdate.Add("InsuredRID", memberDetails["InsuredRid"]);
                notificationUpdate.Add("NotificationFrequency", selectedValue);
                notificationUpdate.Add("ReceiveMode", memberDetails["ReceiveMode"]);
                notificationUpdate.Add("RequestFrom", "App");
                notificationUpdate.Add("emailAddress", memberDetails["emailaddress"]);
                notificationUpdate.Add("FirstName", memberDetails["FirstName"]);
                // The progress dialog opens before the try, so every exit path below, including a
                // parse failure, reaches StopProgress.
                var progressDialog = ProgressDialog.Show(this, "Please wait...", "Fetching Data", true);

                try
                {
                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(notificationUpdate, "https://view.raldanor.com/simplicityapi/api/MemberAccountSettings/NotifcationUpdate");

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        apiResponse = JsonConvert.DeserializeObject<Dictionary<String, String>>(response.Content.ReadAsStringAsync().Result);
                        StopProgress(progressDialog);
                        if (apiResponse != null)
                        {
                            // The comparison ignores case: "true" counts as success, while any
                            // other value shows the save-failure alert and leaves the stored
                            // record untouched.
                            if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                            {
                                // The in-memory record is updated first and then saved whole, so a
                                // later visit's setUpUI shows the saved choice.
                                memberDetails["NotificationFrequency"] = selectedValue;

                                StopProgress(progressDialog);
                                ShowAlert("Alert!", "Your preferences have been updated.");

                                ISharedPreferences prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                                ISharedPreferencesEditor editor = prefs.Edit();
                                editor.PutString("MemberDetails", JsonConvert.SerializeObject(memberDetails));
                                editor.Apply();
                            }
                            else
                            {
                                StopProgress(progressDialog);
                                ShowAlert("Alert!", "Unable to save your settings");
                            }
                        }

                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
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
                catch (Exception)
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            };

            setUpUI();


            // A missing key reads as false, so the terms screen opens until
            // "TermsConditionsAccepted" is stored as true. It is started last, after this screen's
            // controls are set up.
            if (savedMemberLocal.GetBoolean("TermsConditionsAccepted", false) == false)
            {
                var intent = new Intent(this, typeof(TermsConditionActivity));
                intent.PutExtra("Insured", memberDetails["InsuredRid"]);
                StartActivityForResult(intent, 0);
            }
        }

        /// <summary>
        /// The request code is not checked. A cancelled result finishes this activity and those
        /// below it in the task with the same affinity; any other result leaves the screen open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
            {
                FinishAffinity();
            }
        }

        static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// The OK button only closes the dialog. The alert is built from the activity, so it needs
        /// the activity's window to still be present.
        /// </summary>
        private void ShowAlert(String title, String alertMsg)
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
            catch (Exception e)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }

        }

        /// <summary>
        /// Any stored value other than "1", e.g. "3" or "", selects the second option and sets
        /// selectedValue to "2".
        /// </summary>
        private void setUpUI()
        {
           

            if (memberDetails["NotificationFrequency"] == "1")
            {

                txtYesEmailMeCheckBox.Checked = true;

                txtDoNOtModifyCheckBox.Checked = false;
                selectedValue = "1";
               


            }

            else
            {
              

                txtYesEmailMeCheckBox.Checked = false;

                txtDoNOtModifyCheckBox.Checked = true;

                selectedValue = "2";

            }


        }

        /// <summary>
        /// Leaving is a plain Finish, which returns to whatever activity lies below this one.
        /// </summary>
        private void GoToSDPreference()
        {
            Finish();
        }

        private void CancelButtonTapped()
        {
            setUpUI();
        }

        /// <summary>
        /// A CheckBox toggles itself before its Click handler runs, so tapping the checked box
        /// would clear it. Setting both boxes here keeps exactly one checked, and selectedValue
        /// follows it.
        /// </summary>
        private void OptionYesEmailMeSelected()
        {
            txtYesEmailMeCheckBox.Checked = true;

            txtDoNOtModifyCheckBox.Checked = false;
            selectedValue = "1";
        }

        private void OptionDoNotModifyMailSelected()
        {
            txtYesEmailMeCheckBox.Checked = false;

            txtDoNOtModifyCheckBox.Checked = true;

            selectedValue = "2";
        }



        /// <summary>
        /// The empty override swallows the system back button; the back icon, through
        /// GoToSDPreference, is the way out.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        protected override void OnStop()
        {
            // Paired with the increment in OnStart, this keeps the static counter shared by
            // CustomBaseActivity screens equal to the number of them currently started.
            CustomBaseActivity.s_activitycounter--;
            base.OnStop();
        }

        protected override void OnStart()
        {
            CustomBaseActivity.s_activitycounter++;
            base.OnStart();

        }
        protected override void OnResume()
        {

            // When the shared flag is set, the passcode screen is started on top of this one and
            // the flag is cleared, so it appears once per return rather than on every resume.
            if (CustomBaseActivity.m_isAppWentToBg)
            {
                Intent intent = new Android.Content.Intent(this, typeof(PasscodeSignInActivity));
                this.StartActivity(intent);
                CustomBaseActivity.m_isAppWentToBg = false;
            }

            base.OnResume();
        }

        /// <summary>
        /// Starts the home screen and finishes this one, then blanks the stored session values in
        /// "User_Info". Apply writes in the background, so the cleared values may land just after
        /// HomeActivity has started.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            Intent login = new Intent(this, typeof(HomeActivity));

            this.StartActivity(login);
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
