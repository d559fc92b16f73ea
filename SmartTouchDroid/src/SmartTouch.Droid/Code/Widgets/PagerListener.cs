/*
 * Turns ViewPager page selections into PageScrollEvent messages on the default message bus, marked
 * as coming from the listener.
 */
using Android.Support.V4.View;
using DSoft.Messaging;

namespace SmartTouch.Droid
{
    public class PagerListener : ViewPager.SimpleOnPageChangeListener
    {
        private int mCurrentPage;

        public override void OnPageSelected(int position)
        {
            // Compares against the last selected page, which starts at 0. Going from 2 to 3 gives
            // Next; from 3 to 1, or reselecting the same page, gives Previous.
            var @event = new PageScrollEvent
            {
                Sender = this,
                FromListener = true,
                Direction = position > mCurrentPage ? ScrollDirection.Next : ScrollDirection.Previous,
            };

            mCurrentPage = position;

            MessageBus.Default.Post(@event);
        }
    }
}
