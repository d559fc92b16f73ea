/*
 * Base fragment whose scroll button, when the layout has one, posts a downward PageScrollEvent
 * marked as coming from a listener on the default message bus.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using DSoft.Messaging;

namespace SmartTouch.Droid {

	public abstract class ScrollableFragment : Fragment
	{
		protected ImageButton ScrollButton;

		protected ScrollableFragment() { }

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			ScrollButton = view.FindViewById<ImageButton> (Resource.Id.scrollButton);
			// Layouts without a scrollButton view are allowed; in that case the click handler is
			// simply not attached.
			if (ScrollButton != null)
				ScrollButton.Click += OnScrollDownClick;
		}

		private void OnScrollDownClick (object sender, EventArgs e)
		{
			var message = MessageBus.Default;

			var scrollMessage = new PageScrollEvent
			                    {
			                        Sender = this,
			                        FromListener = true,
			                        Direction = ScrollDirection.Down
			                    };

			message.Post (scrollMessage);
		}
	}
}
