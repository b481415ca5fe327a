/*
 * Shows payment history as an expandable list. Group rows show the transaction date and expand
 * into one row with amount, payment type, ending digits and status. OnGroupExpanded collapses the
 * previously opened payment, so only one is open at a time.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using IxteRel.Models;

namespace IxteRel.Adapter
{
    internal class PaymentHistoryDataAdapter : BaseExpandableListAdapter
    {
        public Activity Context;
        /// <summary>
        /// Reassigned on every GetGroupView call to the title of the row being filled; it carries
        /// nothing between calls.
        /// </summary>
        private TextView tvPaymentHistoryRowTitle;
        private int lastExpandedPosition = -1;
        public PaymentHistoryDataAdapter(Activity context, List<PaymentHistoryModel> paymentHistoryDataList)
        {
            Context = context;
            this.paymentHistoryDataList = paymentHistoryDataList;
        }

        /// <summary>
        /// Must not be null, since GroupCount reads its Count directly.
        /// </summary>
        public List<PaymentHistoryModel> paymentHistoryDataList { get; set; }
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            View row = convertView;

            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.PaymentHistoryRow, null);
            }

            tvPaymentHistoryRowTitle = row.FindViewById<TextView>(Resource.Id.tvPaymentHistoryRowTitle);
            // The service's date is read and shown as month/day/year, for example "05/01/2017",
            // whatever the device's culture.
            tvPaymentHistoryRowTitle.Text = Convert.ToDateTime(paymentHistoryDataList[groupPosition].TransactionDate, System.Globalization.CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);


            // Toggle indicators for item expanded/hidden                
            ImageView imageview = row.FindViewById<ImageView>(Resource.Id.imageView1);
            if (isExpanded)
            {
                imageview.SetImageResource(Resource.Drawable.down_collapse_arrow);
            }
            else
            {
                imageview.SetImageResource(Resource.Drawable.right_collapse_arrow);
            }
            return row;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {

            View row = convertView;

            if (row == null)
            {
                row = Context.LayoutInflater.Inflate(Resource.Layout.PaymentHistoryChildRow, null);
            }

            // The amount shows with two decimals and group separators in the current culture; for
            // example 50 becomes "$50.00".
            row.FindViewById<TextView>(Resource.Id.tvPaymentHistoryChildBalanceValue).Text = "$" + string.Format("{0:n}",
                                                        paymentHistoryDataList[groupPosition].Amount);

            row.FindViewById<TextView>(Resource.Id.tvPaymentHistoryChildPaymentMethodValue).Text = paymentHistoryDataList[groupPosition].PaymentType;
            row.FindViewById<TextView>(Resource.Id.tvPaymentHistoryChildAccountNumberValue).Text = paymentHistoryDataList[groupPosition].EndingDigit;
            row.FindViewById<TextView>(Resource.Id.tvPaymentHistoryChildStatusValue).Text = paymentHistoryDataList[groupPosition].PaymentStatus;

            return row;
        }
        /// <summary>
        /// Expanding group 4 after group 1 collapses 1. The activity's layout must contain
        /// payments_listView.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            var expList = Context.FindViewById<ExpandableListView>(Resource.Id.payments_listView);
            if (lastExpandedPosition != -1 && groupPosition != lastExpandedPosition)
            {
                expList.CollapseGroup(lastExpandedPosition);
            }
            lastExpandedPosition = groupPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        public override int GroupCount
        {
            get
            {
                return paymentHistoryDataList.Count;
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
    }
}
