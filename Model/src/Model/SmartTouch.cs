#region using
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Talralor.BleLibrary;
using Talralor.BleLibrary.Remote;
using Talralor.BleLibrary.Service;
using Talralor.BleLibrary.Update;
using Talralor.DotNETLibrary.Log;
using Talralor.SmartTouch.Model;
using System.Collections.Concurrent;
using System.Threading;
#endregion

namespace Talralor.SmartTouch.Model
{
    /// <summary>
    /// Represents a single SmartTouch
    /// </summary>
    public class SmartTouch : EnhancedPeripheral, ISmartTouch
    {
        private class RssiDataset
        {
            public RssiDataset(DateTime time, int rssi)
            {
                Time = time;
                Rssi = rssi;
            }

            public int Rssi { get; private set; }
            public DateTime Time { get; private set; }
        }

        #region variables

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int AverageRssiValueCountMin = 4;
        private const int AverageRssiPeriod = 5; // [s]

        private ICharacteristic characteristicControlPoint;
        private ICharacteristic characteristicConfiguration;
        private ICharacteristic characteristicPresetCount;
        private ICharacteristic characteristicPresetIndex;
        private ICharacteristic characteristicPresetConfiguration;
        private ICharacteristic characteristicPresetName;
        private List<RssiDataset> rssiList;
        private Preset[] presetList;
        private Thread presetLoadThread;
        private readonly AsyncLocal<bool> inPresetLoad = new AsyncLocal<bool>(); // set on the loader's own flow, whose teardown can't wait for it
        private readonly object pendingConfigurationLock = new object();
        private Configuration pendingConfiguration;
        private bool writePending;

        #endregion

        #region events

        public event EventHandler PresetListUpdated = delegate { };

        public event EventHandler<RssiUpdatedEventArgs> AverageRssiUpdated = delegate { };

        public event EventHandler<RssiUpdatedEventArgs> MaxRssiUpdated = delegate { };

        #endregion

        #region constructors

        public SmartTouch(Uuid uuid)
            :base(uuid)
        {
            Init();
        }

        public SmartTouch(IPeripheral peripheral)
            :base(peripheral)
        {
            if (peripheral == null) throw new ArgumentNullException("peripheral");
            Init();
        }

        #endregion

        #region properties

        public bool DeviceInformationServiceAvailable { get; private set; }

        /// <summary>
        /// Gets the current firmware revision as string.
        /// This is available after initialization.
        /// </summary>
        public string FirmwareRevision { get; private set; }

        /// <summary>
        /// Gets the current software revision as string.
        /// This is available after initialization.
        /// </summary>
        public string SoftwareRevision { get; private set; }

        public int AverageRssi => RssiListCheck();

        public int MaxRssi
        {
            get
            {
                RssiListCheck();

                lock (rssiList)
                {
                    var max = 0;

                    if (rssiList.Any())
                    {
                        max = rssiList.Max(d => d.Rssi);
                    }

                    return max;
                }
            }
        }

        public Preset[] PresetList => presetList?.Clone() as Preset[];

        public SmartTouchStatus Status { get; set; }

        #endregion
        
        private void Init()
        {
            RssiInterval = 0;
            Status = new SmartTouchStatus(0);
            rssiList = new List<RssiDataset>();
        }

        #region private methods

        /// <summary>
        /// Called when state of this peripheral has changed
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">Provides data for PeripheralStateChanged</param>
        private void OnStateChanged(object sender, PeripheralStateChangedEventArgs e)
        {
            // clean up when leaving ready
            if (e.PreviousState == PeripheralState.Ready)
            {
                characteristicControlPoint = null;
                characteristicConfiguration = null;
                characteristicPresetCount = null;
                characteristicPresetIndex = null;
                characteristicPresetConfiguration = null;
                characteristicPresetName = null;

                lock (pendingConfigurationLock)
                {
                    writePending = false;
                    pendingConfiguration = null;
                }

                var loader = presetLoadThread;
                if (loader != null && !inPresetLoad.Value)
                {
                    loader.Join();
                    presetLoadThread = null;
                }

                presetList = null;
            }

            // -> ready
            if (e.NewState == PeripheralState.Ready)
            {
                presetLoadThread = new Thread(() => LoadPresetList().Wait()) { Priority = ThreadPriority.BelowNormal };
                presetLoadThread.Start();
            }

            // forget rssi values on transitions to or from disconnected, to faulted or from ready
            // RSSI quality is likely lower in these transient states
            if (e.NewState == PeripheralState.Disconnected ||
                e.NewState == PeripheralState.Faulted ||
                e.PreviousState == PeripheralState.Disconnected ||
                e.PreviousState == PeripheralState.Ready)
            {
                RssiListClear();
            }
        }

