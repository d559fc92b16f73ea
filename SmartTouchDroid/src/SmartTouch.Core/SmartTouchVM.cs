/*
 * Singleton view model that owns one SmartTouch model object and turns its peripheral state,
 * together with Bluetooth power, into an SmManagerState for the UI. Resume must come first: it
 * creates the model on the first call, subscribes to the model's state and preset events and to
 * Bluetooth changes, starts the model and recomputes the state; Suspend stops it and recomputes.
 * The remaining methods forward to the model, and before the first Resume they throw
 * NullReferenceException, except GetSoftwareVersion, which gives null.
 */
using System;
using System.Threading.Tasks;
using Talralor.BleLibrary;
using Talralor.SmartTouch.Model;

namespace SmartTouch.Core
{
	public class SmartTouchVM
	{
		const string ServiceUuid = "daecad00-86e9-11e5-9555-0002a5d5c51b";

		static readonly SmartTouchVM instance = new SmartTouchVM();

		readonly object stateLock = new object();
		Talralor.SmartTouch.Model.SmartTouch smartTouch;

		public static SmartTouchVM GetInstance()
		{
			return instance;
		}

		public SmManagerState State { get; private set; }

		/// <summary>
		/// Handlers receive (previous, new); the empty delegate lets the event be raised with no
		/// subscribers.
		/// </summary>
		public event Action<SmManagerState?, SmManagerState> StateChanged = delegate { };

		public event Action OnPresetsUpdated = delegate { };

		public void Resume()
		{
			// The handlers are attached only when the model is created, so repeated Resume calls
			// do not stack subscriptions.
			if (smartTouch == null)
			{
				smartTouch = new Talralor.SmartTouch.Model.SmartTouch(new Uuid(ServiceUuid));
				smartTouch.StateChanged += (sender, e) => FollowLuminaire();
				smartTouch.PresetListUpdated += (sender, e) => OnPresetsUpdated();
				Bluetooth.Changed += FollowLuminaire;
			}
			smartTouch.Start();
			FollowLuminaire();
		}

		public void Suspend()
		{
			smartTouch.Stop();
			FollowLuminaire();
		}

		public Task<Talralor.SmartTouch.Model.Configuration> GetConfiguration()
		{
			return smartTouch.ReadConfiguration();
		}

		public Preset[] GetPresets()
		{
			return smartTouch.PresetList;
		}

		public async Task WritePreset(int index, string name, Talralor.SmartTouch.Model.Configuration configuration)
		{
			// The name is written before the configuration, and OnPresetsUpdated fires only after
			// both writes finish; if either write throws, it does not fire.
			await smartTouch.WritePresetName(index, name);
			await smartTouch.WritePresetConfiguration(index, configuration);
			OnPresetsUpdated();
		}

		public Task ApplyPreset(int index)
		{
			return smartTouch.ApplyPreset(index);
		}

		public void ApplyConfiguration(Talralor.SmartTouch.Model.Configuration configuration)
		{
			smartTouch.ApplyConfiguration(configuration);
		}

		public string GetSoftwareVersion()
		{
			return smartTouch?.GetSoftwareRevision();
		}

		void FollowLuminaire()
		{
			// The lock keeps the read, compare and update of State atomic when recomputation is
			// triggered from several places, such as the model's events, Bluetooth.Changed, Resume
			// and Suspend.
			lock (stateLock)
			{
				var luminaireState = smartTouch.State;
				var state = SmManagerState.Deactivated;
				// Bluetooth being off outranks every luminaire state except Sleeping; Sleeping, or
				// any state not listed, maps to Deactivated. For example, Bluetooth off while
				// Scanning gives BluetoothError, and Bluetooth off while Sleeping gives
				// Deactivated.
				if (!Bluetooth.On && luminaireState != PeripheralState.Sleeping)
					state = SmManagerState.BluetoothError;
				else if (luminaireState == PeripheralState.Scanning)
					state = SmManagerState.Initial;
				else if (luminaireState == PeripheralState.Connecting)
					state = SmManagerState.Initialized;
				else if (luminaireState == PeripheralState.Ready)
					state = SmManagerState.Started;
				else if (luminaireState == PeripheralState.Faulted)
					state = SmManagerState.SmartTouchError;

				// StateChanged is raised only on an actual change, and it runs while the lock is
				// still held.
				if (state == State)
					return;
				var previous = State;
				State = state;
				StateChanged(previous, state);
			}
		}
	}
}
