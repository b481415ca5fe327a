/*
 * Shows the member's claims as an expandable list. Group rows give the claim number and date, and
 * each expands into one row of charges with two buttons. Only one claim stays open:
 * OnGroupExpanded collapses the previous group, records the open one and re-arms View EOB. View
 * EOB posts the claim's identifiers to the document service and opens DocumentViewerActivity with
 * the returned address. Contact Simplicity, enabled only for completely paid claims, shows
 * exception details for a flagged claim and otherwise opens the ContactSimplicity dialog. A 401
 * reply clears stored login data and returns to HomeActivity.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Fragments;
using IxteRel.Helper;
using IxteRel.Models;

namespace IxteRel.Adapter
{
    internal class ClaimHistoryDataAdapter : BaseExpandableListAdapter, ContactSimplicity.ContactSimplicityDialogListener
    {
        /// <summary>
        /// The hosting activity, used to inflate rows, show dialogs, find lvClaimHistory and start
        /// other activities.
        /// </summary>
        private readonly Activity Context;
        /// <summary>
        /// Set when a View EOB request starts and cleared only by OnGroupExpanded, so each
        /// expansion allows one request.
        /// </summary>
        private bool isViewEOBClicked;
        /// <summary>
        /// Member values from the stored MemberDetails JSON, handed to each ContactSimplicity
        /// dialog.
        /// </summary>
        private Dictionary<string, string> memberDetails;
        private Dictionary<string, string> apiResponse;
        /// <summary>
        /// The expanded group; EOB requests and the ContactSimplicity dialog read their claim from
        /// this position.
        /// </summary>
        private int CurrentGroupPosition;
        private int lastExpandedPosition = -1;
        /// <summary>
        /// Set together with expandedGroupPosition when a group row is drawn expanded. Contact
        /// Simplicity acts only when both match the button's group.
        /// </summary>
        bool isViewAlreadyExpanded;
        int expandedGroupPosition = -1;
        /// <summary>
        /// Kept so a second ContactSimplicity dialog is not opened while one is visible.
        /// </summary>
        ContactSimplicity dialog;
        /// <summary>
        /// Last exception-details alert; clicks are ignored while it is showing.
        /// </summary>
        AlertDialog contactSimplicityAlert;


        /// <summary>
        /// Loads the member details saved under User_Info/MemberDetails once, at construction, so
        /// later changes to that preference are not seen here.
        /// </summary>
        public ClaimHistoryDataAdapter(Activity newContext, List<ClaimHistoryModel> newList)
        {
            Context = newContext;
            DataList = newList;
            var shared = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(shared.GetString("MemberDetails", string.Empty));
        }


        protected List<ClaimHistoryModel> DataList { get; set; }
        /// <summary>
        /// Fills in the claim number and statement date, turning dashes into slashes so
        /// "05-01-2017" shows as "05/01/2017". Drawing a group expanded also records it for the
        /// Contact Simplicity check.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            View row = convertView;
            if (DataList.Count == 0)
            {
                return row; // No datamodel attached to adapter
            }
            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.ClaimsHistoryRow, null);
            }
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryRowTitle).Text = DataList[groupPosition].ClaimNumber;
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryRowDate).Text = DataList[groupPosition].StatementDate.Replace('-', '/');
            // Toggle indicators for item expanded/hidden                
            ImageView imageview = row.FindViewById<ImageView>(Resource.Id.imageView1);
            if (isExpanded)
            {
                imageview.SetImageResource(Resource.Drawable.down_collapse_arrow);
                isViewAlreadyExpanded = true;
                expandedGroupPosition = groupPosition;
            }
            else
            {
                imageview.SetImageResource(Resource.Drawable.right_collapse_arrow);
            }
            return row;
        }

        /// <summary>
        /// Fills one claim's detail row and wires its buttons. Each handler captures groupPosition
        /// and compares it with the recorded expanded group before acting.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View row = convertView;
            if (DataList.Count == 0)
            {
                return row; // No datamodel attached to adapter
            }
            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.ClaimsHistoryChildRow, null);
            }
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildPatientName).Text = DataList[groupPosition].PatientName;
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildProviderName).Text = DataList[groupPosition].ProviderName;
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildServiceDate).Text = DataList[groupPosition].StatementDate.Replace('-', '/');

            // {0:n} adds group separators and two decimals in the current culture, so 1234.5
            // becomes "$1,234.50" under en-US.
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildBilledCharges).Text = "$" + string.Format("{0:n}", DataList[groupPosition].BilledCharges);
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildConsideredCharges).Text = "$" + string.Format("{0:n}", DataList[groupPosition].AllowedCharges);

            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildPlanPaid).Text = "$" + string.Format("{0:n}", DataList[groupPosition].BenefitPayments);

            // Member responsibility is deductible plus coinsurance; for example 100 and 25.5 give
            // "$125.50".
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildMemberResponsibility).Text = "$" + string.Format("{0:n}",
                                                Convert.ToDouble(DataList[groupPosition].Deductible) + Convert.ToDouble(DataList[groupPosition].CoInsurance));

            // Not payable is copayments plus ineligible charges, summed the same way.
            row.FindViewById<TextView>(Resource.Id.tvClaimHistoryChildNotPayable).Text = "$" + string.Format("{0:n}",
                                                Convert.ToDouble(DataList[groupPosition].CoPayments) + Convert.ToDouble(DataList[groupPosition].Ineligible));

            Button contactSimplicity = row.FindViewById<Button>(Resource.Id.btnContactSimplicity);
            // The tag is 100 plus the group, so group 2's button carries 102.
            contactSimplicity.Tag = 100 + groupPosition;

            // Checks whether claim is paid or not using claimpaid flag
            if (!DataList[groupPosition].CompletePay)
            {
                // Unpaid claims get a disabled, grey button.
                contactSimplicity.Enabled = false;
                contactSimplicity.SetBackgroundResource(Resource.Drawable.Greybutton);
            }
            else
            {
                // A recycled row may come from an unpaid claim.
                contactSimplicity.Enabled = true;
                contactSimplicity.SetBackgroundResource(Android.Resource.Drawable.ButtonDefault);
            }

            // Acts only for the group last drawn expanded. A flagged claim gets a text alert; any
            // other claim opens the ContactSimplicity dialog.
            contactSimplicity.Click += (sender, e) =>
            {
                if (expandedGroupPosition == groupPosition && isViewAlreadyExpanded)
                {
                    if (DataList[groupPosition].ExceptionFlag) // If exception flag is true
                    {
                        // A new alert is built only when none exists or the last one has closed,
                        // so repeated taps do not stack alerts.
                        if (contactSimplicityAlert != null)
                        {
                            if (!contactSimplicityAlert.IsShowing)
                            {
                                // Inquiry Date,Exception Reason,Comments,Claim Number   
                                var alertMsgString = string.Format("Inquiry Date: {0} \r\nException Reason: {1} \r\nComments: {2} \r\nClaim Number: {3}",
                                                            DataList[groupPosition].EnquiryDate.Replace('-', '/'),
                                                            DataList[groupPosition].Reason, DataList[groupPosition].Comments,
                                                            DataList[groupPosition].ClaimNumber);

                                ShowContactSimplictyAlert("Contact Simplicity", alertMsgString);
                            }
                        }
                        else
                        {
                            var alertMsgString = string.Format("Inquiry Date: {0} \r\nException Reason: {1} \r\nComments: {2} \r\nClaim Number: {3}",
                                                        DataList[groupPosition].EnquiryDate.Replace('-', '/'),
                                                        DataList[groupPosition].Reason, DataList[groupPosition].Comments,
                                                        DataList[groupPosition].ClaimNumber);

                            ShowContactSimplictyAlert("Contact Simplicity", alertMsgString);
                        }
                    }
                    else // Open Contact Simplicity Dialog
                    {
                        // A new dialog fragment is shown only when none was made yet or the last
                        // one is no longer visible.
                        if (dialog != null)
                        {
                            if (!dialog.IsVisible)
                            {
                                FragmentTransaction fragmentTransaction = Context.FragmentManager.BeginTransaction();
                                dialog = new ContactSimplicity(memberDetails, DataList[CurrentGroupPosition]);
                                dialog.Show(fragmentTransaction, null);
                            }
                        }
                        else
                        {
                            FragmentTransaction fragmentTransaction = Context.FragmentManager.BeginTransaction();
                            dialog = new ContactSimplicity(memberDetails, DataList[CurrentGroupPosition]);
                            dialog.Show(fragmentTransaction, null);
                        }
                    }
                }
            };

            Button viewEoB = row.FindViewById<Button>(Resource.Id.btnViewEOB);
            // At most one request per expansion, and only from the expanded group's row.
            viewEoB.Click += async (sender, e) =>
            {
                if (CurrentGroupPosition == groupPosition && !isViewEOBClicked)
                {
                    // Set before the await, so taps made during the request fail the first check.
                    isViewEOBClicked = true;

                    ClaimHistoryModel dataModel = DataList[CurrentGroupPosition];
                    var parameters = new Dictionary<string, string>();
                    parameters.Add("ClaimNumber", dataModel.ClaimNumber);
                    parameters.Add("TPAID", dataModel.TPAID);
                    parameters.Add("GroupID", dataModel.GroupNumber);
                    parameters.Add("CertificateID", dataModel.CertificateNumber);
                    parameters.Add("PClaimNumber", dataModel.PClaimNumber);

                    // Every status closes the progress dialog; one other than 200 or 401 shows the
                    // network error.
                    ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);

                    HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://portal.example/simplicityapi/api/Document/EdocumentforApps");
                    string data = string.Empty;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        data = await response.Content.ReadAsStringAsync();
                        apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);
                        StopProgress(progressDialog);
                        if (apiResponse != null)
                        {
                            // An empty SuccessEOBUrl, or "False" in any case, counts as failure;
                            // any other value is used as the document address. A reply without
                            // that key throws from the indexer.
                            if (string.IsNullOrEmpty(apiResponse["SuccessEOBUrl"]) || apiResponse["SuccessEOBUrl"].Equals("False", StringComparison.OrdinalIgnoreCase))
                            {
                                ShowAlert("Error!", "Unable to load Data");
                            }
                            else
                            {
                                Intent i = new Intent(Context, typeof(DocumentViewerActivity));
                                // The address is passed as the PDF_PATH string extra.
                                i.PutExtra("PDF_PATH", apiResponse["SuccessEOBUrl"]);
                                Context.StartActivity(i);
                            }
                        }
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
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
            };
            return row;
        }

        /// <summary>
        /// Collapses the previously expanded claim, records the new one and re-allows View EOB. For
        /// example, expanding 3 after 1 collapses 1 and sets both positions to 3.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            // The activity's layout must contain lvClaimHistory.
            ExpandableListView parent = Context.FindViewById<ExpandableListView>(Resource.Id.lvClaimHistory);
            if (lastExpandedPosition != -1 && groupPosition != lastExpandedPosition)
            {
                parent.CollapseGroup(lastExpandedPosition);
            }
            lastExpandedPosition = groupPosition;
            CurrentGroupPosition = groupPosition; // Preserve Child expanded
            isViewEOBClicked = false;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        public override int GroupCount
        {
            get
            {
                // A null DataList throws here; an empty one gives zero groups.
                return DataList.Count;
            }
        }

        // Unused code segments
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }
        /// <summary>
        /// Child rows are not selectable as list items.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Hides, then dismisses. Each reply branch of the EOB request calls it before any alert.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
        /// <summary>
        /// Shows a plain alert whose OK only closes it; a failure to show is swallowed.
        /// </summary>
        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog alert = new AlertDialog.Builder(Context).Create();

                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                alert.SetButton("OK", (s, ev) =>
                {
                    //Do Nothing
                });
                alert.SetCanceledOnTouchOutside(false);
                alert.Show();
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        /// <summary>
        /// Stores the alert in contactSimplicityAlert so the click handler can see whether it is
        /// still showing. If it cannot be shown, the general network error alert is tried instead.
        /// </summary>
        private void ShowContactSimplictyAlert(string title, string alertMsg)
        {
            try
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(Context);
                contactSimplicityAlert = builder.Create();
                contactSimplicityAlert.SetTitle(title);
                contactSimplicityAlert.SetMessage(alertMsg);
                contactSimplicityAlert.SetButton("OK", (s, ev) =>
                {
                    //Do Nothing
                });
                contactSimplicityAlert.SetCanceledOnTouchOutside(false);
                contactSimplicityAlert.Show();
            }
            catch (Exception)
            {
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Callback from the ContactSimplicity dialog listener; the status is ignored.
        /// </summary>
        public void onFinishEditDialog(string status)
        {
            //Do Nothing
        }

        /// <summary>
        /// Starts HomeActivity and finishes this screen. It then blanks the stored member details,
        /// user name, password and token, and marks the app as logged out. Apply writes the
        /// preferences asynchronously.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            Context.StartActivity(new Intent(Context, typeof(HomeActivity)));
            Context.Finish();
            ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private).Edit();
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
