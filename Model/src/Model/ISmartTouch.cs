/*
 * Contract for reading and setting a device name and for reading its software and firmware
 * revisions.
 */
namespace Talralor.SmartTouch.Model
{
    public interface ISmartTouch
    {
        string GetDeviceName();
        void SetDeviceName(string name);
        string GetSoftwareRevision();
        string GetFirmwareRevision();
    }
}
