/*
 * Message bus event carrying an array of presets. Unlike the other events here, it stores the
 * array itself in Data rather than inside a slot array.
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
    public class PresetsAcquiredEvent : MessageBusEvent
    {
        public const string Id = "PresetsAcquiredEvent";

        public PresetsAcquiredEvent() { }

        public PresetsAcquiredEvent(object sender, Talralor.SmartTouch.Model.Preset[] presets)
        {
            this.Sender = sender;
            this.Data = presets;
        }

        public override string EventId
        {
            get
            {
                return "PresetsAcquiredEvent";
            }
        }

        public Talralor.SmartTouch.Model.Preset[] Presets
        {
            get
            {
                // The as-cast gives null, rather than throwing, when Data is unset or holds
                // anything other than a Preset array.
                return this.Data as Talralor.SmartTouch.Model.Preset[];
            }
            set
            {
                this.Data = value;
            }
        }
    }
}
