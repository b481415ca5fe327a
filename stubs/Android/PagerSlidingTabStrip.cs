// Stand-in for the Refractored PagerSlidingTabStrip (com.refractored): tabs with the pager's page titles that switch pages.
using System.Linq;
using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace com.refractored
{
    public class PagerSlidingTabStrip : HorizontalScrollView
    {
        internal ViewPager Pager;

        public PagerSlidingTabStrip(Context context) : base(context) { }
        public PagerSlidingTabStrip(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Only stores the pager here; the real strip also builds its tabs and registers a
        /// page-change listener.
        /// </summary>
        public void SetViewPager(ViewPager pager) => Pager = pager;

        internal string[] Titles =>
            Pager?.Adapter == null ? new string[0]
            : Enumerable.Range(0, Pager.Adapter.Count).Select(i => Pager.Adapter.GetPageTitleFormatted(i)?.ToString() ?? "").ToArray();

        internal void Select(int position) => Pager.SetCurrentItem(position, true);

        internal override string Describe() => Pager == null ? null :
            string.Join(" | ", Titles.Select((t, i) => i == Pager.CurrentItem ? "[" + t + "]" : t));
    }
}
