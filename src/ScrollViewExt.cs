/*
 * A ScrollView that reports each scroll-position change to one optional listener.
 * setScrollViewListener replaces any earlier listener, and OnScrollChanged passes on the new and
 * old offsets after the base handling. With no listener set, it scrolls like a plain ScrollView.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;

namespace IxteRel
{
    public class ScrollViewExt : ScrollView
    {

        public ScrollViewExt(Context context) : base(context)
        {
        }

        public ScrollViewExt(Context context, IAttributeSet attrs, int defStyle): base(context, attrs, defStyle)
        {
        }

        public ScrollViewExt(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }


        public interface ScrollViewListener
        {
            void onScrollChanged(ScrollViewExt scrollView, int x, int y, int oldx, int oldy);
        }

        private ScrollViewListener scrollViewListener;

        public void setScrollViewListener(ScrollViewListener scrollViewListener)
        {
            this.scrollViewListener = scrollViewListener;
        }


        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if(scrollViewListener != null) {
                scrollViewListener.onScrollChanged(this, l, t, oldl, oldt);
            }
        }

    }
}
