/*
 * States that SmartTouchVM reports; the members without values continue the numbering as 3, 4 and
 * 5.
 */
namespace Talralor.SmartTouch.Model
{
    public enum SmManagerState
    {
        Initial = 0,
        Initialized = 1,
        Started = 2,
        Deactivated,
        BluetoothError,
        SmartTouchError
    }
}
