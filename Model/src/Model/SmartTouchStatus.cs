/*
 * Immutable wrapper around one integer status value, fixed at construction.
 */
namespace Talralor.SmartTouch.Model
{
    public class SmartTouchStatus
    {
        public SmartTouchStatus(int value)
        {
            this.Value = value;
        }

        public int Value { get; private set; }
    }
}
