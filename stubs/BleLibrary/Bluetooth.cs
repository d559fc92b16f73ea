// Stand-in for the radio world around the phone: Bluetooth on/off and simulated BLE devices with their GATT tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Talralor.BleLibrary.Remote;
using Talralor.BleLibrary.Service;

namespace Talralor.BleLibrary
{
    public static class Bluetooth
    {
        private static bool on = true;

        public static event Action Changed = delegate { };

        public static List<SimulatedPeripheral> Devices { get; } = new List<SimulatedPeripheral>();

        public static bool On
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                Changed();
            }
        }

        internal static void RaiseChanged() => Changed();
    }

    public class SimulatedPeripheral : IPeripheral
    {
        protected readonly object Sync = new object();
        private readonly List<SimulatedService> services = new List<SimulatedService>();
        private Task queue = Task.CompletedTask;
        private bool inRange;
        private bool busy;

        public bool InRange
        {
            get => inRange;
            set
            {
                if (inRange == value) return;
                inRange = value;
                Bluetooth.RaiseChanged();
            }
        }

        public bool Busy
        {
            get => busy;
            set
            {
                if (busy == value) return;
                busy = value;
                Bluetooth.RaiseChanged();
            }
        }

        public SimulatedService AddService(string uuid)
        {
            var service = new SimulatedService(this, new Uuid(uuid));
            services.Add(service);
            return service;
        }

        public IService FindService(string uuid) => services.FirstOrDefault(s => s.Uuid.Equals(new Uuid(uuid)));

        public Task<byte[]> ReadDataAsync(ICharacteristic characteristic, int timeout) => characteristic.ReadDataAsync(timeout);

        // One access over the air: queued behind the earlier ones, done a little later on a worker thread.
        internal Task<T> Access<T>(Func<T> access)
        {
            lock (Sync)
            {
                var next = queue.ContinueWith(async t =>
                {
                    await Task.Delay(10);
                    lock (Sync)
                    {
                        if (!Bluetooth.On || !inRange || busy) throw new IOException("Device not reachable or busy");
                        return access();
                    }
                }, TaskScheduler.Default).Unwrap();
                queue = next;
                return next;
            }
        }
    }

    public class SimulatedService : IService
    {
        private readonly SimulatedPeripheral device;
        private readonly List<(Uuid Uuid, Func<byte[]> Read, Action<byte[]> Write)> characteristics = new List<(Uuid, Func<byte[]>, Action<byte[]>)>();

        internal SimulatedService(SimulatedPeripheral device, Uuid uuid)
        {
            this.device = device;
            Uuid = uuid;
        }

        public Uuid Uuid { get; }

        public SimulatedService AddCharacteristic(string uuid, Func<byte[]> read, Action<byte[]> write)
        {
            characteristics.Add((new Uuid(uuid), read, write));
            return this;
        }

        // Discovered anew on each connection, as over the air: each lookup gives a new characteristic object.
        public ICharacteristic GetCharacteristic(string uuid) => characteristics.Where(c => c.Uuid.Equals(new Uuid(uuid)))
            .Select(c => new SimulatedCharacteristic(device, c.Uuid, c.Read, c.Write)).FirstOrDefault();
    }

    internal class SimulatedCharacteristic(SimulatedPeripheral device, Uuid uuid, Func<byte[]> read, Action<byte[]> write) : ICharacteristic
    {
        public event EventHandler<DataWrittenEventArgs> DataWritten = delegate { };

        public Uuid Uuid { get; } = uuid;

        public Task<byte[]> ReadDataAsync(int timeout) => device.Access(() => (read ?? throw new InvalidOperationException("Characteristic not readable"))());

        public Task WriteDataAsync(byte[] data, int timeout)
        {
            var value = (byte[])data.Clone();
            return device.Access(() =>
            {
                (write ?? throw new InvalidOperationException("Characteristic not writable"))(value);
                return value;
            });
        }

        public void WriteData(byte[] data, int timeout)
        {
            WriteDataAsync(data, timeout).ContinueWith(t => DataWritten(this, new DataWrittenEventArgs()));
        }
    }
}
