namespace Talralor.SmartTouch.Model
{
    // One set of states, named twice: the dashboard reads them under the names at the end
    public enum SmManagerState
    {
        Initial = 0,
        Initialized = 1,
        Started = 2,
        Deactivated,
        BluetoothError,
        SmartTouchError,

        Invisible = Initial,
        Connecting = Initialized,
        SettingChanged = Started,
        Disconnected = Deactivated,
        BluetoothOff = BluetoothError,
        Connected = SmartTouchError
    }
}
