/*
 * Message bus event asking for a configuration to be saved as a preset at a given position under a
 * given name. The three values share one object array in Data: configuration in slot 0, ordinal in
 * slot 1 and name in slot 2. The full constructor fills the array at once, and the setters create
 * it on demand.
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
    public class SavePresetEvent : MessageBusEvent
    {
        public const string Id = "SavePresetEvent";

        public SavePresetEvent() { }

        public SavePresetEvent(object sender, Talralor.SmartTouch.Model.Configuration config, int ordinal, string name)
        {
            this.Sender = sender;
            this.Data = new object[] { config, ordinal, name };
        }

        public override string EventId
        {
            get
            {
                return "SavePresetEvent";
            }
        }

        public Talralor.SmartTouch.Model.Configuration Config
        {
            get
            {
                return ((object[])this.Data)[0] as Talralor.SmartTouch.Model.Configuration;
            }
            set
            {
                EnsureDataIsCreated();
                ((object[])this.Data)[0] = value;
            }
        }

        public int Offset
        {
            get
            {
                // Reads the slot through its string form, so either a boxed int or numeric text
                // works; both 3 and "3" give 3. A non-numeric value throws FormatException.
                return int.Parse(((object[])this.Data)[1].ToString());
            }
            set
            {
                this.EnsureDataIsCreated();
                ((object[])this.Data)[1] = value;
            }
        }

        public string Name
        {
            get
            {
                // Because of ToString, a null name throws instead of returning null.
                return ((object[])this.Data)[2].ToString();
            }
            set
            {
                this.EnsureDataIsCreated();
                ((object[])this.Data)[2] = value;
            }
        }

        void EnsureDataIsCreated()
        {
            // Only creates the array when it is missing, so an array filled by the constructor is
            // kept.
            if (this.Data == null)
                this.Data = new object[3];
        }
    }
}
