/*
 * Drives an expandable list of saved payment cards, with one header per card and one detail row
 * under it holding mark-default, delete and edit buttons. Expanding a group collapses the one
 * expanded before it and records its index in CurrentGroupPosition, which the buttons read to pick
 * their card. Mark-default and delete each check local rules, post a form behind a progress
 * dialog, and report through one shared alert dialog. While that alert is showing, any further
 * request is ignored. An OK after success finishes the activity, and an Unauthorized reply sends
 * the host activity to login.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using IxteRel.Helper;
using IxteRel.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;


namespace IxteRel
{
    public class CardListDataAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Host activity, used to inflate rows, find the list view, show dialogs, start the edit
        /// screen and finish after success; NavigateToLoginScreen casts it to CardListActivity, so
        /// it must be one.
        /// </summary>
        readonly Activity Context;
        /// <summary>
        /// Requests read the keys InsuredRid, emailaddress, FirstName and userName from here; a
        /// missing key throws KeyNotFoundException while the form is being built.
        /// </summary>
        protected Dictionary<string, string> MemberDetails;

        bool isViewAlreadyExpanded = false;


        /// <summary>
        /// The most recent alert; while it is showing, DeleteCard and SaveDefaultCard return at
        /// once, so a repeated tap cannot start a second request.
        /// </summary>
        AlertDialog customAlertDialog;
        /// <summary>
        /// The parsed reply of the last request, a flat string-to-string map.
        /// </summary>
        Dictionary<string, string> apiResponse;
        /// <summary>
        /// -1 means no group has been expanded yet, so the first expansion has nothing to collapse.
        /// </summary>
        int lastExpandedPosition = -1;
        /// <summary>
        /// Buttons read this index instead of a captured groupPosition, because their handlers are
        /// bound once per inflated row and the row is reused for whichever card is expanded.
        /// </summary>
        int CurrentGroupPosition;
        public CardListDataAdapter(Activity newContext, List<CreditCard> newList, Dictionary<string, string> memberDetails)
        {
            Context = newContext;
            DataList = newList;
            MemberDetails = memberDetails;
        }
        protected List<CreditCard> DataList { get; set; }
        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                // A new header row is inflated only when the list offers no recycled view; every
                // field below is reset either way, so a reused row never keeps another card's
                // state.
                view = Context.LayoutInflater.Inflate(Resource.Layout.CardListHeaderRow, null);
            }

            view.FindViewById<TextView>(Resource.Id.BankName).Text = DataList[groupPosition].Description;
            var imageView = view.FindViewById<ImageView>(Resource.Id.badgeImage);
            // The arrow follows the expanded flag that the list passes in for this group: up when
            // open, down when closed.
            if(isExpanded){
                imageView.SetImageResource(Resource.Drawable.ic_arrow_up);
                isViewAlreadyExpanded = true;
            }
            else
            {
                isViewAlreadyExpanded = false;
                imageView.SetImageResource(Resource.Drawable.ic_arrow_down);
            }
            var defaultImage =  view.FindViewById<ImageView>(Resource.Id.defaultTick);
            // Only the default card shows the tick; Gone rather than Invisible releases its space
            // on the other rows.
            if(DataList[groupPosition].DefaultCard){
                defaultImage.Visibility = ViewStates.Visible;
            }
            else
            {
                defaultImage.Visibility = ViewStates.Gone;
            }
            return view;
        }
        /// <summary>
        /// The button handlers are added only to a newly inflated child view, so a recycled one
        /// keeps one each; they act on the expanded card, the only one whose row is shown.
        /// </summary>
        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = Context.LayoutInflater.Inflate(Resource.Layout.CardListChildRow, null);
            }
			
            // The text fields are refilled on every call, recycled or not, because the one row is
            // reused for whichever card is expanded.
            view.FindViewById<TextView>(Resource.Id.maskedAccntNum).Text = DataList[groupPosition].cardNumber;
            view.FindViewById<TextView>(Resource.Id.expDate).Text = DataList[groupPosition].ExpirationDate;
            view.FindViewById<TextView>(Resource.Id.nameOnAcc).Text = DataList[groupPosition].Name;
            view.FindViewById<TextView>(Resource.Id.addr1).Text = DataList[groupPosition].Address1;
            if (convertView == null)
            {
                view.FindViewById<Button>(Resource.Id.btnMark).Click += (sender , e) =>{
                    SaveDefaultCard(CurrentGroupPosition);
                };
                view.FindViewById<Button>(Resource.Id.btnDelete).Click += (sender, e) =>{
                    DeleteCard(CurrentGroupPosition);
                };
                view.FindViewById<Button>(Resource.Id.btnEdit).Click += (sender, e) =>
                {
                    // The edit screen receives the whole card list serialized as JSON under
                    // CardDetails, and the chosen card's InsuredPaymentSettingRID, also
                    // JSON-serialized, under EditCardRID.
                    var editIntent = new Intent(Context, typeof(AddNewCard));
                    editIntent.PutExtra("CardDetails",JsonConvert.SerializeObject(DataList));
                    editIntent.PutExtra("EditCardRID",JsonConvert.SerializeObject(DataList[CurrentGroupPosition].InsuredPaymentSettingRID));

                    Context.StartActivity(editIntent);
                };
            }
            return view;
        }
        /// <summary>
        /// The checks run in order: an open alert ends the call silently, the default card is
        /// refused, and a card whose Automate equals "True" exactly (case-sensitive) is refused.
        /// Only then is the delete posted. As an async void method, its caller cannot await it or
        /// catch what it throws.
        /// </summary>
        public async void DeleteCard(int groupPosition)
        {
            CreditCard card = DataList[groupPosition];
            if (customAlertDialog != null && customAlertDialog.IsShowing)
                return;
            else if (Convert.ToBoolean(card.DefaultCard))
            {
                ShowAlert("Sorry !", "Please set other card as default and proceed with delete.", false);
            }
            else if (card.Automate.Equals("True"))
            {
                ShowAlert("Error !", "Cannot delete a Payment method which is enrolled for Automatic Payment.", false);
            }
            else
            {
                // The form repeats the card's fields; several keys are sent as null, and
                // DefaultCard is always the string "True".
                var formContent = new Dictionary<string, string>();
               
                formContent.Add("AccountNumber", null);
                formContent.Add("BankName", card.BankName);
                formContent.Add("InsuredRid", MemberDetails["InsuredRid"]);
                formContent.Add("NameOnAccount", null);
                formContent.Add("RoutingNumber", card.RoutingNumber);
                formContent.Add("Description", card.Description);
                formContent.Add("DefaultCard", Convert.ToString(true));
                formContent.Add("PaymentMethod", card.PaymentMethod);
                formContent.Add("Automate", null);
                formContent.Add("PayFull", null);
                formContent.Add("Amount", null);
                formContent.Add("PaymentType", null);
                formContent.Add("InsuredPaymentSettingRID", Convert.ToString(card.InsuredPaymentSettingRID));
                formContent.Add("SecuredReferenceID", Convert.ToString(card.SecuredReferenceID));
                formContent.Add("Address1", card.Address1);
                formContent.Add("Address2", card.Address2);
                formContent.Add("Address3", card.Address3);
                formContent.Add("City", card.City);
                formContent.Add("State", card.State);
                formContent.Add("Zip", card.ZIP);
                formContent.Add("ExpirationDate", card.ExpirationDate);
                formContent.Add("emailAddress", MemberDetails["emailaddress"]);
                formContent.Add("FirstName", MemberDetails["FirstName"]);
                formContent.Add("ModifiedBy", MemberDetails["userName"]);
                formContent.Add("ModifiedDate", card.ModifiedDate);

                // The indeterminate progress dialog is closed in each of the three status branches
                // below before any alert or navigation.
                ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);

                var httpResponse = await ServicePostDetails.ServiceSecurePostAPIData(formContent, "https://payments.example/simplicityapi/api/MemberAccountSettings/MemberDeleteCard");


                string jsonString = string.Empty;
                // Any status other than OK and Unauthorized closes the progress dialog and shows
                // the network error.
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Result blocks until the body has been read.
                    jsonString = httpResponse.Content.ReadAsStringAsync().Result;
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                    StopProgress(progressDialog);
                    // A body of JSON null leaves apiResponse null, and then only the progress
                    // dialog closes and nothing is shown; a reply without a Success key throws
                    // here.
                    if (apiResponse != null)
                    {
                        if (apiResponse["Success"].Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            // Passing true makes the OK button finish the activity, so the user
                            // leaves this screen after a successful change.
                            ShowAlert("Success !", "Data Updated !", true);
                        }
                        else
                        {
                            ShowAlert("Error !", "Unable to save your settings", false);
                        }
                    }
                }
                else if(httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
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
        }
        /// <summary>
        /// Like DeleteCard, this ignores the request while an alert is open and refuses a card that
        /// is already default. Otherwise it posts a smaller form and handles OK, Unauthorized and
        /// any other status the same way.
        /// </summary>
        public async void SaveDefaultCard(int groupPosition)
        {
            var card = DataList[groupPosition];
            if (customAlertDialog != null && customAlertDialog.IsShowing)
            {
                return;
            }
            else if(Convert.ToBoolean(card.DefaultCard))
            {
                ShowAlert("", "This card is already default", false);
            }
            else
            {
                var formContent = new Dictionary<string, string>();
                // The SecuredReferenceID key is filled from the card's InsuredPaymentSettingRID,
                // and PaymentMethod is the fixed text "Card Payment".
                formContent.Add("SecuredReferenceID", Convert.ToString(DataList[groupPosition].InsuredPaymentSettingRID));
                formContent.Add("InsuredRID", MemberDetails["InsuredRid"]);
                formContent.Add("PaymentMethod", "Card Payment");
                formContent.Add("FirstName", MemberDetails["FirstName"]);
                formContent.Add("emailaddress", MemberDetails["emailaddress"]);
                ProgressDialog progressDialog = ProgressDialog.Show(Context, "Please wait...", "Fetching Data", true);

                var httpResponse = await ServicePostDetails.ServiceSecurePostAPIData(formContent, "https://payments.example/simplicityapi/api/MemberAccountSettings/UpdateDefaultCard");
                string jsonString = string.Empty;
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jsonString = httpResponse.Content.ReadAsStringAsync().Result;
                    apiResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                    StopProgress(progressDialog);
                    if (apiResponse != null)
                    {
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
                else if(httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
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
        }
        public void setIndicatorBoundsRelative(int start, int end)
        {
        }
        /// <summary>
        /// Only one group stays open. For example, expanding 2 and then 5 collapses 2 and sets both
        /// fields to 5. Collapsing a group does not reset lastExpandedPosition, so reopening that
        /// same group collapses nothing.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            ExpandableListView elv = Context.FindViewById<ExpandableListView>(Resource.Id.cardExpListView);
            if (lastExpandedPosition != -1
                && groupPosition != lastExpandedPosition)
            {
                elv.CollapseGroup(lastExpandedPosition);
            }

            lastExpandedPosition = groupPosition;
            CurrentGroupPosition = groupPosition;
        }
        /// <summary>
        /// Each card has exactly one detail row.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        public override int GroupCount
        {
            get
            {
                // A null list is treated as empty, with zero groups.
                if (DataList == null)
                    return 0;
                else
                {
                    return DataList.Count;
                }
            }
        }
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }
         /// <summary>
         /// The new dialog replaces customAlertDialog, so it becomes the one that blocks further
         /// requests. It can only be closed through its OK button, which finishes the activity when
         /// IsOperationDone is true.
         /// </summary>
         private void ShowAlert(string title, string alertMsg, bool IsOperationDone)
        {
            try {
                var builder = new AlertDialog.Builder(Context);
                customAlertDialog = builder.Create();
                customAlertDialog.SetTitle(title);
                customAlertDialog.SetMessage(alertMsg);
                customAlertDialog.SetCanceledOnTouchOutside(false);
                customAlertDialog.SetButton("OK", (s, ev) =>
                {
                   if(IsOperationDone)
                   {
                       Context.Finish();
                   }
                });
                customAlertDialog.Show();
            } catch (Exception)
            {
                // Showing failed (the screen is finishing or its window is gone): there is nothing left to show it on.
            }

        }
        /// <summary>
        /// The child and group views read DataList directly, so no backing object is returned here.
        /// </summary>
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

        /// <summary>
        /// Group and child ids are simply their positions.
        /// </summary>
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
            get { return true; }
        }

        public void NavigateToLoginScreen()
        {
            ((CardListActivity)Context).NavigateToLoginScreen();
        }
    }
}
