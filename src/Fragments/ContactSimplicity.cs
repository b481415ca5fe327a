/*
 * Dialog that sends a member's message about one claim to the contact service. On submit the
 * trimmed text is checked and then posted together with the member's details and the claim's
 * numbers. A reply whose Success is "True" marks the claim object in place as an inquiry, closes
 * the dialog and notifies the host activity through ContactSimplicityDialogListener. A 401 clears
 * the stored session and returns to HomeActivity, while any other status or a thrown error shows
 * the general error message.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxteRel.Helper;
using IxteRel.Models;
using Newtonsoft.Json;

namespace IxteRel.Fragments
{
    /// <summary>
    /// Lets the member write to Simplicity about a paid claim. A sent message turns the claim into
    /// an inquiry, so the next tap on the claim's button shows the inquiry instead of this dialog.
    /// </summary>
    public class ContactSimplicity : DialogFragment
    {
        /// <summary>
        /// Implemented by the host activity, which learns of a sent message through a single call
        /// with "True"; a host without it still gets the success alert.
        /// </summary>
        public interface ContactSimplicityDialogListener
        {
            void onFinishEditDialog(string status);
        }

        /// <summary>
        /// Sent as the request's Reason and stored on the claim as its Reason after success.
        /// </summary>
        const string INQUIRYREASON = "Member Inquiry";

        readonly Dictionary<string, string> memberDetails;
        readonly ClaimHistoryModel claim;
        EditText txtContactMsg;

        /// <summary>
        /// The claim is kept by reference, so the changes made after a successful send are visible
        /// to whoever passed it in.
        /// </summary>
        public ContactSimplicity(Dictionary<string, string> memberDetails, ClaimHistoryModel claim)
        {
            this.memberDetails = memberDetails;
            this.claim = claim;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Dialog is null when the fragment is shown embedded instead of as a dialog, so the
            // title is only set in the dialog case.
            if (Dialog != null)
            {
                Dialog.SetTitle("Contact Simplicity");
            }
            View view = inflater.Inflate(Resource.Layout.fragment_ContactSimplicity, container, false);

            view.FindViewById<TextView>(Resource.Id.tvClaimNumberValue).Text = claim.ClaimNumber;
            txtContactMsg = view.FindViewById<EditText>(Resource.Id.txtContactMsg);
            view.FindViewById<Button>(Resource.Id.SubmitButton).Click += SubmitButton_Click;
            view.FindViewById<Button>(Resource.Id.CancelButton).Click += delegate
            {
                Dismiss();
            };
            return view;
        }

        private async void SubmitButton_Click(object sender, EventArgs e)
        {
            // Captured before any await: Dismiss detaches the fragment, after which Activity is no
            // longer available for the alerts, the listener and the navigation.
            Activity host = Activity;
            string message = txtContactMsg.Text.Trim();
            // Trimming first means a message of spaces alone counts as empty and is never posted.
            if (message.Length == 0)
            {
                ShowAlert(host, "Alert!", "Please enter your message.");
                return;
            }

            var parameters = new Dictionary<string, string>();
            // The member details must hold InsuredRid, emailaddress, FirstName and LastName; a
            // missing key throws here, before the progress dialog and outside the try.
            parameters.Add("InsuredRid", memberDetails["InsuredRid"]);
            parameters.Add("ClaimNumber", claim.ClaimNumber);
            parameters.Add("PClaimNumber", claim.PClaimNumber);
            parameters.Add("TPAID", claim.TPAID);
            parameters.Add("GroupNumber", claim.GroupNumber);
            parameters.Add("CertificateNumber", claim.CertificateNumber);
            parameters.Add("Reason", INQUIRYREASON);
            parameters.Add("Comments", message);
            parameters.Add("emailaddress", memberDetails["emailaddress"]);
            parameters.Add("FirstName", memberDetails["FirstName"]);
            parameters.Add("LastName", memberDetails["LastName"]);

            ProgressDialog progressDialog = ProgressDialog.Show(host, "Please wait...", "Sending your message", true);
            try
            {
                HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://view.payments.example/simplicityapi/api/MemberProfile/ContactSimplicity");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The body is read as a flat string dictionary; a body that is not JSON throws
                    // into the catch below, which also stops the spinner.
                    var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(await response.Content.ReadAsStringAsync());
                    StopProgress(progressDialog);
                    // The Success value is compared ignoring case, so "true" and "TRUE" both
                    // count; a missing key or a null result falls to the error alert.
                    if (result != null && result.ContainsKey("Success") && "True".Equals(result["Success"], StringComparison.OrdinalIgnoreCase))
                    {
                        // The flag, today's date in month/day/year form, the reason and the text
                        // turn the claim into an inquiry, which the host then shows in place of
                        // this dialog.
                        claim.ExceptionFlag = true;
                        claim.EnquiryDate = DateTime.Today.ToString("MM/dd/yyyy");
                        claim.Reason = INQUIRYREASON;
                        claim.Comments = message;
                        // Closes the dialog before telling the host, so the host can refresh its
                        // view while the success alert appears above it.
                        Dismiss();
                        ContactSimplicityDialogListener listener = host as ContactSimplicityDialogListener;
                        if (listener != null)
                        {
                            listener.onFinishEditDialog("True");
                        }
                        ShowAlert(host, "Success!", "Your message has been sent to Simplicity. We will contact you soon.");
                    }
                    else
                    {
                        ShowAlert(host, "Error!", "Unable to send your message, Please try Later");
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // On a 401 the spinner and dialog close before the host is sent back to
                    // sign-in.
                    StopProgress(progressDialog);
                    Dismiss();
                    NavigateToLoginScreen(host);
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert(host, "Error!", MessageConstants.EXCEPTIONMSG);
                }
            }
            catch (Exception)
            {
                StopProgress(progressDialog);
                ShowAlert(host, "Error!", MessageConstants.EXCEPTIONMSG);
            }
        }

        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// The alert can only be closed with its OK button, whose empty handler just dismisses it;
        /// a touch outside does nothing.
        /// </summary>
        private static void ShowAlert(Activity host, string title, string alertMsg)
        {
            AlertDialog alert = new AlertDialog.Builder(host).Create();
            alert.SetTitle(title);
            alert.SetMessage(alertMsg);
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton("OK", (s, ev) =>
            {
            });
            alert.Show();
        }

        /// <summary>
        /// The session has expired: back to sign-in, the host screen closed and the stored session cleared.
        /// </summary>
        private static void NavigateToLoginScreen(Activity host)
        {
            ISharedPreferences prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            host.StartActivity(new Intent(host, typeof(HomeActivity)));
            host.Finish();
            // Empties the details, credentials and token and sets IsLogout, so later posts carry
            // an empty bearer token until the next sign-in.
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
