/*
 * Shows a member's payment history in an expandable list, with a collapsible search panel that
 * filters by status, method and a from/to date range, and can request a PDF of the filtered
 * payments. OnResume loads the full history from the server each time the fragment resumes, unless
 * the app is flagged as having gone to background. The search button posts the filter fields and
 * rebinds the list with a new adapter. Both date fields open a picker targeted at this fragment,
 * and btnClicked tells the shared OnDateSet which field to fill. A null result from either fetch
 * clears the stored session and starts HomeActivity through NavigateToLoginScreen.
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
using IxteRel.Adapter;
using Android.App.Admin;
using IxteRel.Helper;
using System.Net.Http;
using Android.Graphics.Pdf;
using static IxteRel.DocumentViewerActivity;
using com.refractored;
using Android.Support.Design.Widget;
using System.Windows;
using Android.Support.V4.Widget;

namespace IxteRel.Fragments
{
    /// <summary>
    /// Implements the date-set listener so that pickers targeted at this fragment deliver the
    /// chosen date to OnDateSet.
    /// </summary>
    class FragmentPaymentHistory : Android.Support.V4.App.Fragment, Android.App.DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Holds the current results; OnResume and the search replace it with the fetched list,
        /// which is null when the fetch signals that the session should end.
        /// </summary>
        private List<IxteRel.Models.PaymentHistoryModel> m_lstPaymentHistory = null;                
        ExpandableListView listView = null;
        PaymentHistoryDataAdapter m_PaymentHistoryDataAdapter = null;
        /// <summary>
        /// True while the search panel is shown and the list hidden; only ResetSearch changes it.
        /// </summary>
        private bool IsrlPaymentSearchOpen = false;
        TextView tvPaymentHistorySearch;
        RelativeLayout rlPaymentSearch;
        RelativeLayout rlPaymentlst;
        View view;
        TextView etPaymentHistoryPaymentStatus;
        TextView etPaymentHistoryPaymentMethod;
        TextView etPaymentHistoryDateFrom;
        TextView etPaymentHistorDateTo;
        Button btnPaymentHistorySearch;
        Button btnPaymentHistoryClear;
        Button buttonViewPDF;
        /// <summary>
        /// Holds "From" or "To", set by the date field click handlers just before a picker opens,
        /// so OnDateSet knows which field receives the chosen date.
        /// </summary>
        string btnClicked;
        /// <summary>
        /// The member record parsed from the MemberDetails preference JSON in OnCreateView; its
        /// InsuredRid entry is sent with every search and PDF request.
        /// </summary>
        Dictionary<string, string> memberDetails;        
        /// <summary>
        /// This is the same "User_Info" store that NavigateToLoginScreen clears. It is read through
        /// the application context at field initialization, so it exists before OnCreateView runs.
        /// </summary>
        ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences("User_Info", FileCreationMode.Private);
        /// <summary>
        /// Kept so that a tap while a picker is showing does not open a second one.
        /// </summary>
        DatePickerFragment etPaymentHistorDateToDateFrag = null;
        DatePickerFragment etPaymentHistoryDateFromDateFrag = null;                
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {      
            
            // Must run before any search or PDF click, because those index
            // memberDetails["InsuredRid"].
            memberDetails = JsonConvert.DeserializeObject<Dictionary<string, string>>(prefs.GetString("MemberDetails", string.Empty));
            m_lstPaymentHistory = new List<IxteRel.Models.PaymentHistoryModel>();
              
            view = inflater.Inflate(Resource.Layout.fragment_payment_history, container, false);

            tvPaymentHistorySearch = view.FindViewById<TextView>(Resource.Id.tvPaymentHistorySearch);
            tvPaymentHistorySearch.Click += TvPaymentHistorySearch_Click;            
            rlPaymentSearch = view.FindViewById<RelativeLayout>(Resource.Id.rlPaymentSearch);
            // The panel starts collapsed with the list showing, which matches
            // IsrlPaymentSearchOpen = false.
            rlPaymentSearch.Visibility = ViewStates.Gone;
            rlPaymentlst = view.FindViewById<RelativeLayout>(Resource.Id.rlPaymentlst);
            rlPaymentlst.Visibility = ViewStates.Visible;

            etPaymentHistoryPaymentStatus = view.FindViewById<TextView>(Resource.Id.etPaymentHistoryPaymentStatus);
            etPaymentHistoryPaymentMethod = view.FindViewById<TextView>(Resource.Id.etPaymentHistoryPaymentMethod);

            etPaymentHistoryDateFrom = view.FindViewById<TextView>(Resource.Id.etPaymentHistoryDateFrom);
            etPaymentHistorDateTo = view.FindViewById<TextView>(Resource.Id.etPaymentHistorDateTo);
            etPaymentHistoryDateFrom.Click += EtPaymentHistoryDateFrom_Click;
            etPaymentHistorDateTo.Click += EtPaymentHistorDateTo_Click;
            etPaymentHistoryPaymentStatus.Click += EtPaymentHistoryPaymentStatus_Click; ;
            etPaymentHistoryPaymentMethod.Click += EtPaymentHistoryPaymentMethod_Click; ;

            btnPaymentHistorySearch = view.FindViewById<Button>(Resource.Id.btnPaymentHistorySearch);
            btnPaymentHistoryClear = view.FindViewById<Button>(Resource.Id.btnPaymentHistoryClear);
            buttonViewPDF = view.FindViewById<Button>(Resource.Id.buttonViewPDF);
            btnPaymentHistorySearch.Click += BtnPaymentHistorySearch_Click;
            btnPaymentHistoryClear.Click += BtnPaymentHistoryClear_Click;
            buttonViewPDF.Click += ButtonViewPDF_Click;

            listView = view.FindViewById<ExpandableListView>(Resource.Id.payments_listView);
            // Binds an adapter over the empty list so the view has one before OnResume's fetch;
            // this local adapter is not stored in m_PaymentHistoryDataAdapter.
            PaymentHistoryDataAdapter paymentHistoryDataAdapter = new PaymentHistoryDataAdapter(this.Activity, m_lstPaymentHistory);
            listView.SetAdapter(paymentHistoryDataAdapter);
         
            return view;

        }

        private void EtPaymentHistoryPaymentMethod_Click(object sender, EventArgs e)
        {
            // Anchors the popup to the method field and writes the picked item's title back into
            // it; these titles are sent to the server unchanged.
            PopupMenu popupMenu = new PopupMenu(this.Activity, etPaymentHistoryPaymentMethod);
            popupMenu.Menu.Add(0, 0, 0, "Card Payment");
            popupMenu.Menu.Add(0, 1, 0, "Check Payment");

            // Inflating main_menu adds that resource's items after the two added above, and
            // picking one of those also sets the field to its title.
            popupMenu.Inflate(Resource.Menu.main_menu);
            popupMenu.MenuItemClick += (s1, arg1) =>
            {
                etPaymentHistoryPaymentMethod.Text = arg1.Item.TitleFormatted.ToString();                
            };

            popupMenu.DismissEvent += (s2, arg2) =>
            {
                Console.WriteLine("menu dismissed");
            };

            popupMenu.Show();            
        }

        private void EtPaymentHistoryPaymentStatus_Click(object sender, EventArgs e)
        {
            PopupMenu popupMenu = new PopupMenu(this.Activity, etPaymentHistoryPaymentStatus);          
            // Only "Declined Payment" is renamed before sending, to "Declined"; "Paid" and
            // "Pending" are sent as shown.
            popupMenu.Menu.Add(0, 0, 0, "Paid");
            popupMenu.Menu.Add(0, 1, 0, "Declined Payment");
            popupMenu.Menu.Add(0, 1, 0, "Pending");

            popupMenu.Inflate(Resource.Menu.main_menu);
            popupMenu.MenuItemClick += (s1, arg1) =>
            {
                etPaymentHistoryPaymentStatus.Text = arg1.Item.TitleFormatted.ToString();               
            };

            popupMenu.DismissEvent += (s2, arg2) =>
            {
                Console.WriteLine("menu dismissed");
            };

            popupMenu.Show();           

        }

        private void EtPaymentHistorDateTo_Click(object sender, EventArgs e)
        {
            Android.Support.V4.App.FragmentManager fm = this.FragmentManager;
            fm.BeginTransaction();
            // Tells OnDateSet to fill the To field.
            btnClicked = "To";
            // If a picker already exists and is showing, nothing happens. If it exists but is not
            // showing, it is dismissed and replaced by a new picker on today's date. If none
            // exists, a new one is created.
            if (etPaymentHistorDateToDateFrag != null)
            {
                Console.WriteLine(etPaymentHistorDateToDateFrag.IsVisible);
                Console.WriteLine(etPaymentHistorDateToDateFrag.ShowsDialog);

                if (etPaymentHistorDateToDateFrag.IsVisible == false)
                {
                    etPaymentHistorDateToDateFrag.Dismiss();
                    etPaymentHistorDateToDateFrag = new DatePickerFragment(this, DateTime.Now);
                    // Targets this fragment so the picker's result is routed back here.
                    etPaymentHistorDateToDateFrag.SetTargetFragment(this, 0);

                    etPaymentHistorDateToDateFrag.Show(fm, "DatePicker");
                    return;
                }
            }
            else         
            {
                etPaymentHistorDateToDateFrag = new DatePickerFragment(this, DateTime.Now);
                etPaymentHistorDateToDateFrag.SetTargetFragment(this, 0);
                etPaymentHistorDateToDateFrag.Show(fm, "DatePicker");
            }
        }

        private void EtPaymentHistoryDateFrom_Click(object sender, EventArgs e)
        {
            // Tells OnDateSet to fill the From field; the rest of the handler mirrors the To
            // handler.
            btnClicked = "From";
            Android.Support.V4.App.FragmentManager fm = this.FragmentManager;
            fm.BeginTransaction();
            if (etPaymentHistoryDateFromDateFrag != null)
            {
                Console.WriteLine(etPaymentHistoryDateFromDateFrag.IsVisible);
                Console.WriteLine(etPaymentHistoryDateFromDateFrag.ShowsDialog);

                if (etPaymentHistoryDateFromDateFrag.IsVisible == false)
                {
                    etPaymentHistoryDateFromDateFrag.Dismiss();
                    etPaymentHistoryDateFromDateFrag = new DatePickerFragment(this, DateTime.Now);
                    etPaymentHistoryDateFromDateFrag.SetTargetFragment(this, 0);

                    etPaymentHistoryDateFromDateFrag.Show(fm, "DatePicker");
                    return;
                }
            }
            else
            {
                etPaymentHistoryDateFromDateFrag = new DatePickerFragment(this, DateTime.Now);
                etPaymentHistoryDateFromDateFrag.SetTargetFragment(this, 0);
                etPaymentHistoryDateFromDateFrag.Show(fm, "DatePicker");
            }
        }

        private void BtnPaymentHistoryClear_Click(object sender, EventArgs e)
        {
            ClearPaymentHistorySearch();
        }

        /// <summary>
        /// Empties every filter; the search and PDF requests send an empty field as null.
        /// </summary>
        private void ClearPaymentHistorySearch()
        {
            etPaymentHistoryPaymentStatus.Text = string.Empty;
            etPaymentHistoryPaymentMethod.Text = string.Empty;
            etPaymentHistoryDateFrom.Text = string.Empty;
            etPaymentHistorDateTo.Text = string.Empty;
          
        }

        /// <summary>
        /// Posts the same filter fields as the search to the PDF endpoint. On success it opens
        /// DocumentViewerActivity with the returned URL as the PDF_PATH extra.
        /// </summary>
        private async void ButtonViewPDF_Click(object sender, EventArgs e)
        {
            ProgressDialog progressDialog = null;
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                string paymentStatus = etPaymentHistoryPaymentStatus.Text;
                // Maps the menu label to the value the server expects. For example, "Declined
                // Payment" becomes "Declined", while an empty status stays empty and becomes null
                // below.
                paymentStatus = paymentStatus.Equals("Declined Payment") ? "Declined" : paymentStatus;

                // Empty filters are sent as null rather than as empty strings.
                values.Add("paymentStatus", paymentStatus.Equals(string.Empty) ? null : paymentStatus);
                values.Add("paymentMethod", etPaymentHistoryPaymentMethod.Text.Equals(string.Empty) ? null : etPaymentHistoryPaymentMethod.Text);
                values.Add("fromPaymentDate", etPaymentHistoryDateFrom.Text.Equals(string.Empty) ? null : etPaymentHistoryDateFrom.Text);
                values.Add("toPaymentDate", etPaymentHistorDateTo.Text.Equals(string.Empty) ? null : etPaymentHistorDateTo.Text);
                // Throws if the key is missing; the catch below then shows the network error.
                values.Add("insuredRid", memberDetails["InsuredRid"]);
                values.Add("isError", null);
                values.Add("errorBrief", null);

                progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);
                HttpResponseMessage responseMessage = await ServicePostDetails.ServiceSecurePostAPIData(values, "https://view.payments.example/simplicityapi/api/MemberProfile/ViewPaymentPDF");

                // Any status other than OK closes the progress dialog and shows the network error.
                if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Reads the body synchronously and parses it as a flat string-to-string map.
                    Dictionary<string, string> resultObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseMessage.Content.ReadAsStringAsync().Result);
                    StopProgress(progressDialog);
                    if (resultObject != null)
                    {
                        // A missing, empty or "False" (in any case) SuccessPaymentPDFUrl counts as
                        // failure; any other value is treated as the document's URL.
                        if (!string.IsNullOrEmpty(resultObject["SuccessPaymentPDFUrl"]) && !resultObject["SuccessPaymentPDFUrl"].Equals("False", StringComparison.OrdinalIgnoreCase))
                        {
                            Intent intent = new Intent(this.Activity, typeof(DocumentViewerActivity));
                            intent.PutExtra("PDF_PATH", resultObject["SuccessPaymentPDFUrl"]);
                            StartActivity(intent);
                            return;
                        }
                        else
                        {
                            ShowAlert("Error!", "Unable to load Data");
                        }
                    }
                }
                else
                {
                    StopProgress(progressDialog);
                    ShowAlert("Error!", "Network Error, Please try again in a few moments.");
                }
            }
            catch (Exception E)
            {
                // Uses the null-conditional operator because an exception can occur before the
                // dialog is created.
                progressDialog?.Dismiss();
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Sends the filters, replaces the list with the server's results, and then toggles the
        /// search panel.
        /// </summary>
        private async void BtnPaymentHistorySearch_Click(object sender, EventArgs e)
        {
            ProgressDialog progressDialog = null;
            try
            {
                Dictionary<string, string> Jsoncontent = new Dictionary<string, string>();
                IxteRel.Models.PaymentHistoryModel paymentHistoryModel = new IxteRel.Models.PaymentHistoryModel();

                string paymentStatus = etPaymentHistoryPaymentStatus.Text;
                paymentStatus = paymentStatus.Equals("Declined Payment") ? "Declined" : paymentStatus; 

                Jsoncontent.Add("paymentStatus", paymentStatus.Equals(string.Empty) ? null : paymentStatus);
                Jsoncontent.Add("paymentMethod", etPaymentHistoryPaymentMethod.Text.Equals(string.Empty) ? null : etPaymentHistoryPaymentMethod.Text);
                Jsoncontent.Add("fromPaymentDate", etPaymentHistoryDateFrom.Text.Equals(string.Empty) ? null : etPaymentHistoryDateFrom.Text);
                Jsoncontent.Add("toPaymentDate", etPaymentHistorDateTo.Text.Equals(string.Empty) ? null : etPaymentHistorDateTo.Text);
                Jsoncontent.Add("insuredRid", memberDetails["InsuredRid"]);
                Jsoncontent.Add("isError", null);
                Jsoncontent.Add("errorBrief", null);

                progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);
                m_lstPaymentHistory = await paymentHistoryModel.GetFilterData("https://view.payments.example/simplicityapi/api/MemberProfile/FilteredPaymentHistory", Jsoncontent);

                // A null list is handled by clearing the stored session and starting HomeActivity.
                if (m_lstPaymentHistory == null)
                {                    
                    NavigateToLoginScreen();
                }
                else if (m_lstPaymentHistory.Count > 0)
                {
                    // Builds a new adapter over the new list rather than updating the old one,
                    // because the field now refers to a different list object.
                    m_PaymentHistoryDataAdapter = new PaymentHistoryDataAdapter(this.Activity, m_lstPaymentHistory);
                    listView.SetAdapter(m_PaymentHistoryDataAdapter);
                    m_PaymentHistoryDataAdapter.NotifyDataSetChanged();
                }
                else
                {
                    // An empty result leaves the previously bound list on screen and only shows
                    // the alert.
                    ShowAlert("Alert !", "No records found.");
                }
                StopProgress(progressDialog);
                // Toggles the panel; when it is open, this clears the filters, hides the panel and
                // shows the list.
                ResetSearch();
            }
            catch (Exception exception)
            {
                progressDialog?.Dismiss();
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// Hides and then dismisses the dialog; the argument must not be null.
        /// </summary>
        private static void StopProgress(ProgressDialog progressDialog)
        {
            progressDialog.Hide();
            progressDialog.Dismiss();
        }

        private void TvPaymentHistorySearch_Click(object sender, EventArgs e)
        {
            ResetSearch();
        }

        /// <summary>
        /// Toggles between the search panel and the list, swapping the plus and minus icons on the
        /// search header. Closing also clears all filters, so a reopened panel starts empty.
        /// </summary>
        private void ResetSearch()
        {
            if (IsrlPaymentSearchOpen)
            {
                ClearPaymentHistorySearch();
                tvPaymentHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.plus, 0);
                rlPaymentSearch.Visibility = ViewStates.Gone;
                rlPaymentlst.Visibility = ViewStates.Visible;
                IsrlPaymentSearchOpen = false;
            }
            else
            {
                IsrlPaymentSearchOpen = true;
                tvPaymentHistorySearch.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.minus, 0);
                rlPaymentSearch.Visibility = ViewStates.Visible;
                rlPaymentlst.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Reloads the full unfiltered history on every resume, which discards any filtered results
        /// from an earlier search.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            IxteRel.Models.PaymentHistoryModel paymentHistoryModel = new PaymentHistoryModel();
            // Empties the list object held before the fetch replaces the field.
            m_lstPaymentHistory.Clear();      

            ProgressDialog progressDialog = ProgressDialog.Show(view.Context, "Please wait...", "Fetching Data", true);

            try
            {
                // When the shared background flag is set, no request is made and the dialog is
                // simply closed.
                if (!CustomBaseActivity.m_isAppWentToBg)
                {
                    // Sends the raw MemberDetails JSON string, whereas the search sends individual
                    // fields.
                    m_lstPaymentHistory = await paymentHistoryModel.GetData("https://view.payments.example/simplicityapi/api/MemberProfile/paymentHistory", prefs.GetString("MemberDetails", string.Empty));
                    if (m_lstPaymentHistory == null)
                    {
                        NavigateToLoginScreen();
                    }
                    else if (m_lstPaymentHistory.Count > 0)
                    {
                        m_PaymentHistoryDataAdapter = new PaymentHistoryDataAdapter(this.Activity, m_lstPaymentHistory);
                        listView.SetAdapter(m_PaymentHistoryDataAdapter);
                        m_PaymentHistoryDataAdapter.NotifyDataSetChanged();
                    }
                }
                
                StopProgress(progressDialog);
            }
            catch (Exception E)
            {
                StopProgress(progressDialog);
                ShowAlert("Error!", "Network Error, Please try again in a few moments.");
            }
        }

        /// <summary>
        /// The picker's month is zero-based, so one is added. For example, monthOfYear 0 gives
        /// January, printed as "01/" followed by the day and year.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            // Any value other than "From" fills the To field.
            if(btnClicked.Equals("From"))
            {
                etPaymentHistoryDateFrom.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                etPaymentHistorDateTo.Text = selectedDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }            
        }

        /// <summary>
        /// Builds a one-button dialog whose OK button only closes it.
        /// </summary>
        private void ShowAlert(string title, string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity);
            AlertDialog alert = builder.Create();
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetButton("OK", (s, ev) =>
            {
                //operations not required.
            });
            alert.Show();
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
            // Apply saves in the background, so finishing the activity above does not wait on the
            // write.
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