        /// <summary>
        /// Load the preset list.
        /// If the device is not yet programmed, initial data is written too.
        /// </summary>
        private async Task LoadPresetList()
        {
            inPresetLoad.Value = true;
            var loadThread = Thread.CurrentThread;
            try
            {
                // load preset list from device
                var responseData = await characteristicPresetCount.ReadDataAsync(4000);
                var count = responseData[0];
                var presets = new Preset[count];
                for(var i=0;i<count;++i)
                {
                    await characteristicPresetIndex.WriteDataAsync(new []{(byte)i}, 4000);
                    Thread.Sleep(20);//100kHz HAL!!
                    responseData = await characteristicPresetConfiguration.ReadDataAsync(4000);
                    var configuration = new Configuration(responseData);
                    var name = await ReadDataUtf8(characteristicPresetName);
                    presets[i] = new Preset(name, configuration);
                }
                Log.InfoFormat("Loaded preset list with {0} entries", presets.Length);

                // if the device is not yet programmed with preset, programm it now
                if(presets.Length >= 3 && PresetIsUnset(presets[0]) && PresetIsUnset(presets[1]) && PresetIsUnset(presets[2]))
                {
                    presets[0] = new Preset("Work", new Configuration(100,100,50));
                    presets[1] = new Preset("Dinner", new Configuration(50,1,90));
                    presets[2] = new Preset("Lunch", new Configuration(75,45,10));

                    for(int i=0;i<3;++i)
                    {
                        await characteristicPresetIndex.WriteDataAsync(new []{(byte)i}, 4000);
                        await characteristicPresetConfiguration.WriteDataAsync(presets[i].Configuration.ToByteArray(), 4000);
                        await WriteUTF8Value(characteristicPresetName, presets[i].Name);
                    }
                }

                // having read or written the preset list, save it to the member
                presetList = presets;

                PresetListUpdated(this, EventArgs.Empty);
            }
            catch(Exception e)
            {
                Log.Error("Exception occurred in LoadPresetList, tear down", e);
                Teardown();
            }

            Interlocked.CompareExchange(ref presetLoadThread, null, loadThread);
        }

        private bool PresetIsUnset(Preset preset)
        {
            return !preset.Configuration.Valid && string.IsNullOrEmpty(preset.Name);
        }

        /// <summary>
        /// Removes old entries (time of rssi is older than AverageRssiPeriod),
        /// calculates the average rssi over all datasets in rssiList and returns this value
        /// or 0 if there are less then AverageRssiValueCountMin datasets
        /// </summary>
        /// <returns>The current average rssi or 0 if there is no value available yet</returns>
        private int RssiListCheck()
        {
            var averageRssi = 0;

            lock (rssiList)
            {
                var utcTimeNow = DateTime.UtcNow;

                // first, find old entries in list and remove them afterwards
                List<RssiDataset> deleteList = new List<RssiDataset>();
                foreach (var rssiDataSet in rssiList)
                {
                    if (rssiDataSet.Time > utcTimeNow)
                    {
                        deleteList.Add(rssiDataSet);
                    }

                    if (utcTimeNow - rssiDataSet.Time > new TimeSpan(0, 0, AverageRssiPeriod))
                    {
                        deleteList.Add(rssiDataSet);
                    }
                }

                foreach (var rssiDataSet in deleteList)
                {
                    rssiList.Remove(rssiDataSet);
                }

                if (rssiList.Count >= AverageRssiValueCountMin)
                {
                    var sum = 0;
                    foreach (var rssiDataSet in rssiList)
                    {
                        sum += rssiDataSet.Rssi;
                    }

                    averageRssi = sum/rssiList.Count;
                }
            }

            return averageRssi;
        }

        /// <summary>
        /// Adds a rssi dataset to list and calculates an average over all values in list
        /// </summary>
        /// <param name="rssi">value given by btstack</param>
        private void RssiListAdd(int rssi)
        {
            lock (rssiList)
            {
                rssiList.Add(new RssiDataset(DateTime.UtcNow, rssi));
            }
            AverageRssiUpdated(this, new RssiUpdatedEventArgs(RssiListCheck()));
            MaxRssiUpdated(this, new RssiUpdatedEventArgs(MaxRssi));
        }
        /// <summary>
        /// Clears rssiList and checks for average reset
        /// </summary>
        private void RssiListClear()
        {
            lock (rssiList)
            {
                rssiList.Clear();
            }
            MaxRssiUpdated(this, new RssiUpdatedEventArgs(0));
            AverageRssiUpdated(this, new RssiUpdatedEventArgs(0));
        }

