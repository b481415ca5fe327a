/*
 * Shows one list row per StatementSummaryDetails entry, inflating payment_received_summary only
 * when no recycled row is offered. Each row gets a "Payment Received on" label with the entry's
 * CreatedOn text and a dollar amount. The adapter keeps a reference to the caller's list, so
 * Count, the indexer and GetView all read that same list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxteRel.Models;

namespace IxteRel.Adapter
{

    public class AccountSummaryDataAdapter: BaseAdapter<StatementSummaryDetails>
    {

        List<StatementSummaryDetails> paymentReceivedList;
        private readonly Context Context;

        public AccountSummaryDataAdapter( Context newContext,  List<StatementSummaryDetails> newList )
        {

            Context = newContext;
            paymentReceivedList = newList;

        }

        public override int Count
        {
            get { return paymentReceivedList.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row position doubles as the ID, so an item's ID changes if the list is
            // reordered.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available
            if (view == null) // otherwise create a new one
                view = LayoutInflater.From(Context).Inflate(Resource.Layout.payment_received_summary, null, false);

            TextView txtPaymentReceived = view.FindViewById<TextView>(Resource.Id.tvPaymentReceivedText);
            TextView txtPaymentDetail = view.FindViewById<TextView>(Resource.Id.tvPaymentReceivedAmount);

            txtPaymentReceived.Text = "Payment Received on " + paymentReceivedList[position].CreatedOn;
            // {0:n} adds group separators and two decimals under the current culture, so 1234.5
            // becomes "$1,234.50".
            txtPaymentDetail.Text = "$" + String.Format("{0:n}", paymentReceivedList[position].PaymentAmount);
            return view;
        }

        public override StatementSummaryDetails this[int position]
        {
            get { return paymentReceivedList[position]; }
        }
    }
}
