/*
 * Renders a member's account summary into the fragment's views and into three views that belong to
 * the host activity. OnCreateView inflates the layout, wires the View Statement button and renders
 * a blank AccountSummary. OnResume then fetches the real summary and renders it again, or returns
 * to the home screen when the fetch yields null. UpdateAccountSummaryView also reloads the member
 * details from the "User_Info" preferences, and the button handler later reads InsuredRid from
 * them. The button posts the current statement's identifiers and opens the PDF URL it gets back in
 * DocumentViewerActivity.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Helper;
using IxteRel.Models;

namespace IxteRel.Fragments
{
    public class FragmentSummaryDetails : Android.Support.V4.App.Fragment
    {
        List<StatementSummaryDetails> paymentReceivedList;
        /// <summary>
        /// Private preferences file "User_Info". Its "MemberDetails" JSON feeds both the render and
        /// the summary fetch.
        /// </summary>
        ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
        private View view;
        TextView tvStatementPeriod, tvMedicalCharges, tvAmountPaidBy, tvNewChargesYouOwe, tvLastStatementBalance;
        TextView tvCreditAdjustment, tvAdjustedBalance, tvNewCharges, tvStatementBalance, tvTotalAmountDue, tvTotalAmountDueTitle;
        TextView tvAmountPaidByTitle, tvPaymentReceivedText, tvPaymentReceived, tvMemberDueDate, tvCurrentBalance, tvTotalAmountDue_Main;
        TableRow trPaymentReceived;
        TextView tvLatefee;
        /// <summary>
        /// Starts as a blank summary in OnCreateView and is replaced by each OnResume fetch. The
        /// click handler reads it at tap time, so it always uses the latest summary.
        /// </summary>
        AccountSummary m_AccountSummary;
        Button viewStatementButton;

        /// <summary>
        /// Parsed from the "MemberDetails" preference on every render. It supplies InsuredRid for
        /// the statement request and EmployerName for a title.
        /// </summary>
        Dictionary<string, string> memberDetails;

        Dictionary<string, string> apiResponse;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // These three views live in the activity's layout rather than the fragment's, so they
            // are found through Activity. The lifecycle calls this after OnCreateView.
            tvMemberDueDate = Activity.FindViewById<TextView>(Resource.Id.tvMemberDueDate);
            tvCurrentBalance = Activity.FindViewById<TextView>(Resource.Id.tvCurrentBalance);
            tvTotalAmountDue_Main = Activity.FindViewById<TextView>(Resource.Id.tvTotalAmountDueMain);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // A blank summary gives the first render something to show until OnResume replaces
                // it.
                m_AccountSummary = new AccountSummary();

                view = inflater.Inflate(Resource.Layout.StatementDetailsFragment, container, false);

                tvStatementPeriod = view.FindViewById<TextView>(Resource.Id.tvStatementPeriod);
                tvMedicalCharges = view.FindViewById<TextView>(Resource.Id.tvMedicalCharges);
                tvAmountPaidBy = view.FindViewById<TextView>(Resource.Id.tvAmountPaidBy);
                tvNewChargesYouOwe = view.FindViewById<TextView>(Resource.Id.tvNewChargesYouOwe);
                tvLastStatementBalance = view.FindViewById<TextView>(Resource.Id.tvLastStatementBalance);
                tvCreditAdjustment = view.FindViewById<TextView>(Resource.Id.tvCreditAdjustment);
                tvAdjustedBalance = view.FindViewById<TextView>(Resource.Id.tvAdjustedBalance);
                tvNewCharges = view.FindViewById<TextView>(Resource.Id.tvNewCharges);
                tvStatementBalance = view.FindViewById<TextView>(Resource.Id.tvStatementBalance);
                tvTotalAmountDue = view.FindViewById<TextView>(Resource.Id.tvTotalAmountDue);
                tvTotalAmountDueTitle = view.FindViewById<TextView>(Resource.Id.tvTotalAmountDueTitle);
                tvStatementBalance = view.FindViewById<TextView>(Resource.Id.tvStatementBalance);
                tvPaymentReceivedText = view.FindViewById<TextView>(Resource.Id.tvPaymentReceivedText);
                tvPaymentReceived = view.FindViewById<TextView>(Resource.Id.tvPaymentReceived);
                tvAmountPaidByTitle = view.FindViewById<TextView>(Resource.Id.tvAmountPaidByTitle);
                tvLatefee = view.FindViewById<TextView>(Resource.Id.tvLateChargeAmount);
                trPaymentReceived = view.FindViewById<TableRow>(Resource.Id.TableRow19);
                viewStatementButton = view.FindViewById<Button>(Resource.Id.btnViewStatements);

                viewStatementButton = view.FindViewById<Button>(Resource.Id.btnViewStatements);
                viewStatementButton.Click += async delegate
                {
                    // When payment, previous balance and statement amount are all zero or below,
                    // there is no statement to fetch, so no request is sent.
                    if (m_AccountSummary.ActualPay <= 0.0m &&
                            m_AccountSummary.PreviousBalance <= 0.0m
                            && m_AccountSummary.StatementAmount <= 0.0m)
                    {
                        ShowAlert("", "No Statements have been generated.");
                        return;
                    }



                    Dictionary<string, string> postValues = new Dictionary<string, string>();
                    // The Dictionary indexer throws KeyNotFoundException if the stored member
                    // details lack InsuredRid.
                    postValues.Add("InsuredRid", memberDetails["InsuredRid"]);

                    postValues.Add("FromDate", m_AccountSummary.FromDate);
                    postValues.Add("ToDate", m_AccountSummary.ToDate);
                    postValues.Add("InsuredStatementRID", m_AccountSummary.InsuredStatementRID);

                    // The indeterminate dialog stays up during the request. Each status branch
                    // below closes it before showing anything else.
                    ProgressDialog progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);

                    HttpResponseMessage webresponse = await ServicePostDetails.ServiceSecurePostAPIData(postValues, "https://view.example/simplicityapi/api/MemberProfile/ViewStatement");

                    string responseString = "";
                    // Three outcomes: OK parses the body, 401 ends the session, and any other
                    // status shows a network error.
                    if (webresponse.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        responseString = webresponse.Content.ReadAsStringAsync().Result;
                        // The body is expected to be a flat JSON object with string values.
                        apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);

                        StopProgress(progressDialog);

                        // A null parse result falls through with no alert, and the screen stays as
                        // it was.
                        if (apiResponse != null)
                        {
                            // An empty URL, or the literal "False" in any letter case, counts as a
                            // failure. For example, {"SuccessStatementPDFUrl":"False"} shows
                            // "Unable to load Data". The "Failed" key is read only after this
                            // check passes.
                            if (string.IsNullOrEmpty(apiResponse["SuccessStatementPDFUrl"]) || apiResponse["SuccessStatementPDFUrl"].Equals("False", StringComparison.OrdinalIgnoreCase))
                            {
                                ShowAlert("Error!", "Unable to load Data");
                            }
                            else
                            if (apiResponse["Failed"].Equals("NotFound", StringComparison.OrdinalIgnoreCase))
                            {
                                // The server can return a URL and still report "NotFound" (any
                                // case) under "Failed". That case is shown as no statement rather
                                // than opening the viewer.
                                ShowAlert("", "No Statements have been generated.");
                            }
                            else
                            {
                                // The viewer receives the URL in the "PDF_PATH" extra. The
                                // fragment's context is cast to Activity to start it.
                                Intent intent = new Intent(view.Context, typeof(DocumentViewerActivity));
                                intent.PutExtra("PDF_PATH", apiResponse["SuccessStatementPDFUrl"]);
                                ((Android.App.Activity)view.Context).StartActivity(intent);
                            }
                        }
                    }
                    else if (webresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        StopProgress(progressDialog);
                        // An unauthorized reply clears the stored session and returns to
                        // HomeActivity.
                        NavigateToLoginScreen();
                    }
                    else
                    {
                        StopProgress(progressDialog);
                        ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                    }
                };

                // Renders the blank summary so every field has a value before the fetch completes.
                UpdateAccountSummaryView(m_AccountSummary);

                return view;
            }
            catch (System.Exception ex)
            {
                // Any failure during setup still returns whatever the view field holds at that
                // point.
                return view;
            }

        }

        /// <summary>
        /// Blanks the "01/01/1900" sentinel and the empty string. Any other text, including null,
        /// is returned unchanged.
        /// </summary>
        private string checkMinimumDateValue(string dateValue)
        {
            if (dateValue == "01/01/1900" || dateValue == "")
            {
                return "";
            }

            return dateValue;
        }

        /// <summary>
        /// Accounting style: a negative value is flipped positive and wrapped in parentheses.
        /// -1234.5 becomes "($1,234.50)" and 20 becomes "$20.00".
        /// </summary>
        private string checkforNegativeValuePutParenthesis(decimal decValue)
        {
            string strValue = Convert.ToString(decValue);
            if (decValue < 0)
            {
                decValue = decValue * -1;
                strValue = string.Format("{0:n}", decValue);
                strValue = string.Format("(${0})", strValue);
            }
            else
            {
                strValue = string.Format("${0:n}", decValue);
            }
            return strValue;
        }

        /// <summary>
        /// Wraps the value in parentheses whatever its sign. Used for a received payment, so 75
        /// shows as "($75.00)".
        /// </summary>
        private string appendParenthis(decimal decValue)
        {
            string strValue = Convert.ToString(decValue);
            strValue = string.Format("{0:n}", decValue);
            strValue = string.Format("(${0})", strValue);

            return strValue;
        }
        /// <summary>
        /// Clamps negatives to zero for amount due: -12 becomes "$0.00" and 12 becomes "$12.00".
        /// </summary>
        private string checkNegativeValueReturnZeroValue(decimal decValue)
        {
            string strValue = Convert.ToString(decValue);
            if (decValue < 0)
            {
                strValue = string.Format("$0.00");
            }
            else
            {
                strValue = string.Format("${0:n}", decValue);
            }
            return strValue;
        }

        /// <summary>
        /// Zero shows as "$0.00". Any other value is wrapped in parentheses, so 40 becomes
        /// "($40.00)".
        /// </summary>
        private string checkForCreditAdjustmentsValues(decimal decValue)
        {
            string strValue = Convert.ToString(decValue);
            if (decValue == 0)
            {
                strValue = string.Format("$0.00");
            }
            else
            {
                strValue = string.Format("(${0:n})", decValue);
            }
            return strValue;
        }

        /// <summary>
        /// The parameter shadows the field of the same name. Both OnCreateView and OnResume pass
        /// that field in. Writes the fragment's views and the three activity views found in
        /// OnActivityCreated.
        /// </summary>
        private void UpdateAccountSummaryView(AccountSummary m_AccountSummary)
        {
            memberDetails = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));

            // A missing payment list becomes an empty one, so the Count check at the end hides the
            // payment row instead of failing.
            if (m_AccountSummary.lstStatementSummaryDetails != null)
            {
                paymentReceivedList = m_AccountSummary.lstStatementSummaryDetails;
            }
            else
            {
                paymentReceivedList = new List<StatementSummaryDetails>();
            }

            tvMemberDueDate.Text = checkMinimumDateValue(m_AccountSummary.DueDate);
            tvCurrentBalance.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.CurrentBalance);
            tvTotalAmountDue_Main.Text = checkNegativeValueReturnZeroValue(m_AccountSummary.AmountDue);

            // From and to dates are joined by a hyphen. If both are blank or the sentinel, the
            // text is just "-".
            tvStatementPeriod.Text = checkMinimumDateValue(m_AccountSummary.FromDate) + "-" + checkMinimumDateValue(m_AccountSummary.ToDate);
            // Total medical charges are the payor's payment plus the member's statement amount, so
            // 300 and 50 give "$350.00". This sum is not put through the parenthesis helper, so a
            // negative total keeps its minus sign.
            tvMedicalCharges.Text = "$" + String.Format("{0:n}", m_AccountSummary.PayorPayment + m_AccountSummary.StatementAmount);
            tvAmountPaidBy.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.PayorPayment);
            tvNewChargesYouOwe.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.StatementAmount);
            tvLastStatementBalance.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.PreviousBalance);
            tvCreditAdjustment.Text = checkForCreditAdjustmentsValues(Convert.ToDecimal(m_AccountSummary.CreditAdjustments));
            tvAdjustedBalance.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.PastDue);
            // The same StatementAmount fills both this row and the "you owe" row above.
            tvNewCharges.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.StatementAmount);
            tvStatementBalance.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.StatementDue);
            tvTotalAmountDue.Text = checkNegativeValueReturnZeroValue(m_AccountSummary.AmountDue);
            tvTotalAmountDueTitle.Text = string.Format("Amount Due by {0}:", checkMinimumDateValue(m_AccountSummary.DueDate));
            // Requires an EmployerName key in the member details, or the indexer throws.
            tvAmountPaidByTitle.Text = string.Format("Amount Paid by {0}:", memberDetails["EmployerName"]);
            tvLatefee.Text = checkforNegativeValuePutParenthesis(m_AccountSummary.LateFee);

            // Only the first entry of the payment list is shown. Its amount appears in parentheses
            // as a credit.
            if (paymentReceivedList.Count > 0)
            {
                tvPaymentReceivedText.Text = string.Format("Payment received on {0}:", checkMinimumDateValue(paymentReceivedList[0].CreatedOn));
                tvPaymentReceived.Text = appendParenthis(paymentReceivedList[0].PaymentAmount);
                trPaymentReceived.Visibility = ViewStates.Visible;
            }
            else
            {
                trPaymentReceived.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Hides, then dismisses, so the dialog leaves the screen and is released.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// The OK button's empty handler only closes the dialog. The dialog is built on the
        /// fragment view's context.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var alert = new AlertDialog.Builder(view.Context).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetButton("OK", (s, ev) =>
                {

                });

                alert.Show();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Data);
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// Runs on every resume. While the static CustomBaseActivity.m_isAppWentToBg flag is true,
        /// nothing is fetched and the views keep their previous values.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            AccountSummary accountSummary = new AccountSummary();

            if (!CustomBaseActivity.m_isAppWentToBg)
            {
                ProgressDialog progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);

                // Sends the raw MemberDetails JSON along with the summary endpoint. A null result
                // is treated as a lost session.
                m_AccountSummary = await accountSummary.GetData("https://view.example/simplicityapi/api/MemberProfile/InsuredSummary", prefs.GetString("MemberDetails", string.Empty));

                if (m_AccountSummary == null)
                {
                    NavigateToLoginScreen();
                }
                else
                {
                    UpdateAccountSummaryView(m_AccountSummary);
                }

                // Closes the dialog after either branch, including after navigation to the login
                // screen has started.
                StopProgress(progressDialog);
            }
        }

        /// <summary>
        /// Starts HomeActivity and finishes the host activity. It then blanks the stored session
        /// values and sets IsLogout to "True". Apply updates the in-memory preferences at once and
        /// writes them to disk in the background.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);

            Intent newloginScreen = new Intent(Activity, typeof(HomeActivity));
            StartActivity(newloginScreen);
            Activity.Finish();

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
