using Android.Support.V4.App;
using Android.Widget;
using Android.Content;
using Java.Lang;
using Android.Graphics;
using IxteRel.Fragments;

namespace IxteRel.Adapter
{
    public class LandingAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// The tab order here must match the order of the branches in GetItem.
        /// </summary>
        string[] Titles = { "Summary", "Claim History", "Payment History", "Statement History" };
        public LandingAdapter(FragmentManager fm) : base(fm)
        {

        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            //Generate title based on item position
            return new Java.Lang.String(Titles[position]);
        }
        public override Fragment GetItem(int position)
        {
            if (position == 0)          // if the position is zero we are returning the First tab
                return new FragmentSummaryDetails();
            else if (position == 1)     // if the position is one we are returning the Second tab
                return new FragmentClaimHistory();
            else if (position == 2)     // if the position is two we are returning the Third tab
                return new FragmentPaymentHistory();
            // Any position after 2 falls through to the statement history tab, and Count limits
            // positions to 0–3.
            return new FragmentStatementHistory();
        }
        public override int Count
        {
            get
            {
                return Titles.Length;
            }
        }

        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return base.GetItemPosition(@object);
        }
    }
}