        protected override async Task<UpdateSetup> Initialize()
        {
            // find device information
            var infoService = Peripheral.FindService("180A".ToLower());
            DeviceInformationServiceAvailable = infoService != null;

            if (infoService != null)
            {
                FirmwareRevision = await ReadDataUtf8(infoService.GetCharacteristic("2A26"), "firmware revision");
                SoftwareRevision = await ReadDataUtf8(infoService.GetCharacteristic("2A28"), "software revision");
            }
            else
            {
                Log.Info("DeviceInformation service not found");
            }
            
            // find mandatory service
            var service = Peripheral.FindService("DAECAD00-86E9-11E5-9555-0002A5D5C51B".ToLower());
            if (service == null)
            {
                Log.Warn("SmartTouch service not found");
                throw new Exception("SmartTouch service not found");
            }

            // find mandatory characteristics
            characteristicControlPoint = service.GetCharacteristic("DAECAD01-86E9-11E5-9555-0002A5D5C51B".ToLower());
            characteristicConfiguration = service.GetCharacteristic("DAECAD02-86E9-11E5-9555-0002A5D5C51B".ToLower());
            characteristicPresetCount = service.GetCharacteristic("DAECAD03-86E9-11E5-9555-0002A5D5C51B".ToLower());
            characteristicPresetIndex = service.GetCharacteristic("DAECAD04-86E9-11E5-9555-0002A5D5C51B".ToLower());
            characteristicPresetConfiguration = service.GetCharacteristic("DAECAD05-86E9-11E5-9555-0002A5D5C51B".ToLower());
            characteristicPresetName = service.GetCharacteristic("DAECAD06-86E9-11E5-9555-0002A5D5C51B".ToLower());


            if (characteristicControlPoint == null || characteristicConfiguration == null || characteristicPresetCount == null ||
                characteristicPresetIndex == null || characteristicPresetConfiguration == null ||
                characteristicPresetName == null)
            {
                Log.Warn("Not all characteristics of SmartTouch detected");
                throw new Exception("Not all characteristics of SmartTouch detected");
            }
            Log.Info("All characteristics of SmartTouch detected");

            // prepare to receive data written event
            characteristicConfiguration.DataWritten += OnConfigurationDataWritten;

            return null;
        }

        protected async Task<string> ReadDataUtf8(ICharacteristic characteristic, string logValueName = null)
        {
            var value = "-";
            if (characteristic != null)
            {
                if (String.IsNullOrWhiteSpace(logValueName))
                {
                    logValueName = characteristic.Uuid.ToString();
                }
            
                try
                {
                    var encoding = System.Text.Encoding.UTF8;
                    var data = await Peripheral.ReadDataAsync(characteristic, 4000);
                    value = encoding.GetString(data);
                    Log.InfoFormat("Read {0}: {1}", logValueName, value);
                }
                catch (Exception e)
                {
                    Log.WarnFormat("Read '{0}' failed ({1})", logValueName, e);
                    throw;
                }
            }

            return value;
        }

        private async Task WriteUTF8Value(ICharacteristic characteristic, string value, string logValueName = null)
        {
            if (string.IsNullOrWhiteSpace(logValueName))
            {
                logValueName = characteristic.Uuid.ToString();
            }
            try
            {
                var newData = System.Text.Encoding.UTF8.GetBytes(value);
                Log.InfoFormat("Write {0} (Value:{1})", logValueName, value);
                await characteristic.WriteDataAsync(newData, 4000);
            }
            catch (Exception e)
            {
                Log.WarnFormat("Write '{0}' failed ({1})", logValueName, e);
                throw;
            }
        }

#endregion

        #region public methods

        public void AddRssi(int rssi)
        {
            if (State == PeripheralState.Sleeping || State == PeripheralState.Faulted)
            {
                return;
            }
            RssiListCheck();
            RssiListAdd(rssi);
        }

        /// <summary>
        /// Reads the configuration and returns the result
        /// </summary>
        /// <returns>Result of the operation</returns>
        public async Task<Configuration> ReadConfiguration()
        {
            CheckReady();

            Log.InfoFormat("Read configuration");

            var byteArray = await characteristicConfiguration.ReadDataAsync(4000);
            return new Configuration(byteArray);
        }

        /// <summary>
        /// Sets the preset name at given index
        /// </summary>
        /// <param name="index">Index of the preset (0-based)</param>
        /// <param name="name">The preset name as string</param>
        /// <returns>Result of this operation</returns>
        public async Task WritePresetName(int index, string name)
        {
            CheckReady();
            CheckPresetList();

            if (index < 0 || index >= presetList.Length) throw new ArgumentOutOfRangeException("index");
            Log.InfoFormat("Write preset name (Index:{0} Name:{1})", index, name);
                    
            await characteristicPresetIndex.WriteDataAsync(new byte[]{(byte)index}, 4000);
            await WriteUTF8Value(characteristicPresetName, name);

            // the data has already been written to device, save to presetList
            presetList[index] = new Preset(name, presetList[index].Configuration);
        }

