/*
 * Shows the member's claim history in an expandable list and lets the user filter it through a
 * search panel. OnResume loads the full list each time the fragment resumes, and the search button
 * loads a filtered list. Both replace the list and give the list view a new adapter. The title
 * view toggles between the search panel and the list, and IsrlClaimSearchOpen records which one is
 * showing. The date fields open picker dialogs, and btnClicked tells the OnDateSet callback which
 * field to fill. When either load returns null, NavigateToLoginScreen wipes the stored credentials
 * and starts HomeActivity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using IxteRel.Models;
using IxteRel.Helper;
using Newtonsoft.Json;
using Android.Support.V4.App;

namespace IxteRel.Fragments
{
    /// <summary>
    /// Implements IOnDateSetListener so that OnDateSet can receive the date picked in the
    /// DatePickerFragment instances this fragment creates with itself as the first argument.
    /// </summary>
    public class FragmentClaimHistory : Android.Support.V4.App.Fragment, Android.App.DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Each load replaces this reference instead of filling it. The adapter set in OnCreateView
        /// wraps only the first, empty instance.
        /// </summary>
        List<ClaimHistoryModel> m_lstClaimHistory;
        ExpandableListView listView;
        Adapter.ClaimHistoryDataAdapter m_ClaimHistoryDataAdapter;
        TextView tvClaimHistorySearch;
        View view;
        /// <summary>
        /// True while the search panel is shown and the list is hidden. It starts false, which
        /// matches the visibility set in OnCreateView.
        /// </summary>
        bool IsrlClaimSearchOpen;
        RelativeLayout rlClaimSearch, rlClaimSearchlst;
        EditText etClaimHistoryPatientName, etClaimHistoryProviderName;
        TextView etClaimHistoryPrepaid, etClaimHistoryDOSFrom, etClaimHistoryDOSTo;
        Button btnClaimHistorySearch, btnClaimHistoryClear;

        /// <summary>
        /// Set up when the fragment is constructed, from the application context, so it can be read
        /// before any view exists.
        /// </summary>
        private ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
        /// <summary>
        /// Holds "From" or "To", set just before a picker is shown. OnDateSet treats any other
        /// value, including the initial empty string, as "To".
        /// </summary>
        string btnClicked = string.Empty;
        /// <summary>
        /// One picker per date field is kept, so a repeat tap can check whether that field's dialog
        /// is still on screen.
        /// </summary>
        DatePickerFragment etClaimHistoryDOSToDateFrag, etClaimHistoryDOSFromDateFrag;

        /// <summary>
        /// Parsed from the MemberDetails JSON string in preferences. The search reads its
        /// InsuredRid entry.
        /// </summary>
        Dictionary<string, string> memberDetails;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // Parsed again each time the view is created, so stored member details read here are
            // only as current as the last view creation.
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));
            m_lstClaimHistory = new List<ClaimHistoryModel>();
            view = inflater.Inflate(Resource.Layout.ClaimHistoryPanel, container, false);
            tvClaimHistorySearch = view.FindViewById<TextView>(Resource.Id.tvClaimHistorySearch);
            rlClaimSearch = view.FindViewById<RelativeLayout>(Resource.Id.rlClaimSearch);
            // The panel starts hidden and the list visible, which is the state ResetSearch treats
            // as closed.
            rlClaimSearch.Visibility = ViewStates.Gone;
            rlClaimSearchlst = view.FindViewById<RelativeLayout>(Resource.Id.rlClaimSearchlst);
            rlClaimSearchlst.Visibility = ViewStates.Visible;
            etClaimHistoryPatientName = view.FindViewById<EditText>(Resource.Id.etClaimHistoryPatientName);
            etClaimHistoryProviderName = view.FindViewById<EditText>(Resource.Id.etClaimHistoryProviderName);
            etClaimHistoryPrepaid = view.FindViewById<TextView>(Resource.Id.etClaimHistoryPrepaid);
            etClaimHistoryDOSFrom = view.FindViewById<TextView>(Resource.Id.etClaimHistoryDOSFrom);
            etClaimHistoryDOSTo = view.FindViewById<TextView>(Resource.Id.etClaimHistoryDOSTo);
            etClaimHistoryDOSFrom.Click += etClaimHistoryDOSFrom_Click;
            etClaimHistoryDOSTo.Click += etClaimHistoryDOSTo_Click;
            btnClaimHistorySearch = view.FindViewById<Button>(Resource.Id.btnClaimHistorySearch);
            btnClaimHistoryClear = view.FindViewById<Button>(Resource.Id.btnClaimHistoryClear);
            btnClaimHistorySearch.Click += btnClaimHistorySearch_Click;
            btnClaimHistoryClear.Click += btnClaimHistoryClear_Click;
            etClaimHistoryPrepaid.Click += etClaimHistoryPrepaid_Click;
            listView = view.FindViewById<ExpandableListView>(Resource.Id.lvClaimHistory);
            // The list view gets an adapter over the empty list at once, so it has one before
            // OnResume's request completes.
            listView.SetAdapter(new Adapter.ClaimHistoryDataAdapter(Activity, m_lstClaimHistory));
            tvClaimHistorySearch.Click += tvClaimHistorySearch_Click;
            return view;
        }

        /// <summary>
        /// The popup gets two items, "Yes" and "No", and then also inflates the example_popup menu
        /// resource, whose items appear alongside them. The chosen item's title is written into the
        /// field, and the search sends that text as one of its payload values.
        /// </summary>
        private void etClaimHistoryPrepaid_Click(object sender, EventArgs e)
        {
            PopupMenu popupMenu = new PopupMenu(Activity, etClaimHistoryPrepaid);
            popupMenu.Menu.Add(0, 0, 0, "Yes");
            popupMenu.Menu.Add(0, 1, 0, "No");
            popupMenu.Inflate(Resource.Menu.example_popup);
            popupMenu.MenuItemClick += (s1, arg1) =>
            {
                System.Console.WriteLine("{0} selected", arg1.Item.TitleFormatted);
                etClaimHistoryPrepaid.Text = arg1.Item.TitleFormatted.ToString();
            };
            popupMenu.DismissEvent += (s2, arg2) =>
            {
                System.Console.WriteLine("menu dismissed");
            };
            popupMenu.Show();
        }

        /// <summary>
        /// Sets btnClicked before showing anything, so the later OnDateSet call writes to the To
        /// field.
        /// </summary>
        private void etClaimHistoryDOSTo_Click(object sender, EventArgs e)
        {
            Android.Support.V4.App.FragmentManager fm = FragmentManager;
            fm.BeginTransaction();
            btnClicked = "To";

            if (etClaimHistoryDOSToDateFrag != null)
            {
                System.Console.WriteLine(etClaimHistoryDOSToDateFrag.IsVisible);
                System.Console.WriteLine(etClaimHistoryDOSToDateFrag.ShowsDialog);

                // A visible picker is left alone, so a repeat tap does not stack a second dialog.
                // A hidden one is dismissed and replaced by a new picker that opens at the current
                // date.
                if (!etClaimHistoryDOSToDateFrag.IsVisible)
                {
                    etClaimHistoryDOSToDateFrag.Dismiss();
                    etClaimHistoryDOSToDateFrag = null;

                    etClaimHistoryDOSToDateFrag = new IxteRel.Helper.DatePickerFragment(this, DateTime.Now);
                    // Makes this fragment the picker's target fragment, with request code 0.
                    etClaimHistoryDOSToDateFrag.SetTargetFragment(this, 0);
                    etClaimHistoryDOSToDateFrag.Show(fm, "DatePicker");
                }
            }
            else
            {
                etClaimHistoryDOSToDateFrag = new IxteRel.Helper.DatePickerFragment(this, DateTime.Now);
                etClaimHistoryDOSToDateFrag.SetTargetFragment(this, 0);
                etClaimHistoryDOSToDateFrag.Show(fm, "DatePicker");
            }
        }

        /// <summary>
        /// Mirrors the To handler for the From field. Both pickers are shown under the same
        /// "DatePicker" tag.
        /// </summary>
        private void etClaimHistoryDOSFrom_Click(object sender, EventArgs e)
        {
            btnClicked = "From";
            Android.Support.V4.App.FragmentManager fm = FragmentManager;
            fm.BeginTransaction();
            if (etClaimHistoryDOSFromDateFrag != null)
            {
                System.Console.WriteLine(etClaimHistoryDOSFromDateFrag.IsVisible);
                System.Console.WriteLine(etClaimHistoryDOSFromDateFrag.ShowsDialog);

                if (!etClaimHistoryDOSFromDateFrag.IsVisible)
                {
                    etClaimHistoryDOSFromDateFrag.Dismiss();
                    etClaimHistoryDOSFromDateFrag = null;

                    etClaimHistoryDOSFromDateFrag = new IxteRel.Helper.DatePickerFragment(this, DateTime.Now);
                    etClaimHistoryDOSFromDateFrag.SetTargetFragment(this, 0);
                    etClaimHistoryDOSFromDateFrag.Show(fm, "DatePicker");
                }
            }
            else
            {
                etClaimHistoryDOSFromDateFrag = new IxteRel.Helper.DatePickerFragment(this, DateTime.Now);
                etClaimHistoryDOSFromDateFrag.SetTargetFragment(this, 0);
                etClaimHistoryDOSFromDateFrag.Show(fm, "DatePicker");
            }


        }

        private void btnClaimHistoryClear_Click(object sender, EventArgs e)
        {
            ClearClaimHistorySearch();
        }

        /// <summary>
        /// Empties all five filter fields. Both the clear button and the closing of the search
        /// panel call this.
        /// </summary>
        private void ClearClaimHistorySearch()
        {
            etClaimHistoryPatientName.Text = string.Empty;
            etClaimHistoryProviderName.Text = string.Empty;
            etClaimHistoryPrepaid.Text = string.Empty;
            etClaimHistoryDOSFrom.Text = string.Empty;
            etClaimHistoryDOSTo.Text = string.Empty;
        }

        private void tvClaimHistorySearch_Click(object sender, EventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Toggles the search panel. Closing it clears the filters, restores the search icon and
        /// shows the list again. Opening it sets the flag, shows the close icon and hides the list.
        /// </summary>
        private void ResetSearch()
        {
            if (IsrlClaimSearchOpen)
            {
                ClearClaimHistorySearch();
                tvClaimHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0,
                                                                             0,
                                                                             Resource.Drawable.ic_action_action_search,
                                                                             0);
                rlClaimSearch.Visibility = ViewStates.Gone;
                rlClaimSearchlst.Visibility = ViewStates.Visible;

                IsrlClaimSearchOpen = false;
            }
            else
            {
                IsrlClaimSearchOpen = true;

                tvClaimHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0,
                                                                             0,
                                                                             Resource.Drawable.ic_action_action_close,
                                                                             0);
                rlClaimSearch.Visibility = ViewStates.Visible;
                rlClaimSearchlst.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Builds the filter request from the panel. An empty field is sent as null rather than as
        /// an empty string. For example, patient name "A" with every other field blank sends
        /// patientName "A", the other filter keys null, and the member's insuredRid.
        /// </summary>
        private async void btnClaimHistorySearch_Click(object sender, EventArgs e)
        {
            ProgressDialog progressDialog = null;
            try
            {
                Dictionary<string, string> payload = new Dictionary<string, string>();
                ClaimHistoryModel claim = new ClaimHistoryModel();
                // The payment status, dispute status and error entries are always sent as null.
                payload.Add("paymentstatus", null);
                payload.Add("disputestatus", null);
                payload.Add("inSimplicityNetwork", etClaimHistoryPrepaid.Text.Equals(string.Empty) ? null : etClaimHistoryPrepaid.Text);
                payload.Add("patientName", etClaimHistoryPatientName.Text.Equals(string.Empty) ? null : etClaimHistoryPatientName.Text);
                payload.Add("providerName", etClaimHistoryProviderName.Text.Equals(string.Empty) ? null : etClaimHistoryProviderName.Text);
                payload.Add("fromStartServiceDate", etClaimHistoryDOSFrom.Text.Equals(string.Empty) ? null : etClaimHistoryDOSFrom.Text);
                payload.Add("tostartservice", etClaimHistoryDOSTo.Text.Equals(string.Empty) ? null : etClaimHistoryDOSTo.Text);
                // This throws KeyNotFoundException if the stored member details have no InsuredRid
                // entry. The catch below shows the error alert instead.
                payload.Add("insuredRid", memberDetails["InsuredRid"]);
                payload.Add("isError", null);
                payload.Add("errorBrief", null);

                // The dialog is assigned only here. A failure before this point, such as the key
                // lookup above, leaves it null, which is why the catch uses ?. to dismiss it.
                progressDialog = ProgressDialog.Show(this.view.Context, "Please wait...", "Fetching Data", true);
                m_lstClaimHistory = await claim.GetFilterData("https://view.payments.example/simplicityapi/api/MemberProfile/FilteredclaimHistory", payload);
                // A null result clears the stored session and leaves the fragment. An empty list
                // only shows the alert and keeps whatever adapter and rows were shown before.
                if (m_lstClaimHistory == null)
                {
                    NavigateToLoginScreen();
                }
                else
                {
                    if (m_lstClaimHistory.Count > 0)
                    {
                        // A new adapter is needed because m_lstClaimHistory now refers to the
                        // returned list, not to the list the old adapter wraps.
                        m_ClaimHistoryDataAdapter = new Adapter.ClaimHistoryDataAdapter(Activity, m_lstClaimHistory);

                        listView.SetAdapter(m_ClaimHistoryDataAdapter);
                        m_ClaimHistoryDataAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        ShowAlert("Alert!", "No records found.");
                    }
                }


                // Runs after both null and non-null results. With the panel open, this clears the
                // filters and switches back to the list.
                ResetSearch();
                StopProgress(progressDialog);
            }
            catch (Exception ex)
            {
                progressDialog?.Dismiss();
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }

        }

        /// <summary>
        /// Hides the dialog and then dismisses it. It is called only on paths where the dialog was
        /// created.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        /// <summary>
        /// Empties the list the current adapter wraps before showing progress. When
        /// CustomBaseActivity.m_isAppWentToBg is set, no request is made and the list stays empty.
        /// </summary>
        public async override void OnResume()
        {
            base.OnResume();
            ClaimHistoryModel claim = new ClaimHistoryModel();
            m_lstClaimHistory.Clear();
            var progressDialog = ProgressDialog.Show(this.view.Context, "Please wait...", "Fetching Data", true);
            if (!CustomBaseActivity.m_isAppWentToBg)
            {
                // Sends the raw MemberDetails JSON string from preferences, not the parsed
                // memberDetails dictionary.
                m_lstClaimHistory = await claim.GetData("https://view.payments.example/simplicityapi/api/MemberProfile/ClaimHistory", prefs.GetString("MemberDetails", string.Empty));
                if (m_lstClaimHistory == null)
                {
                    NavigateToLoginScreen();
                }
                else {
                    // A non-empty result gets a fresh adapter, as in the search. An empty one
                    // leaves the adapter over the list cleared above, and no alert is shown.
                    if (m_lstClaimHistory.Count > 0)
                    {
                        m_ClaimHistoryDataAdapter = new Adapter.ClaimHistoryDataAdapter(Activity, m_lstClaimHistory);
                        listView.SetAdapter(m_ClaimHistoryDataAdapter);
                        m_ClaimHistoryDataAdapter.NotifyDataSetChanged();

                    }
                }
            }
            StopProgress(progressDialog);
        }

        private void ShowAlert(string title, string message)
        {
            // Builds a one-button dialog. The OK handler is empty, so the button only closes it.
            Android.App.AlertDialog alert = new Android.App.AlertDialog.Builder(Activity).Create();
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetButton("OK", (s, ev) =>
            {
            });
            alert.Show();
        }

        /// <summary>
        /// Called with the date the user picked. The btnClicked value set by the last date-field
        /// tap chooses which field receives it.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // DatePicker months are zero-based, so monthOfYear 0 becomes month 1 and 11 becomes
            // 12.
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);

            // The invariant culture keeps the MM/dd/yyyy output, such as "01/05/…", with slash
            // separators whatever the device locale. The search sends this text unchanged.
            if (btnClicked.Equals("From"))
                etClaimHistoryDOSFrom.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            else
                etClaimHistoryDOSTo.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Starts HomeActivity and finishes the host activity, then wipes the stored member
        /// details, username, password and auth token and marks the app as logged out.
        /// </summary>
        public void NavigateToLoginScreen()
        {
            // This local prefs hides the field but opens the same "User_Info" file in private
            // mode.
            ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
            Intent intent = new Intent(this.Activity, typeof(HomeActivity));
            StartActivity(intent);
            // Finish does not stop this method, so the preference edits below still run after the
            // activity is told to close.
            Activity.Finish();

            ISharedPreferencesEditor prefsEditor = prefs.Edit();
            prefsEditor.PutString("IsAppInBackground", "False");
            prefsEditor.PutString("MemberDetails", string.Empty);
            prefsEditor.PutString("Username", string.Empty);
            prefsEditor.PutString("Password", string.Empty);
            prefsEditor.PutString("IsLogout", "True");
            prefsEditor.PutString("AuthToken", string.Empty);
            // Apply saves the edits in the background without blocking the UI thread.
            prefsEditor.Apply();
        }
    }
}
