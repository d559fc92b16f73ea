/*
 * Message bus event reporting a state of the SmartTouch manager together with a configuration.
 * They are stored in slots 0 and 1 of an object array in Data. There is only a parameterless
 * constructor, so senders fill the event through the setters, and the first setter creates the
 * array.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DSoft.Messaging;
using Talralor.SmartTouch.Model;

namespace SmartTouch.Droid
{
    public class SmartTouchStateEvent : MessageBusEvent
    {
        public const string Id = "SmartTouchStateEvent";

        public SmartTouchStateEvent()
        {

        }

        public override string EventId
        {
            get
            {
                return "SmartTouchStateEvent";
            }
        }

        public Talralor.SmartTouch.Model.SmManagerState State
        {
            get
            {
				// Goes through ParseEnum, so slot 0 may hold the enum value itself or its name as
				// a string.
				return Utils.ParseEnum<Talralor.SmartTouch.Model.SmManagerState>(((object[])this.Data)[0]);
            }
            set
            {
                EnsureDataIsCreated();
                ((object[])this.Data)[0] = value;
            }
        }

        public Talralor.SmartTouch.Model.Configuration Config
        {
            get
            {
                return ((object[])this.Data)[1] as Talralor.SmartTouch.Model.Configuration;
            }
            set
            {
                EnsureDataIsCreated();
                ((object[])this.Data)[1] = value;
            }
        }

        void EnsureDataIsCreated()
        {
            if (this.Data == null)
                this.Data = new object[2];
        }
    }
}
