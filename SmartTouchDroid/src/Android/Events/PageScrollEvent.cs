/*
 * Message-bus event carrying a scroll request. Data holds a two-element object array: slot 0 is
 * the direction and slot 1 is a flag marking whether the event came from a listener.
 */
using DSoft.Messaging;

namespace SmartTouch.Droid
{
	public class PageScrollEvent : MessageBusEvent
	{
		public const string Id = "PageScrollEvent";

		public PageScrollEvent () { }
		
		public PageScrollEvent (object sender, ScrollDirection scrolldirection)
		{
			Sender = sender;
			Data = new object[] { scrolldirection, false };
		}

		public override string EventId => "PageScrollEvent";

		public bool FromListener
		{
			get { return (bool)((object[])Data)[1]; }
			set
			{
				CheckData ();
				((object[])Data)[1] = value;
			}
		}
		public ScrollDirection Direction
		{
			get { return Utils.ParseEnum<ScrollDirection> (((object[])Data)[0]); }
			set
			{
				CheckData ();
				((object[])Data)[0] = value;
			}
		}
		/// <summary>
		/// Lets the property setters work after the parameterless constructor by creating the
		/// two-slot array first.
		/// </summary>
		void CheckData()
		{
			if (((object[])Data) == null)
				Data = new object[2];
		}
	}
}