        /// <summary>
        /// Sets the configuration for this peripheral at given index
        /// </summary>
        /// <param name="index">Index of the preset (0-based)</param>
        /// <param name="configuration">configuration</param>
        public async Task WritePresetConfiguration(int index, Configuration configuration)
        {
            CheckReady();
            CheckPresetList();

            if (index < 0 || index >= presetList.Length) throw new ArgumentOutOfRangeException("index");
            Log.InfoFormat("Write preset configuration (Index:{0} Configuration:{1})", index, configuration);
                    
            await characteristicPresetIndex.WriteDataAsync(new byte[]{(byte)index}, 4000);
            await characteristicPresetConfiguration.WriteDataAsync(configuration.ToByteArray(), 4000);

            // the data has already been written to device, save to presetList
            presetList[index] = new Preset(presetList[index].Name, configuration);
        }

        /// <summary>
        /// Applies the configuration for this peripheral - awaitable version
        /// </summary>
        /// <param name="configuration">configuration</param>
        public async Task ApplyConfigurationAsync(Configuration configuration)
        {
            CheckReady();

            if (!configuration.Valid)
            {
                Log.WarnFormat("Configuration to apply skipped because it is invalid ({0})", configuration);
                return;
            }

            Log.InfoFormat("Apply configuration ({0})", configuration);
            try
            {
                await characteristicConfiguration.WriteDataAsync(configuration.ToByteArray(),
                    4000);
            }
            catch (Exception e)
            {
                Log.Error("Exception occurred in ApplyConfiguration, tear down", e);
                Teardown();
            }
        }

        /// <summary>
        /// Applies the configuration for this peripheral - fire and forget version
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public void ApplyConfiguration(Configuration configuration)
        {
            CheckReady();

            if (!configuration.Valid)
            {
                Log.WarnFormat("Configuration to apply skipped because it is invalid ({0})", configuration);
                return;
            }
            
            lock (pendingConfigurationLock)
            {
                if (pendingConfiguration != null || writePending)
                {
                    // overwrite pending writes
                    pendingConfiguration = configuration;
                    return;
                }
                
                writePending = true;

                characteristicConfiguration.WriteData(configuration.ToByteArray(), 4000);
            }
        }

        private void OnConfigurationDataWritten(object sender, DataWrittenEventArgs dataWrittenEventArgs)
        {
            try
            {
                lock (pendingConfigurationLock)
                {
                    writePending = false;

                    if (pendingConfiguration == null) return;

                    // send pending configuration now
                    writePending = true;

                    characteristicConfiguration.WriteData(pendingConfiguration.ToByteArray(), 4000);

                    pendingConfiguration = null;
                }
                Log.Info(".");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies the configuration index on the device
        /// </summary>
        /// <param name="index">Index of the preset (0-based)</param>
        /// <returns>Result of this operation</returns>
        public async Task ApplyPreset(int index)
        {
            CheckReady();
            
            var data = new byte[2];
            data[0] = 0;
            data[1] = (byte)index;

            Log.InfoFormat("Apply preset (Index:{0})", index);
                    
            await characteristicControlPoint.WriteDataAsync(data, 4000);
        }

        private async Task WriteControlPoint(byte category, byte command)
        {
            CheckReady();

            var data = new byte[2];
            data[0] = category;
            data[1] = command;

            Log.InfoFormat("GW: Write control point (Category:{0} Command:{1})", category, command);

            await characteristicControlPoint.WriteDataAsync(data, 4000);
        }

        #endregion

        #region ISmartTouch implementation

        public string GetDeviceName()
        {
            return Name;
        }

        public void SetDeviceName(string name)
        {
            Name = name;
        }

        public string GetSoftwareRevision()
        {
            return SoftwareRevision;
        }

        public string GetFirmwareRevision()
        {
            return FirmwareRevision;
        }

        #endregion

        #region overrides
        protected override void Activate()
        {
            base.Activate();
            StateChanged += OnStateChanged;
        }
        #endregion

        #region helpers

        private byte ValueToByte(int value)
        {
            if (value <= 1) return 1;
            if (value >= 100) return 100;
            return (byte)value;
        }

        private void CheckPresetList()
        {
            if (presetList == null)
            {
                throw new Exception("Preset list not available yet.");
            }
        }

        #endregion
    }
}
