/*
 * Message bus event carrying a selected preset's configuration and index. Both values live in an
 * object array in the base Data property: slot 0 holds the configuration and slot 1 the index. The
 * array is created by the constructor or by the first setter.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DSoft.Messaging;

namespace SmartTouch.Droid
{
    public class PresetSelectedEvent : MessageBusEvent
    {
       public const string Id = "PresetSelectedEvent";

        public PresetSelectedEvent()
        {

        }

        public PresetSelectedEvent(object sender, Talralor.SmartTouch.Model.Configuration config)
        {
            this.Sender = sender;
            this.Config = config;
        }

        public override string EventId
        {
            get
            {
                return "PresetSelectedEvent";
            }
        }

        public Talralor.SmartTouch.Model.Configuration Config
        {
            get
            {
                // After the parameterless constructor, Data stays null until a setter runs, so
                // reading either property first throws.
                return ((object[])this.Data)[0] as Talralor.SmartTouch.Model.Configuration;
            }
            set
            {
                EnsureDataIsCreated();
                ((object[])this.Data)[0] = value;
            }
        }

        public int PresetIndex
        {
            get
            {
                // Unboxes slot 1, so PresetIndex must be assigned before it is read. Neither
                // constructor assigns it.
                return (int)((object[])this.Data)[1];
            }
            set
            {
                this.EnsureDataIsCreated();
                ((object[])this.Data)[1] = value;
            }
        }

        /// <summary>
        /// Allocates the two-slot array only when it is absent, so a setter keeps the value already
        /// stored in the other slot.
        /// </summary>
        void EnsureDataIsCreated()
        {
            if (this.Data == null)
                this.Data = new object[2];
        }
    }
}
