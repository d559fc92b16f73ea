// Stand-in for the maker's BLE library (Talralor.BleLibrary): uuids, peripheral states and the connecting peripheral.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talralor.BleLibrary.Remote;
using Talralor.BleLibrary.Service;
using Talralor.BleLibrary.Update;

namespace Talralor.BleLibrary
{
    public class Uuid
    {
        private readonly string value;

        public Uuid(string value)
        {
            this.value = value.ToLowerInvariant();
        }

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is Uuid other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public enum PeripheralState
    {
        Sleeping,
        Scanning,
        Disconnected,
        Connecting,
        Ready,
        Faulted
    }

    public class PeripheralStateChangedEventArgs : EventArgs
    {
        public PeripheralStateChangedEventArgs(PeripheralState previousState, PeripheralState newState)
        {
            PreviousState = previousState;
            NewState = newState;
        }

        public PeripheralState PreviousState { get; }
        public PeripheralState NewState { get; }
    }

    public abstract class EnhancedPeripheral
    {
        private readonly object stateLock = new object();
        private readonly Uuid uuid;
        private bool activated;
        private int attempt;

        protected EnhancedPeripheral(Uuid uuid)
        {
            this.uuid = uuid;
        }

        protected EnhancedPeripheral(IPeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        public event EventHandler<PeripheralStateChangedEventArgs> StateChanged = delegate { };

        public PeripheralState State { get; private set; }
        public string Name { get; set; }
        public int RssiInterval { get; set; }
        public IPeripheral Peripheral { get; private set; }

        public void Start()
        {
            if (!activated)
            {
                activated = true;
                Activate();
            }
            Move(PeripheralState.Scanning, s => s == PeripheralState.Sleeping);
            Follow();
        }

        public void Stop()
        {
            Move(PeripheralState.Sleeping, s => true);
        }

        protected virtual void Activate()
        {
            Bluetooth.Changed += Follow;
        }

        protected abstract Task<UpdateSetup> Initialize();

        protected void CheckReady()
        {
            if (State != PeripheralState.Ready) throw new InvalidOperationException("Peripheral is " + State + ", not Ready");
        }

        protected void Teardown()
        {
            Move(PeripheralState.Faulted, s => s == PeripheralState.Ready);
        }

        private void Follow()
        {
            lock (stateLock)
            {
                Peripheral ??= Bluetooth.Devices.FirstOrDefault(d => d.FindService(uuid.ToString()) != null);
            }
            if (Bluetooth.On && Peripheral is SimulatedPeripheral device && device.InRange)
            {
                var id = Move(PeripheralState.Connecting, s => s == PeripheralState.Scanning || s == PeripheralState.Disconnected || s == PeripheralState.Faulted);
                if (id != 0) Task.Run(() => Connect(id));
            }
            else
            {
                Move(PeripheralState.Disconnected, s => s == PeripheralState.Connecting || s == PeripheralState.Ready || s == PeripheralState.Faulted);
            }
        }

        private async Task Connect(int id)
        {
            await Task.Delay(300);
            if (Volatile.Read(ref attempt) != id) return;
            try
            {
                await Initialize();
                Move(PeripheralState.Ready, s => true, id);
            }
            catch (Exception)
            {
                Move(PeripheralState.Faulted, s => true, id);
            }
        }

        // Sets the state and raises StateChanged outside the lock; returns the new attempt number, 0 when nothing changed.
        private int Move(PeripheralState next, Func<PeripheralState, bool> from, int id = 0)
        {
            PeripheralState previous;
            lock (stateLock)
            {
                previous = State;
                if (previous == next || !from(previous) || (id != 0 && id != attempt)) return 0;
                State = next;
                id = ++attempt;
            }
            StateChanged(this, new PeripheralStateChangedEventArgs(previous, next));
            return id;
        }
    }
}

namespace Talralor.BleLibrary.Remote
{
    public interface IPeripheral
    {
        IService FindService(string uuid);
        Task<byte[]> ReadDataAsync(ICharacteristic characteristic, int timeout);
    }
}

namespace Talralor.BleLibrary.Service
{
    public interface IService
    {
        ICharacteristic GetCharacteristic(string uuid);
    }

    public interface ICharacteristic
    {
        Uuid Uuid { get; }
        Task<byte[]> ReadDataAsync(int timeout);
        Task WriteDataAsync(byte[] data, int timeout);
        void WriteData(byte[] data, int timeout);
        event EventHandler<DataWrittenEventArgs> DataWritten;
    }

    public class DataWrittenEventArgs : EventArgs
    {
    }
}

namespace Talralor.BleLibrary.Update
{
    public class UpdateSetup
    {
    }
}
