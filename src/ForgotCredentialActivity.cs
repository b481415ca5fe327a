/*
 * Lets a member request recovery of either a username or a password. It reads the "ForgotType"
 * intent extra to set the screen's labels, checks the two input fields, posts them to a remote
 * endpoint and shows an alert chosen from the JSON reply. The label text set in OnCreate is read
 * again at submit time to pick the request flags and the success message, so those string literals
 * must match exactly. A 401 reply clears the saved login data and opens HomeActivity. Any
 * exception is reported through ExceptionLogger.SendMail and shown as a network error.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using System.Net.Http;
using Android.Runtime;
using Android.Content;
using Android.Content.PM;
using Android.Support.V4.App;
using Java.Interop;
using Java.Lang;
using IxteRel.Helper;
using Newtonsoft.Json;
using Android.Text;

namespace IxteRel
{
    [Activity(Label = "Forgot Credential", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ForgotCredentialActivity : Android.App.Activity
    {
        ImageView tvCancel;
        TextView tvForgotType;
        TextView txtForgotMsg;
        EditText etMemberId;
        EditText etGrpNumber;
        Button btnSubmit;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ActivityForgotRecovery);

            // The extra must be present, because a null value would throw at the Equals call
            // below.
            var forgotType = Intent.GetStringExtra("ForgotType");
            tvCancel = FindViewById<ImageView>(Resource.Id.tvCancel);
            tvForgotType = FindViewById<TextView>(Resource.Id.tvForgotType);
            txtForgotMsg = FindViewById<TextView>(Resource.Id.txtForgotMsg);

            etMemberId = FindViewById<EditText>(Resource.Id.etMemberId);
            etGrpNumber = FindViewById<EditText>(Resource.Id.etGrpNumber);
            btnSubmit = FindViewById<Button>(Resource.Id.btnForgotSubmit);

            // Any value other than "Forgot Username" (ignoring case) puts the screen in password
            // mode.
            if (forgotType.Equals("Forgot Username", StringComparison.InvariantCultureIgnoreCase))
            {
                tvForgotType.Text = "Forgot Username";
                txtForgotMsg.Text = "Please fill in below details to recover your Username.";
            }
            else
            {
                tvForgotType.Text = "Forgot Password";
                txtForgotMsg.Text = "Please fill in below details to recover your Password.";
            }

            tvCancel.Click += delegate
            {
                BackToHome();
            };

            // Checks the inputs, posts the request, then shows the result. Each path that shows
            // the progress dialog also dismisses it.
            btnSubmit.Click += async delegate
            {
                ProgressDialog progressDialog = null;
                try
                {
                    // Trim is used only for this check. The untrimmed text is what gets sent in
                    // the request.
                    if (string.IsNullOrEmpty(etMemberId.Text.Trim()))
                    {
                        ShowAlert("Alert!", "Member Id required.");
                        return;
                    }
                    if (string.IsNullOrEmpty(etGrpNumber.Text.Trim()))
                    {
                        ShowAlert("Alert!", "Group ID required.");
                        return;
                    }

                    Dictionary<string, string> requestObj = new Dictionary<string, string>();
                    requestObj.Add("memberID", etMemberId.Text);
                    requestObj.Add("GroupNumber", etGrpNumber.Text);
                    // This is a case-sensitive match against the label set above, so exactly one
                    // flag is non-empty. In username mode the request sends
                    // isUserNamechecked="Username" and isPasswordchecked="".
                    requestObj.Add("isUserNamechecked", tvForgotType.Text == "Forgot Username" ? "Username" : string.Empty);
                    requestObj.Add("isPasswordchecked", tvForgotType.Text == "Forgot Password" ? "Password" : string.Empty);
                    // The dialog is shown only after validation, so the early returns above have
                    // no dialog to dismiss.
                    progressDialog = ProgressDialog.Show(this, "Please wait...", "Processing request..", true);

                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(requestObj, "https://view.payer.example/simplicityapi/api/MemberDefault/ForgotUserDetails");
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The reply must be a flat JSON object of strings. If the "Success" key is
                        // missing, the lookup below throws and lands in the catch as a network
                        // error.
                        Dictionary<string, string> obResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
                        // A body of JSON null deserializes to null. In that case no alert is shown
                        // and the dialog is simply closed.
                        if (obResponse != null)
                        {
                            if (obResponse["Success"].Equals("True", StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (tvForgotType.Text.Equals("Forgot Username", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    ShowAlert("Success!", "Your username has been sent to the email address associated with your account.");
                                }
                                else
                                {
                                    ShowAlert("Success!", "A temporary password has been sent to the email address associated with your account. This temporary password will remain active for 24 hours.");
                                }

                            }
                            else
                            {
                                ShowAlert("Alert!", "The information you entered does not match our records. Please refer to your health insurance ID card.");
                            }

                        }
                        progressDialog.Hide();
                        progressDialog.Dismiss();
                        return;

                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        progressDialog.Dismiss();
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        progressDialog.Dismiss();
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }
                }
                catch (System.Exception ex)
                {
                    // Null-conditional, because the exception may occur before the dialog was
                    // created, for example while reading the inputs.
                    progressDialog?.Dismiss();
                    ExceptionLogger.SendMail("noreply@payer.example", "support@vendor.example", "Error", "Message:" + ex.Message + ex.Data + "Method Name: Forgot Credentials Submit" + "Stack Trace :" + ex.StackTrace, false);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            };
        }

        /// <summary>
        /// Builds a modal alert. Touching outside will not close it, and its OK button does nothing
        /// beyond closing the dialog.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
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

        /// <summary>
        /// Finishing this activity returns to whichever screen started it.
        /// </summary>
        private void BackToHome()
        {
            this.Finish();
        }

        /// <summary>
        /// Hardware back takes the same path as the cancel image.
        /// </summary>
        public override void OnBackPressed()
        {
            BackToHome();
        }

        /// <summary>
        /// Opens HomeActivity, finishes this screen and then wipes the saved credentials and token.
        /// The preference edits still run after Finish, because Finish only schedules the
        /// activity's destruction.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            var intentLogin = new Intent(this, typeof(HomeActivity));
            StartActivity(intentLogin);
            this.Finish();

            var prefEditor = prefs.Edit();
            prefEditor.PutString("IsAppInBackground", "False");
            prefEditor.PutString("MemberDetails", string.Empty);
            prefEditor.PutString("Username", string.Empty);
            prefEditor.PutString("Password", string.Empty);
            prefEditor.PutString("IsLogout", "True");
            prefEditor.PutString("AuthToken", string.Empty);
            // Apply writes the values in the background rather than blocking the UI thread.
            prefEditor.Apply();


        }
    }
}
