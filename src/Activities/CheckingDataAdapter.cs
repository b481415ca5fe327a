/*
 * Shows a member's saved checking accounts as an expandable list. Each account's group row expands
 * into one detail row with Set Default and Delete buttons. Only one group stays expanded:
 * OnGroupExpanded collapses the previous group and records the open position, and the button
 * handlers act on that position. Both buttons post the account to the member account settings
 * service behind a blocking progress dialog. A success shows an alert whose OK closes the screen,
 * and a 401 hands off to the login screen. While an alert from this adapter is on screen, further
 * button taps are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxteRel.Models;
using Newtonsoft.Json;
using IxteRel.Helper;
using System.Net.Http;


namespace IxteRel.Activities
{
    public class CheckingDataAdapter : BaseExpandableListAdapter
    {

        /// <summary>
        /// The hosting activity. It inflates rows, owns the dialogs, holds the list view looked up
        /// in OnGroupExpanded, and is finished after a successful update.
        /// </summary>
        private readonly Activity Context;
        /// <summary>
        /// Member values read by key when building requests: InsuredRid, emailaddress, FirstName
        /// and userName. A missing key makes the indexer throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, string> MemberDetails;
        /// <summary>
        /// Last parsed service reply, shared by DeleteCard and SaveDefaultCard and overwritten by
        /// each.
        /// </summary>
        private Dictionary<string, string> apiResponse;


        /// <summary>
        /// Group that was last expanded, or -1 before any expansion; it is collapsed when another
        /// group opens.
        /// </summary>
        private int lastExpandedPosition = -1;
        /// <summary>
        /// Group the detail buttons act on. It is set on each expansion, so it names the account
        /// whose detail row is shown.
        /// </summary>
        private int CurrentGroupPosition;
        /// <summary>
        /// Most recent alert from ShowAlert. While it is showing, both account operations return at
        /// once, so taps cannot start a second request or alert.
        /// </summary>
        private AlertDialog customAlertDialog;

        /// <summary>
        /// Stores the caller's list and dictionary by reference, not copies.
        /// </summary>
        public CheckingDataAdapter(Activity newContext, List<Echeck> newList, Dictionary<string, string> memberDetails)
        {
            Context = newContext;
            DataList = newList;
            MemberDetails = memberDetails;
        }

        protected List<Echeck> DataList { get; set; }

        /// <summary>
        /// Fills a group row with the account description, a down or right arrow for its expanded
        /// state, and the default marker for the default account. A recycled convertView is
        /// refilled instead of inflating a new row.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                // Inflated without a parent; the list view attaches the returned row itself.
                row = Context.LayoutInflater.Inflate(Resource.Layout.PaymentMethodRow, null);
            }

            row.FindViewById<TextView>(Resource.Id.tvPaymentMethodRowTitle).Text = DataList[groupPosition].Description;

            // Toggle indicators for item expanded/hidden                
            ImageView arrowImageView = row.FindViewById<ImageView>(Resource.Id.imageView1);
            if (isExpanded)
            {
                arrowImageView.SetImageResource(Resource.Drawable.down_collapse_arrow);
            }
            else
            {
                arrowImageView.SetImageResource(Resource.Drawable.right_collapse_arrow);
            }

            ImageView defaultImageView = row.FindViewById<ImageView>(Resource.Id.imgDefaultCard);
            // Gone rather than Invisible, so a non-default row reserves no space for the marker.
            if (DataList[groupPosition].DefaultCard)
            {
                defaultImageView.Visibility = ViewStates.Visible;
            }
            else
            {
                defaultImageView.Visibility = ViewStates.Gone;
            }
            return row;
        }

        /// <summary>
        /// Fills the single detail row of an account: bank name, name on account, masked routing
        /// number and account number.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View row = convertView;

            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.PaymentSettingsCheckingChildRow, null);
            }

            row.FindViewById<TextView>(Resource.Id.tvAccountNickName).Text = DataList[groupPosition].BankName;
            row.FindViewById<TextView>(Resource.Id.tvNameOnAccount).Text = DataList[groupPosition].NameOnAccount;
            // Only the routing number is cut to its last four digits; the account number is shown
            // as stored.
            row.FindViewById<TextView>(Resource.Id.tvRoutingNumber).Text = maskData(DataList[groupPosition].RoutingNumber);
            row.FindViewById<TextView>(Resource.Id.tvAccountNumber).Text = DataList[groupPosition].AccountNumber;

            Button setDefault = row.FindViewById<Button>(Resource.Id.setDefault);
            Button delete = row.FindViewById<Button>(Resource.Id.Delete);

            // Handlers are added only to a newly inflated row, so a recycled row keeps one each;
            // they act on the expanded group, the only one whose row is shown.
            if (convertView == null)
            {
                setDefault.Click += (sender, e) =>
                {
                    SaveDefaultCard(CurrentGroupPosition);
                };


                delete.Click += (sender, e) =>
                {
                    DeleteCard(CurrentGroupPosition);
                };
            }
            return row;
        }

        /// <summary>
        /// Returns the last four characters, for example "123456789" gives "6789". A value shorter
        /// than four characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public string maskData(string currentValue)
        {
            return currentValue.Substring(currentValue.Length - 4);
        }

        /// <summary>
        /// Deletes the account at groupPosition through the MemberDeleteCard call, after refusing
        /// the default account and any account enrolled for automatic payment. Being async void, it
        /// can be started from a click handler without awaiting. Its result reaches the member only
        /// through alerts or the login screen.
        /// </summary>
        public async void DeleteCard(int groupPosition)
        {
            var data = DataList[groupPosition];

            // Ignore the tap while an earlier alert is still up.
            if (customAlertDialog != null)
            {
                if (customAlertDialog.IsShowing)
                {
                    return;
                }
            }

            // The default account is refused here, before any request is made.
            if (Convert.ToBoolean(data.DefaultCard))
            {
                ShowAlert("Sorry !", "Please set other account as default and proceed with delete.", false);
                return;
            }
            // Automate is compared to the exact text "True", so a differently cased value does not
            // block the delete.
            if (data.Automate.Equals("True"))
            {
                ShowAlert("Error !", "Cannot delete a Payment method which is enrolled for Automatic Payment.", false);
                return;
            }

            // Sends the whole stored account plus the member fields. Automate, PayFull, Amount and
            // PaymentType are added with null values.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("AccountNumber", data.AccountNumber);
            parameters.Add("BankName", data.BankName);
            parameters.Add("InsuredRid", MemberDetails["InsuredRid"]);
            parameters.Add("NameOnAccount", data.NameOnAccount);
            parameters.Add("RoutingNumber", data.RoutingNumber);
            parameters.Add("Description", data.Description);
            parameters.Add("DefaultCard", Convert.ToString(true));
            parameters.Add("PaymentMethod", data.PaymentMethod);
            parameters.Add("Automate", null);
            parameters.Add("PayFull", null);
            parameters.Add("Amount", null);
            parameters.Add("PaymentType", null);
            parameters.Add("InsuredPaymentSettingRID", Convert.ToString(data.InsuredPaymentSettingRID));
            parameters.Add("SecuredReferenceID", Convert.ToString(data.SecuredReferenceID));
            parameters.Add("Address1", data.Address1);
            parameters.Add("Address2", data.Address2);
            parameters.Add("Address3", data.Address3);
            parameters.Add("City", data.City);
            parameters.Add("State", data.State);
            parameters.Add("Zip", data.Zip);
            parameters.Add("ExpirationDate", data.ExpirationDate);
            parameters.Add("emailAddress", MemberDetails["emailaddress"]);
            parameters.Add("FirstName", MemberDetails["FirstName"]);
            parameters.Add("ModifiedBy", MemberDetails["userName"]);
            parameters.Add("ModifiedDate", data.ModifiedDate);

            // The dialog is indeterminate and cannot be cancelled by back or an outside touch. The
            // screen stays blocked until StopProgress runs in one of the branches below.
            ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);
            progressDialog.SetCancelable(false);
            progressDialog.SetCanceledOnTouchOutside(false);

            // The await resumes on the UI thread's context, so the dialogs below are touched from
            // the thread that created them.
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://portal.example/simplicityapi/api/MemberAccountSettings/MemberDeleteCard");
            string responseData = string.Empty;
            // Three outcomes: 200 reads the JSON reply, 401 sends the member to log in again, and
            // any other status shows the network error.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseData = await response.Content.ReadAsStringAsync();
                // The reply is read as a flat string-to-string JSON object, such as
                // {"Success":"True"}.
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseData);
                // Hide dialog after getting the response
                StopProgress(progressDialog);
                // A JSON null reply leaves apiResponse null; the progress dialog is then closed
                // and no alert follows.
                if (apiResponse != null)
                {
                    // Success is compared ignoring case, so "true" and "TRUE" both count. Passing
                    // true to ShowAlert makes its OK button finish the activity. A reply without a
                    // Success key throws from the indexer.
                    if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                    {
                        ShowAlert("Success !", "Data Updated !", true);
                    }
                    else
                    {
                        ShowAlert("Error !", "Unable to save your settings", false);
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
                ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
            }
        }
        /// <summary>
        /// Makes the account at groupPosition the default through the UpdateDefaultCard call. It
        /// uses the same alert guard and reply handling as DeleteCard but sends a smaller request.
        /// </summary>
        public async void SaveDefaultCard(int groupPosition)
        {

            var data = DataList[groupPosition];
            if (customAlertDialog != null)
            {
                if (customAlertDialog.IsShowing)
                {
                    return;
                }
            }

            // An account that is already the default gets an untitled notice and no request.
            if (Convert.ToBoolean(data.DefaultCard))
            {
                ShowAlert("", "This Check is already default", false);
                return;
            }

            // PaymentMethod is fixed to "Check Payment" rather than taken from the account.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("SecuredReferenceID", Convert.ToString(DataList[groupPosition].InsuredPaymentSettingRID));
            parameters.Add("InsuredRID", MemberDetails["InsuredRid"]);
            parameters.Add("PaymentMethod", "Check Payment");
            parameters.Add("FirstName", MemberDetails["FirstName"]);
            parameters.Add("emailaddress", MemberDetails["emailaddress"]);

            ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);
            HttpResponseMessage response = await ServicePostDetails.ServiceSecurePostAPIData(parameters, "https://portal.example/simplicityapi/api/MemberAccountSettings/UpdateDefaultCard");
            string responseData = string.Empty;
            // Same branching as DeleteCard: 200 reads the reply, 401 goes to login, and any other
            // status shows the network error.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseData = await response.Content.ReadAsStringAsync();
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseData);
                // Hide dialog after getting the response
                StopProgress(progressDialog);
                if (apiResponse != null)
                {
                    // On success, OK closes the screen. A reply without a Success key throws from
                    // the indexer.
                    if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                    {
                        ShowAlert("Success !", "Data Updated !", true);
                    }
                    else
                    {
                        ShowAlert("Error !", "Unable to save your settings", false);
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
                ShowAlert("Error!", "Network Error, Please try again in a few moments.", false);
            }
        }

        /// <summary>
        /// Hides and then dismisses the dialog. Each reply branch calls it before showing its
        /// alert, so the alert is not left under the progress dialog.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Builds a fresh alert on each call and stores it in customAlertDialog, which the account
        /// operations check. The alert cannot be dismissed by touching outside it. When
        /// IsOperationDone is true, OK finishes the activity, closing the account list after a
        /// change.
        /// </summary>
        private void ShowAlert(string title, string alertMsg, bool IsOperationDone)
        {
            try
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(Context);
                customAlertDialog = builder.Create();
                customAlertDialog.SetTitle(title);
                customAlertDialog.SetMessage(alertMsg);
                customAlertDialog.SetCanceledOnTouchOutside(false);
                customAlertDialog.SetButton("OK", (s, ev) =>
                {
                    if (IsOperationDone)
                        Context.Finish();
                });
                customAlertDialog.Show();
                return;
            }
            catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }
        }

        public void setIndicatorBoundsRelative(int start, int end)
        {
        }

        /// <summary>
        /// Keeps one group open. Expanding group 2 after group 0 collapses 0, then records 2 both
        /// as the last expanded group and as the buttons' target. Re-expanding the same group
        /// collapses nothing.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            // The activity's layout must contain expandCheckingListView; otherwise parent is null
            // and the collapse throws.
            ExpandableListView parent = Context.FindViewById<ExpandableListView>(Resource.Id.expandCheckingListView);
            if (lastExpandedPosition != -1 && groupPosition != lastExpandedPosition)
            {
                parent.CollapseGroup(lastExpandedPosition);
            }
            lastExpandedPosition = groupPosition;
            CurrentGroupPosition = groupPosition; // Preserve Child expanded
        }

        /// <summary>
        /// Every account has exactly one detail row.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        /// <summary>
        /// A null list gives zero groups instead of throwing.
        /// </summary>
        public override int GroupCount
        {
            get
            {
                if (DataList == null)
                {
                    return 0;
                }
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
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Requires the adapter's activity to be a CheckListActivity; any other activity makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ((CheckListActivity)Context).NavigateToLoginScreen();
        }

    }

}
