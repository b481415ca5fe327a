/*
 * Shows the account terms, collects two required acknowledgements and reports the outcome to the
 * screen that started it for a result. The scroll listener sets a one-way flag once the terms text
 * has been scrolled to its end. Each checkbox change and that first scroll re-evaluate
 * EnableSubmit, which enables Submit only when all three conditions hold. Submitting posts an
 * enrollment record for the insured id from the Insured extra, stores TermsConditionsAccepted from
 * the server's Success value and finishes with Ok. Close finishes with Canceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Provider;
using Android.Text;
using Android.Graphics;
using IxteRel.Models;
using Newtonsoft.Json;
using IxteRel.Helper;
using System.Net.Http;

namespace IxteRel
{
    [Activity(Label = "Simplicity", Theme = ("@android:style/Theme.Holo.Light.NoActionBar"), ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize), ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsConditionActivity : CustomBaseActivity, ScrollViewExt.ScrollViewListener
    {
        /// <summary>
        /// Set once by the scroll listener and never cleared, so scrolling back up after reaching
        /// the end does not take Submit away again.
        /// </summary>
        private bool _isReachedBottom = false;
        private ScrollViewExt scroller;
        private TextView tvAPTermsConditions, tvAcceptMinimum, tvSimpleRewards;
        private CheckBox chkTila;
        private CheckBox chkCommunication;
        private Button btnSubmit, btnClose;
        /// <summary>
        /// Stays 0 when the Insured extra is missing or empty; Convert.ToInt32 throws on
        /// non-numeric text.
        /// </summary>
        private int InsuredID;
        private TextView tvAPTermsCommTxt;
        private TextView tvAPTermsTILATxt;
        /// <summary>
        /// Only its Success entry is read.
        /// </summary>
        private Dictionary<string, string> responseDetails;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.accountterms);

            scroller = FindViewById<ScrollViewExt>(Resource.Id.SCROLLER_ID);
            tvAPTermsConditions = FindViewById<TextView>(Resource.Id.APTermsCondition);
            tvAcceptMinimum = FindViewById<TextView>(Resource.Id.tvAcceptMinimumAmount);
            tvSimpleRewards = FindViewById<TextView>(Resource.Id.tvSimpleRewards);
            chkCommunication = FindViewById<CheckBox>(Resource.Id.chk_communnication);
            chkTila = FindViewById<CheckBox>(Resource.Id.chk_TiLa);

            btnSubmit = FindViewById<Button>(Resource.Id.btn_Submit);
            btnClose = FindViewById<Button>(Resource.Id.btn_Close);
            
            //To Show TermsAndCondition in HMTL
            tvAPTermsConditions.SetText(Html.FromHtml(GetString(Resource.String.APTermsConditions)), TextView.BufferType.Normal);
            tvAcceptMinimum.SetText(Html.FromHtml("<i><font color='#50BB7E'>Access to a Minimum Amount due</font></i> each month to make it easier to keep your Simplicity account in good standing."), TextView.BufferType.Normal);
            tvSimpleRewards.SetText(Html.FromHtml("<i><font color='#50BB7E'>Inclusion of SimpleRewards</font></i> so you get 5% rewards credits for every dollar you spend on your Ixterel"), TextView.BufferType.Normal);
            // This activity is the listener, so its explicit onScrollChanged implementation below
            // runs on every scroll.
            scroller.setScrollViewListener(this);
            chkCommunication.CheckedChange += chkCommunication_CheckedChange;
            chkTila.CheckedChange += chkTila_CheckedChange;

            // Starts in the grey that EnableSubmit uses for the inactive state; the Enabled flag
            // itself stays as the layout sets it until the first EnableSubmit call.
            btnSubmit.SetBackgroundColor(Color.ParseColor("#D8D3D3"));
            btnSubmit.SetTextColor(Color.ParseColor("#404042"));
            btnSubmit.Click += btnSubmit_Click;
            btnClose.Click += btnClose_Click;
            tvAPTermsTILATxt = FindViewById<TextView>(Resource.Id.tvTiLaTerms);
            tvAPTermsCommTxt = FindViewById<TextView>(Resource.Id.tvCommUnication);
            tvAPTermsTILATxt.Click += tvAPTermsTILATxt_Click;
            tvAPTermsCommTxt.Click += tvAPTermsCommTxt_Click;

            // Receives the insured id from the automatic payment select payment activity
            if (!string.IsNullOrEmpty(Intent.GetStringExtra("Insured")))
            {
                InsuredID = Convert.ToInt32(Intent.GetStringExtra("Insured"));
            }

        }

        /// <summary>
        /// Both disclosure links open DocumentViewerActivity with a fixed PDF address in PDF_PATH,
        /// and this screen stays open beneath it.
        /// </summary>
        private void tvAPTermsCommTxt_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(DocumentViewerActivity));
            intent.PutExtra("PDF_PATH", "https://www.patientpay.example/patientportal/Files/Simplicity_eCommunicationsDisclosure_12-13-2016.pdf");
            StartActivity(intent);
        }

        private void tvAPTermsTILATxt_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(DocumentViewerActivity));
            intent.PutExtra("PDF_PATH", "https://www.patientpay.example/patientportal/Files/AccountOpeningDisclosuresandtermsandconditions12-13-2016.pdf");
            StartActivity(intent);
        }

        /// <summary>
        /// Posts the enrollment with fixed flags, and the device's Android ID is sent in the
        /// IPAddress field. A status other than OK or Unauthorized only dismisses the dialog and
        /// leaves the screen open. Exceptions, including a response without a Success key, land in
        /// the catch, which dismisses the dialog and shows an alert.
        /// </summary>
        private async void btnSubmit_Click(object sender, EventArgs e)
        {
            ///API///************** Submits *******************///
            CompleteEnroll submitDetails = new CompleteEnroll();
            submitDetails.CPUpgradeDeclined = false;
            submitDetails.ForEnrollment = false;
            submitDetails.IsTCAccepted = true;
            submitDetails.EnrolledBy = "App";
            // Date drops the time of day, so this is midnight of today, written in the current
            // culture's default format.
            submitDetails.EnrollmentStartDate = DateTime.Now.Date.ToString();
            submitDetails.InsuredRID = InsuredID;
            submitDetails.IPAddress = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId);
            submitDetails.TermsAndConditions = "SimplicityComplete";
            ProgressDialog progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing the request.", true);
            try
            {
                var responseObj = await ServicePostDetails.ServiceSecurePostAPIData(submitDetails, "https://view.paymentapi.example/simplicityapi/api/MemberDefault/SelectOptionEnrollment");

                var jsonContent = string.Empty;

                if (responseObj.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jsonContent = responseObj.Content.ReadAsStringAsync().Result;
                    responseDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonContent);

                    if (responseDetails != null)
                    {
                        var prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
                        ISharedPreferencesEditor editor = prefs.Edit();

                        // Compared case-insensitively, so "true" and "TRUE" also count as
                        // acceptance.
                        if (responseDetails["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            editor.PutBoolean("TermsConditionsAccepted", true);
                        }
                        else
                        {
                            editor.PutBoolean("TermsConditionsAccepted", false);
                        }
                        editor.Apply();
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        var intent = new Intent();
                        // Ok is returned even when Success was false, and the caller closes only
                        // on Canceled. A stored false makes the caller start this screen again on
                        // its next OnCreate.
                        SetResult(Result.Ok, intent);
                        Finish();
                    }
                    else
                    {
                        progressDialog.Dismiss();
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }
                }
                else if (responseObj.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    progressDialog.Dismiss();
                    NavigateToLoginScreen();

                }
                else
                {
                    progressDialog.Dismiss();
                }
            }
            catch (Exception)
            {
                progressDialog.Dismiss();
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }

           
        }

        /// <summary>
        /// The caller answers Canceled by finishing its whole task, so Close ends the flow rather
        /// than only this screen.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            var intent = new Intent();
            SetResult(Result.Canceled, intent);
            Finish();
        }

        private void chkTila_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            EnableSubmit();
        }

        private void chkCommunication_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            EnableSubmit();
        }


        /// <summary>
        /// Enables the submit when the conditions are satisfied
        /// </summary>
        private void EnableSubmit()
        {

            // Needs the end to have been reached at least once and both boxes ticked; unticking
            // either box makes Submit inactive again.
            if (_isReachedBottom && chkTila.Checked && chkCommunication.Checked)
            {
                btnSubmit.Enabled = true;
                btnSubmit.SetBackgroundColor(Color.ParseColor("#0077bb"));
                btnSubmit.SetTextColor(Color.ParseColor("#EBE6E0"));
            }
            else
            {
                btnSubmit.Enabled = false;
                btnSubmit.SetBackgroundColor(Color.ParseColor("#D8D3D3"));
                btnSubmit.SetTextColor(Color.ParseColor("#404042"));
            }
        }

        #region ScrollViewExt.ScrollViewListener implementation

        void ScrollViewExt.ScrollViewListener.onScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy)
        {
            // Bottom is the terms view's lower edge within its parent, and Height plus ScrollY is
            // the lower edge of what is visible, so a gap of 5 pixels or less counts as the end.
            // For example, Bottom 2000, Height 800 and ScrollY 1196 give 2000 - 1996 = 4, which
            // sets the flag. The flag check then skips this work on later scrolls.
            if (tvAPTermsConditions.Bottom - (scrollView.Height + scrollView.ScrollY) <= 5 && _isReachedBottom == false)
            {
                _isReachedBottom = true;
                EnableSubmit();
            }
        }

        #endregion


        /// <summary>
        /// Modal alert whose OK button only closes it.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            AlertDialog alert = new AlertDialog.Builder(this).Create();
            alert.SetTitle(title);
            alert.SetMessage(alertMsg);
            alert.SetButton("OK", (s, ev) =>
            {
            });
            alert.Show();
        }

        //Overriding OnBackPress to disable
        public override void OnBackPressed()
        {

        }

        // Counted like the other screens, so opening a disclosure or going back to the caller is
        // not taken for the app going to the background.
        protected override void OnStart()
        {
            s_activitycounter++;
            base.OnStart();
        }

        /// <summary>
        /// Must stay paired with the increment in OnStart.
        /// </summary>
        protected override void OnStop()
        {
            s_activitycounter--;
            base.OnStop();
        }

        /// <summary>
        /// Opens the home screen, finishes and blanks the stored session like the payment screen.
        /// Because no result is set, the caller receives Canceled and closes its task.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            var accountActivityIntent = new Intent(this, typeof(HomeActivity));
            StartActivity(accountActivityIntent);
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
}
