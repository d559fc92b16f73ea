// Stand-in for the SmartTouch luminaire: a simulated BLE peripheral with the device information and SmartTouch services.
using System;
using System.Linq;
using System.Text;

namespace Talralor.BleLibrary
{
    public class SmartTouchLuminaire : SimulatedPeripheral
    {
        private const string Base = "-86e9-11e5-9555-0002a5d5c51b";
        private const int SlotCount = 12;
        private const int NameMaxBytes = 20;

        private readonly byte[][] slots = Enumerable.Range(0, SlotCount).Select(i => new byte[3]).ToArray();
        private readonly string[] names = Enumerable.Repeat("", SlotCount).ToArray();
        private byte[] configuration = { 50, 50, 50 };
        private int index;

        public SmartTouchLuminaire()
        {
            AddService("180a")
                .AddCharacteristic("2a26", () => Encoding.UTF8.GetBytes("1.0.0"), null)
                .AddCharacteristic("2a28", () => Encoding.UTF8.GetBytes("2.1.0"), null);
            AddService("daecad00" + Base)
                .AddCharacteristic("daecad01" + Base, null, ControlPoint)
                .AddCharacteristic("daecad02" + Base, () => (byte[])configuration.Clone(), d => configuration = Checked(d, 1))
                .AddCharacteristic("daecad03" + Base, () => new byte[] { SlotCount }, null)
                .AddCharacteristic("daecad04" + Base, null, d => index = d.Length == 1 && d[0] < SlotCount ? d[0] : throw Reject())
                .AddCharacteristic("daecad05" + Base, () => (byte[])slots[index].Clone(), d => slots[index] = Checked(d, 0))
                .AddCharacteristic("daecad06" + Base, () => Encoding.UTF8.GetBytes(names[index]),
                    d => names[index] = d.Length <= NameMaxBytes ? Encoding.UTF8.GetString(d) : throw Reject());
        }

        public byte[] Configuration
        {
            get
            {
                lock (Sync)
                {
                    return (byte[])configuration.Clone();
                }
            }
        }

        public string Show()
        {
            lock (Sync)
            {
                return "current: " + string.Join(",", configuration) + "\n" +
                    string.Join("\n", Enumerable.Range(0, SlotCount).Select(i => i + ": " + names[i] + " " + string.Join(",", slots[i])));
            }
        }

        // [0, n]: the configuration of slot n becomes the current one, if the slot holds a valid one
        private void ControlPoint(byte[] data)
        {
            if (data.Length != 2 || data[0] != 0 || data[1] >= SlotCount) throw Reject();
            configuration = Checked((byte[])slots[data[1]].Clone(), 1);
        }

        private static byte[] Checked(byte[] data, int min)
        {
            return data.Length == 3 && data.All(v => v >= min && v <= 100) ? data : throw Reject();
        }

        private static Exception Reject() => new InvalidOperationException("Write rejected by the luminaire");
    }
}
