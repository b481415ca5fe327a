/*
 * Shows a member's statement history in an expandable list, with a collapsible panel that filters
 * by a from/to date range. OnResume fetches the full history unless the app is flagged as having
 * gone to background. The search button posts the date range and member id and rebinds the list
 * with a new adapter. Both date fields open a picker targeted at this fragment, and btnClicked
 * tells the shared OnDateSet which field to fill. A null fetch result clears the stored session
 * and starts HomeActivity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Util;
using Android.Support.V4.View;
using Newtonsoft.Json;
using Android.Graphics;

using IxteRel.Models;
using Android.App.Admin;
using IxteRel.Adapter;
using IxteRel.Helper;
using System.Net.Http;
using Android.Support.V4.Widget;
using Android.Graphics.Pdf;
using static IxteRel.DocumentViewerActivity;
using com.refractored;
using Android.Support.Design.Widget;
using System.Windows;

namespace IxteRel.Fragments
{
    /// <summary>
    /// Implements the date-set listener so that pickers targeted at this fragment deliver the
    /// chosen date to OnDateSet.
    /// </summary>
    public class FragmentStatementHistory : Android.Support.V4.App.Fragment, Android.App.DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Replaced on each fetch; a null value means the stored session is cleared.
        /// </summary>
        private List<IxteRel.Models.StatementHistoryModel> m_lstStatementHistory = null;        
        ExpandableListView listView = null;
        StatementHistoryDataAdapter m_StatementHistoryDataAdapter = null;
        /// <summary>
        /// True while the search panel is shown and the list hidden; only ResetSearch changes it.
        /// </summary>
        private bool IsrlStatementSearchOpen = false;
        TextView tvStatementHistorySearch;
        RelativeLayout rlStatementSearch;
        RelativeLayout rlStatementlst;
        View view;        
        TextView etStatementHistoryDateFrom;
        TextView etStatementHistorDateTo;
        Button btnStatementHistorySearch;
        Button btnStatementHistoryClear;
        /// <summary>
        /// Holds "From" or "To", set just before a picker opens and read by OnDateSet.
        /// </summary>
        string btnClicked;
        /// <summary>
        /// Kept so that a tap while a picker is showing does not open a second one.
        /// </summary>
        DatePickerFragment etStatementHistorDateToDateFrag = null;
        DatePickerFragment etStatementHistoryDateFromDateFrag = null;
        /// <summary>
        /// Parsed in OnCreateView; every filtered search reads its InsuredRid entry.
        /// </summary>
        Dictionary<string, string> memberDetails;
        ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);               
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {            
            // Must succeed before a search, because the search indexes
            // memberDetails["InsuredRid"].
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));

            m_lstStatementHistory = new List<IxteRel.Models.StatementHistoryModel>();
            view = inflater.Inflate(Resource.Layout.fragment_statement_history, container, false);

            tvStatementHistorySearch = view.FindViewById<TextView>(Resource.Id.tvStatementHistorySearch);
            tvStatementHistorySearch.Click += TvStatementHistorySearch_Click;
            rlStatementSearch = view.FindViewById<RelativeLayout>(Resource.Id.rlStatementSearch);
            // The panel starts collapsed with the list showing, which matches
            // IsrlStatementSearchOpen = false.
            rlStatementSearch.Visibility = ViewStates.Gone;
            rlStatementlst = view.FindViewById<RelativeLayout>(Resource.Id.rlStatementlst);
            rlStatementlst.Visibility = ViewStates.Visible;

            etStatementHistoryDateFrom = view.FindViewById<TextView>(Resource.Id.etStatementHistoryDateFrom);
            etStatementHistorDateTo = view.FindViewById<TextView>(Resource.Id.etStatementHistorDateTo);
            etStatementHistoryDateFrom.Click += EtStatementHistoryDateFrom_Click;
            etStatementHistorDateTo.Click += EtStatementHistorDateTo_Click;

            btnStatementHistorySearch = view.FindViewById<Button>(Resource.Id.btnStatementHistorySearch);
            btnStatementHistoryClear = view.FindViewById<Button>(Resource.Id.btnStatementHistoryClear);
            btnStatementHistorySearch.Click += BtnStatementHistorySearch_Click;
            btnStatementHistoryClear.Click += BtnStatementHistoryClear_Click;

            listView = view.FindViewById<ExpandableListView>(Resource.Id.statements_listView);
            // Binds an adapter over the empty list so the view has one before OnResume's fetch.
            m_StatementHistoryDataAdapter = new StatementHistoryDataAdapter(this.Activity, m_lstStatementHistory);
            listView.SetAdapter(m_StatementHistoryDataAdapter);

            return view;

        }

        private void BtnStatementHistoryClear_Click(object sender, EventArgs e)
        {
            ClearStatementHistorySearch();
        }

        /// <summary>
        /// Empties both dates; the search sends an empty date as null.
        /// </summary>
        private void ClearStatementHistorySearch()
        {
            etStatementHistorDateTo.Text = string.Empty;
            etStatementHistoryDateFrom.Text = string.Empty;
          
        }

        /// <summary>
        /// Posts the date range and member id, then rebinds the list or reports that no records
        /// were found, and finally toggles the search panel.
        /// </summary>
        private async void BtnStatementHistorySearch_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> Jsoncontent = new Dictionary<string, string>();
            IxteRel.Models.StatementHistoryModel statementHistoryModel = new IxteRel.Models.StatementHistoryModel();


            // The status filter is always sent as null here, under the lowercase key
            // "paymentstatus".
            Jsoncontent.Add("paymentstatus", null);
            // Dates are the MM/dd/yyyy text written by OnDateSet; an empty field is sent as null.
            Jsoncontent.Add("fromPaymentDate", etStatementHistoryDateFrom.Text.Equals(string.Empty) ? null : etStatementHistoryDateFrom.Text);
            Jsoncontent.Add("toPaymentDate", etStatementHistorDateTo.Text.Equals(string.Empty) ? null : etStatementHistorDateTo.Text);
            Jsoncontent.Add("insuredRid", memberDetails["InsuredRid"]);
            Jsoncontent.Add("isError", null);
            Jsoncontent.Add("errorBrief", null);

            var progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);
            m_lstStatementHistory = await statementHistoryModel.GetFilterData("https://view.payments.example/simplicityapi/api/MemberProfile/FilteredStatementHistory", Jsoncontent);
            // The dialog is closed before the result is examined, so every branch below runs after
            // it is gone.
            StopProgress(progressDialog);
            if (m_lstStatementHistory == null)
            {               
                NavigateToLoginScreen();
            }
            else if (m_lstStatementHistory.Count > 0)
            {
                m_StatementHistoryDataAdapter = new StatementHistoryDataAdapter(this.Activity, m_lstStatementHistory);
                listView.SetAdapter(m_StatementHistoryDataAdapter);
                m_StatementHistoryDataAdapter.NotifyDataSetChanged();
            }
            else
            {
                // An empty result leaves the previously bound list on screen and shows "No records
                // found.".
                ShowAlert();
            }
            // Toggles the panel; when it is open, this clears the dates, hides the panel and shows
            // the list.
            ResetSearch();
        }

        private void EtStatementHistorDateTo_Click(object sender, EventArgs e)
        {
            // Tells OnDateSet to fill the To field.
            btnClicked = "To";
            Android.Support.V4.App.FragmentManager fm = this.FragmentManager;
            fm.BeginTransaction();
            // If a picker already exists and is showing, nothing happens; otherwise it is
            // dismissed and replaced by a new one on today's date. If none exists, one is created.
            if (etStatementHistorDateToDateFrag != null)
            {
                Console.WriteLine(etStatementHistorDateToDateFrag.IsVisible);
                Console.WriteLine(etStatementHistorDateToDateFrag.ShowsDialog);

                if (etStatementHistorDateToDateFrag.IsVisible == false)
                {
                    etStatementHistorDateToDateFrag.Dismiss();
                    etStatementHistorDateToDateFrag = new DatePickerFragment(this, DateTime.Now);
                    etStatementHistorDateToDateFrag.SetTargetFragment(this, 0);

                    etStatementHistorDateToDateFrag.Show(fm, "DatePicker");
                    return;
                }
            }
            else
            {
                etStatementHistorDateToDateFrag = new DatePickerFragment(this, DateTime.Now);
                etStatementHistorDateToDateFrag.SetTargetFragment(this, 0);
                etStatementHistorDateToDateFrag.Show(fm, "DatePicker");
            }
        }

        private void EtStatementHistoryDateFrom_Click(object sender, EventArgs e)
        {
            // Tells OnDateSet to fill the From field; the rest of the handler mirrors the To
            // handler.
            btnClicked = "From";
            Android.Support.V4.App.FragmentManager fm = this.FragmentManager;
            fm.BeginTransaction();
            if (etStatementHistoryDateFromDateFrag != null)
            {
                Console.WriteLine(etStatementHistoryDateFromDateFrag.IsVisible);
                Console.WriteLine(etStatementHistoryDateFromDateFrag.ShowsDialog);

                if (etStatementHistoryDateFromDateFrag.IsVisible == false)
                {
                    etStatementHistoryDateFromDateFrag.Dismiss();
                    etStatementHistoryDateFromDateFrag = new DatePickerFragment(this, DateTime.Now);
                    etStatementHistoryDateFromDateFrag.SetTargetFragment(this, 0);

                    etStatementHistoryDateFromDateFrag.Show(fm, "DatePicker");
                    return;
                }
            }
            else
            {
                etStatementHistoryDateFromDateFrag = new DatePickerFragment(this, DateTime.Now);
                etStatementHistoryDateFromDateFrag.SetTargetFragment(this, 0);
                etStatementHistoryDateFromDateFrag.Show(fm, "DatePicker");
            }
        }

        private void TvStatementHistorySearch_Click(object sender, EventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Closing clears both dates and shows the list with the plus icon; opening shows the panel
        /// with the minus icon and hides the list.
        /// </summary>
        private void ResetSearch()
        {
            if (IsrlStatementSearchOpen)
            {
                ClearStatementHistorySearch();
                tvStatementHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.plus, 0);
                rlStatementSearch.Visibility = ViewStates.Gone;
                rlStatementlst.Visibility = ViewStates.Visible;
                IsrlStatementSearchOpen = false;
            }
            else
            {
                IsrlStatementSearchOpen = true;
                tvStatementHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.minus, 0);
                rlStatementSearch.Visibility = ViewStates.Visible;
                rlStatementlst.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Reloads the full history on every resume, which discards any filtered results.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            IxteRel.Models.StatementHistoryModel statementHistoryModel = new IxteRel.Models.StatementHistoryModel();
            // Empties the list object held before the fetch replaces the field.
            m_lstStatementHistory.Clear();          

            // When the shared background flag is set, no dialog is shown and no request is made.
            if (!CustomBaseActivity.m_isAppWentToBg)
            {
                var progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);
                // Sends the raw MemberDetails JSON string from preferences.
                m_lstStatementHistory = await statementHistoryModel.GetData("https://view.payments.example/simplicityapi/api/MemberProfile/statementHistory", prefs.GetString("MemberDetails", string.Empty));
                StopProgress(progressDialog);
                if (m_lstStatementHistory == null)
                {                    
                    NavigateToLoginScreen();
                }
                else if (m_lstStatementHistory.Count > 0)
                {
                    m_StatementHistoryDataAdapter = new StatementHistoryDataAdapter(this.Activity, m_lstStatementHistory);
                    listView.SetAdapter(m_StatementHistoryDataAdapter);
                    m_StatementHistoryDataAdapter.NotifyDataSetChanged();
                }
            }

        }

        /// <summary>
        /// Clears the stored member details, username, password and auth token, sets IsLogout to
        /// "True", starts HomeActivity and finishes the host activity.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            ISharedPreferences prefs = Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this.Activity, typeof(HomeActivity));
            StartActivity(intent);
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

        /// <summary>
        /// Hides and then dismisses the dialog; the argument must not be null.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adds one because the picker's month is zero-based. For example, monthOfYear 11
            // becomes month 12, printed as "12/" followed by the day and year.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // Any value other than "From" fills the To field.
            if (btnClicked.Equals("From"))
            {
                etStatementHistoryDateFrom.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                etStatementHistorDateTo.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Shows a fixed "No records found." dialog whose OK button only closes it.
        /// </summary>
        private void ShowAlert()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            AlertDialog alert = builder.Create();
            alert.SetTitle("Alert!");
            alert.SetMessage("No records found.");
            alert.SetButton("OK", (s, ev) =>
            {
                //operations not required.
            });
            alert.Show();
        }
    }
}
