/*
 * Lists past statements as an expandable list: one group per StatementHistoryModel, each with
 * exactly one child row. The child shows the delivery date, the amount due, and View and Send
 * buttons. OnGroupExpanded collapses the previously opened group, so at most one stays open.
 * GetGroupView records which group is drawn expanded and clears both tap flags. The button
 * handlers act only for that group, and only while its tap flag is clear, which ignores repeat
 * taps during a request. Viewing fetches a PDF URL and opens DocumentViewerActivity; sending asks
 * the server to email the statement to the member.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.App;
using Android.Content;
using IxteRel.Models;
using Newtonsoft.Json;
using System.Net.Http;
using IxteRel.Helper;
using IxteRel.Adapter;

namespace IxteRel.Fragments
{

    public class StatementHistoryDataAdapter : BaseExpandableListAdapter
    {

        /// <summary>
        /// Group order follows this list, and group positions index straight into it.
        /// </summary>
        protected List<StatementHistoryModel> DataList { get; set; } 
        private readonly Activity Context;


        /// <summary>
        /// -1 means no group has been expanded yet. Otherwise this holds the position that
        /// OnGroupExpanded will collapse next time.
        /// </summary>
        private int lastExpandedPosition = -1;
        /// <summary>
        /// Set whenever a group row is drawn expanded. The child buttons compare their own group
        /// against it.
        /// </summary>
        private int expandedGroupPosition = -1;


        public StatementHistoryDataAdapter(Activity newContext, List<StatementHistoryModel> newList) 
        {          
            Context = newContext;
            this.DataList = newList;

            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            // Member details are read once here. Preference changes made later are not seen by
            // this adapter.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));
        }


        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // With no data, the recycled view is returned as given, which may be null.
            if (DataList.Count == 0)
            {
                return view;
            }

            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.ExpandableGroupRow, null);
            }

            tvStatementHistoryRowTitle = view.FindViewById<TextView>(Resource.Id.tvStatementHistoryRowTitle);
            tvStatementHistoryRowTitle.Text = DataList[groupPosition].StatementDate;

            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.imgStatementDetailsExpandArrow);
            // Drawing an expanded group re-arms both buttons: it clears the tap flags and marks
            // this group as the active one.
            if (isExpanded)
            {
                imageView.SetImageResource(Resource.Drawable.collapse);
                isViewAlreadyExpanded = true;
                isViewStatementTapped = false;
                isSendStatementTapped = false;
                expandedGroupPosition = groupPosition;
            }
            else
            {
                imageView.SetImageResource(Resource.Drawable.expand);
            }

            return view;
        }

        public override View GetChildView(int groupPosition, int childPosition,
            bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (DataList.Count == 0)
            {
                return view;
            }

            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.PaymentHistoryDataRow, null);
            }


            Button btnViewStatement = view.FindViewById<Button>(Resource.Id.btnStatementHistoryDataViewStatement);
            // The handler captures this call's groupPosition. It fires only when that group is the
            // one last drawn expanded and no view request is pending.
            btnViewStatement.Click += delegate
            {
                if (expandedGroupPosition == groupPosition && isViewAlreadyExpanded && (isViewStatementTapped == false))
                {
                    callViewStatement(groupPosition);
                }
            };

            Button btnSendStatement = view.FindViewById<Button>(Resource.Id.btnStatementHistoryDataSendStatement);
            btnSendStatement.Click += delegate 
            {   if (expandedGroupPosition == groupPosition && isViewAlreadyExpanded && (isSendStatementTapped == false))
                {
                    callSendStatement(groupPosition);
                }
            };

            TextView tvStatementHistoryDataDeliveredDate = view.FindViewById<TextView>(Resource.Id.tvStatementHistoryDataDeliveredDate);
            TextView  tvStatementHistoryDataAmountDue = view.FindViewById<TextView>(Resource.Id.tvStatementHistoryDataAmountDue);

            tvStatementHistoryDataDeliveredDate.Text = DataList[groupPosition].DeliveryDate;
            // The amount is formatted with {0:n}, so 89.5 shows as "$89.50".
            tvStatementHistoryDataAmountDue.Text = "$" + String.Format("{0:n}", DataList[groupPosition].AmountDue);



            return view;
        }

        /// <summary>
        /// Every statement has exactly one detail row.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        public override int GroupCount 
            {
            get {
                return DataList.Count;
            }
        }



        /// <summary>
        /// Finds the list on the activity by statements_listView and collapses the old group when a
        /// different one opens. For example, expanding group 2 and then group 5 collapses 2 and
        /// leaves lastExpandedPosition at 5.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            ExpandableListView expListView = Context.FindViewById<ExpandableListView>(Resource.Id.statements_listView);

            if (lastExpandedPosition != -1
                    && groupPosition != lastExpandedPosition)
            {
                expListView.CollapseGroup(lastExpandedPosition);
            }
            lastExpandedPosition = groupPosition;

            currentGroupPosition = groupPosition;



        }

        TextView tvStatementHistoryRowTitle;

        /// <summary>
        /// Becomes true the first time any group is drawn expanded, and nothing in this class sets
        /// it back.
        /// </summary>
        private bool isViewAlreadyExpanded = false;

        /// <summary>
        /// Each flag is set when its request starts and cleared on its outcome, blocking a second
        /// tap on the same button meanwhile.
        /// </summary>
        bool isViewStatementTapped = false;
        bool isSendStatementTapped = false;

        int currentGroupPosition = 0;

        Dictionary<string, string> apiResponse;

        Dictionary<string, string> memberDetails;
        /// <summary>
        /// Posts the statement's RID as both FromDate and InsuredStatementRID, with ToDate left
        /// empty. It opens the returned PDF URL in the viewer.
        /// </summary>
        public async void callViewStatement(int cellPosition)
        {

            isViewStatementTapped = true;
            StatementHistoryModel statement = DataList[cellPosition];

            Dictionary<string, string> postValues = new Dictionary<string, string>();
            // The indexer throws KeyNotFoundException if the member details lack InsuredRid.
            postValues.Add("InsuredRid", memberDetails["InsuredRid"]);


            postValues.Add("FromDate", statement.InsuredStatementRID);
            postValues.Add("ToDate", "");

            postValues.Add("InsuredStatementRID", statement.InsuredStatementRID);

            ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);

            HttpResponseMessage webresponse = await ServicePostDetails.ServiceSecurePostAPIData(postValues, "https://view.example/simplicityapi/api/MemberProfile/ViewStatementHistory");

            string responseString = "";
            // Every reply closes the progress dialog and clears the tap flag; a non-OK status shows
            // the network error.
            if (webresponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = webresponse.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);

                StopProgress(progressDialog);

                if (apiResponse != null)
                {
                    // An empty URL, or "False" in any letter case, is treated as a failed load.
                    if (string.IsNullOrEmpty(apiResponse["SuccessStatementPDFUrl"]) || apiResponse["SuccessStatementPDFUrl"].Equals("False", StringComparison.OrdinalIgnoreCase))
                    {
                        ShowAlert("Error!", "Unable to load Data");

                        isViewStatementTapped = false;
                    }
                    else
                    {
                        Intent intent = new Intent(Context, typeof(DocumentViewerActivity));
                        intent.PutExtra("PDF_PATH", apiResponse["SuccessStatementPDFUrl"]);
                        // Context is itself an Activity, so it can start the viewer directly.
                        Context.StartActivity(intent);

                        isViewStatementTapped = false;
                    }
                }
                else
                {
                    ShowAlert("Error!", "Unable to load Data");

                    isViewStatementTapped = false;
                }
            }
            else
            {
                StopProgress(progressDialog);
                isViewStatementTapped = false;
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Splits StatementDate on '-' into the from and to dates, so "start-end" gives "start" and
        /// "end". A date with no hyphen makes dates[1] throw IndexOutOfRangeException. The member
        /// details must also contain the emailaddress and FirstName keys.
        /// </summary>
        public async void callSendStatement(int cellPosition)
        {

            isSendStatementTapped = true;
            StatementHistoryModel statement = DataList[cellPosition];
            Dictionary<string, string> postValues = new Dictionary<string, string>();

            string[] dates = statement.StatementDate.Split('-');
            postValues.Add("InsuredRid", memberDetails["InsuredRid"]);

            postValues.Add("FromDate", dates[0]);
            postValues.Add("ToDate", dates[1]);

            postValues.Add("emailaddress", memberDetails["emailaddress"]);
            postValues.Add("FirstName", memberDetails["FirstName"]);
            postValues.Add("InsuredStatementRID", statement.InsuredStatementRID);

            ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);


            HttpResponseMessage webresponse = await ServicePostDetails.ServiceSecurePostAPIData(postValues, "https://view.example/simplicityapi/api/MemberProfile/SendStatement");

            string responseString = "";
            if (webresponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                responseString = webresponse.Content.ReadAsStringAsync().Result;
                apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseString);

                StopProgress(progressDialog);

                if (apiResponse != null)
                {
                    // Only "True", in any letter case, counts as sent. Any other value shows the
                    // send error.
                    if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                    {
                        isSendStatementTapped = false;
                        // The success message names the address the statement was sent to, taken
                        // from the stored member details.
                        ShowAlert("Success !", string.Format("Statement sent successfully to {0}", memberDetails["emailaddress"]));
                    }
                    else
                    {
                        isSendStatementTapped = false;
                        ShowAlert("Error !", "Unable to send Statement, Please try Later");
                    }
                }
                else
                {
                    isSendStatementTapped = false;
                    ShowAlert("Error !", "Unable to send Statement, Please try Later");
                }
            }
            else if (webresponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                StopProgress(progressDialog);
                // An unauthorized reply ends the session the same way as in the summary fragment.
                NavigateToLoginScreen();
            }
            else
            {
                StopProgress(progressDialog);
                isSendStatementTapped = false;
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }


        /// <summary>
        /// Hides, then dismisses, the dialog so it leaves the screen and is released.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void ShowAlert(string title, string alertMsg)
        {
            try
            {
                var alert = new AlertDialog.Builder(Context).Create();
                alert.SetTitle(title);
                alert.SetMessage(alertMsg);
                // Touching outside the dialog does not close it, so the message stays until OK is
                // pressed.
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

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Child rows are built straight from DataList in GetChildView, so no child object is
            // returned.
            return null;
        }

        //
        // Summary:
        //     Gets the ID for the given child Whether child IDs are stable across changes to
        //     the underlying data.
        //
        // Parameters:
        //   groupPosition:
        //     int
        //
        //   childPosition:
        //     int
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // With one child per group, this is always 0.
            return childPosition;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // Group rows read DataList directly, so no group object is returned.
            return null;
        }

        //
        // Summary:
        //     Gets the ID for the group at the given position. This group ID must be unique
        //     across groups. The combined ID (see GetCombinedGroupId(System.Int64)) must
        //     be unique across ALL items (groups and their children).
        //
        // Parameters:
        //   groupPosition:
        //     int
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        //
        // Summary:
        //     Indicates whether the child and group IDs are stable across changes to the underlying
        //     data.
        public override bool HasStableIds
        {
            get { return true; }
        }

        //
        // Summary:
        //     Whether the child at the specified position is selectable.
        //
        // Parameters:
        //   childPosition:
        //     int
        //
        //   groupPosition:
        //     int
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Child rows cannot be selected as a whole; their two buttons handle their own taps.
            return false;
        }

        public void NavigateToLoginScreen()
        {
            // Context is the hosting Activity, so it can start HomeActivity and finish itself. The
            // stored session values are then blanked the same way as in the summary fragment.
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
