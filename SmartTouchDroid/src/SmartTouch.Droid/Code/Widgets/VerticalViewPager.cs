/*
 * A ViewPager whose pages move vertically. Touch events reach the base horizontal pager with x and
 * y swapped in proportion to the view size. SlidePageTransformer cancels the horizontal slide and
 * applies it vertically instead. SwipeToTop and the swipe layout attribute decide which drags
 * reach the base pager and what the touch handlers report as consumed.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Util;

namespace SmartTouch.Droid
{
    public class VerticalViewPager : ViewPager
    {
        /// <summary>
        /// Last x recorded by OnTouchEvent. It is measured after swapping, so it follows the raw
        /// vertical position.
        /// </summary>
        private float mTouchStartDragX;
        /// <summary>
        /// Last raw x recorded by OnInterceptTouchEvent.
        /// </summary>
        private float mStartDragX;

        public VerticalViewPager(Context context) : base(context)
        {
            this.init(context, null);
        }

        public VerticalViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.init(context, attrs);
        }

        public bool SwipeToTop { get; set; }

        public bool Swipe { get; set; }

        void init (Context context, IAttributeSet attrs)
        {
            if (attrs != null) 
            {
                // Reads the swipe attribute from the layout, defaulting to false. The array is
                // recycled in the finally block even if reading fails.
                TypedArray typedArray = context.Theme.ObtainStyledAttributes (attrs, SmartTouch.Droid.Resource.Styleable.VerticalViewPager, /*defStyleAttr*/ 0, /*defStyleRes*/ 0);
                try
                {
                    this.Swipe = typedArray.GetBoolean (SmartTouch.Droid.Resource.Styleable.VerticalViewPager_VerticalViewPager_swipe, false);
                } finally 
                {
                    typedArray.Recycle ();
                }
            }

            // Passing false keeps the normal drawing order.
            SetPageTransformer (false, new SlidePageTransformer ());
            //no over-scroll
            OverScrollMode = OverScrollMode.Never;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // A move whose raw x is right of the last recorded x is decided by SwipeToTop alone.
            // When it is true, the move is fed to the base pager and intercepted; otherwise it is
            // left to the child views. The recorded x is not updated in this branch.
            if (ev.Action == MotionEventActions.Move && mStartDragX < ev.GetX())
            {
                if (SwipeToTop)
                {
                    base.OnInterceptTouchEvent(swapXY(ev));
                }
                return SwipeToTop;
            }

            mStartDragX = ev.GetX();
            // The base pager sees swapped coordinates, and the second swap maps them back so child
            // views get the event unchanged.
            bool intercepted = base.OnInterceptTouchEvent(swapXY(ev));
            // restore the original coordinates
            swapXY(ev);
            return intercepted;
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            // The event stays swapped for the rest of this method.
            swapXY(ev);

            switch (ev.Action)
            {
                case MotionEventActions.Move:
                    if (!SwipeToTop)
                    {
                        return SwipeToTop;
                    }
                    // Compares the swapped x, which is the scaled raw y, with the value recorded
                    // by an earlier event that did not take this branch.
                    if (mTouchStartDragX < ev.GetX())
                    {
                        base.OnTouchEvent(ev);
                        return SwipeToTop;
                    }
                    break;
                default:
                    break;
            }

            // Down, Up and moves in the other direction update the start position, go to the base
            // pager and return Swipe. On Down, returning false means the rest of that gesture is
            // not delivered here.
            mTouchStartDragX = ev.GetX();
            base.OnTouchEvent(ev);
            return Swipe;
        }

        /// <summary>
        /// Maps each axis onto the other by proportion. In a 1000x2000 view, (100, 1000) becomes
        /// (500, 200), and swapping again gives back (100, 1000). The event is changed in place and
        /// also returned.
        /// </summary>
        MotionEvent swapXY(MotionEvent ev)
        {
            var width = base.Width;
            var height = base.Height;

            var newX = (ev.GetY() / height) * width;
            var newY = (ev.GetX() / width) * height;

            ev.SetLocation(newX, newY);


            return ev;
        }

        private class SlidePageTransformer : Java.Lang.Object, ViewPager.IPageTransformer
        {
            public void TransformPage(Android.Views.View page, float position)
            {
                if (position < -1)
                { // [-Infinity,-1)
                    // This page is way off-screen to the left.
                    page.Alpha = 0;

                }
                else if (position <= 1)
                { // [-1,1]
                    // Within [-1, 1] the horizontal translation cancels the pager's own offset,
                    // and the vertical one moves the page instead. At 0.5 the page shifts left by
                    // half its width and down by half its height, so the next page enters from
                    // below.
                    page.Alpha = 1;
                    page.TranslationX = page.Width * -position;
                    page.TranslationY = page.Height * position;
                }
                else
                { // (1,+Infinity]
                  // This page is way off-screen to the right.
                    page.Alpha = 0;
                }
            }
        }
    }
}
