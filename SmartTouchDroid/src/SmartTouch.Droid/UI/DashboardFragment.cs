/*
 * Drives a lamp-control dashboard screen. Three gradient seek bars and a luminaire preview are
 * bound here, and the view model is subscribed to over the message bus. Device state events swap
 * the screen between a status message and the live controls. Seek bar changes are previewed and
 * pushed to the view model. Incoming configurations and presets are written back into the bars
 * with listeners detached.
 */
using System;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Talralor.SmartTouch.Model;
using DSoft.Messaging;
using EmbeddedResources;
using SmartTouch.Core;
using SmartTouch.Core.Arena;
namespace SmartTouch.Droid
{
    public class DashboardFragment : ScrollableFragment, GradientSeekBar.IGradientSeekBarChangeListener
    {
        readonly int MAXMINDIFFERENCE = ResourceData.GetInt(5) - App.AppContext.Resources.GetInteger(ResourceData.GetInt(7));
        private LuminaireView luminaire;
        private GradientSeekBar temperatureSeekBar;
        private GradientSeekBar brightnessSeekBar;
        private GradientSeekBar rotationSeekBar;
        private LinearLayout mainLayout;
        private LinearLayout textLayout;
        private TextView text;
        //Events
        private Action<object, MessageBusEvent> onStateChanged, onPresetSelected, onPresetsAcquired;
        //Viewmodels
        private SmartTouchVM smartTouchVM;
        #region Fragment
        public static DashboardFragment NewInstance()
            => new DashboardFragment();
        /// <summary>
        /// The luminaire is looked up before SetupViews because setting the initial seek bar
        /// progress there can reach UpdateLuminaire, which draws on it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(ResourceData.GetInt(10), container, false);
            luminaire = view.FindViewById<LuminaireView>(ResourceData.GetInt(11));

            SetupViews(view);
            SetupViewsSecond(view);
            SetupEvents();
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Starts in the message layout, hiding the controls until a state event or OnResume
            // picks a real view.
            UpdateUI(Localization.Invisible);
        }
        public override void OnResume()
        {
            base.OnResume();
            // Handlers are registered on every resume and removed on pause, so state and preset
            // events only update the screen while it is in the foreground.
            MessageBus.Default.Register<SmartTouchStateEvent>(onStateChanged);
            MessageBus.Default.Register<PresetSelectedEvent>(onPresetSelected);
            MessageBus.Default.Register<PresetsAcquiredEvent>(onPresetsAcquired);
            smartTouchVM = SmartTouch.Core.Arena.ViewModels.SmartTouch;
            // A null configuration is passed, so a Started state on resume leaves the current
            // controls as they are until a state event brings a configuration.
            UpdateUI(SmartTouch.Core.Arena.ViewModels.SmartTouch.State, null);
        }
        public override void OnPause()
        {
            base.OnPause();
            MessageBus.Default.DeRegister<SmartTouchStateEvent>(onStateChanged);
            MessageBus.Default.DeRegister<PresetSelectedEvent>(onPresetSelected);
            // Forces the disconnected message view while paused, whatever the real state is.
            UpdateUI(Talralor.SmartTouch.Model.SmManagerState.Deactivated, null);
        }
        /// <summary>
        /// Global resource dispose
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The presets-acquired handler is removed only here, so the scroll button can still be
            // revealed while the fragment is paused.
            MessageBus.Default.DeRegister<PresetsAcquiredEvent>(onPresetsAcquired);
        }
        #endregion
        /// <summary>
        /// Both arguments are ignored. All three bars are read, so any single change sends the
        /// complete temperature, brightness and rotation triple.
        /// </summary>
        public void OnProgressChanged(SeekBar seekBar, int progress)
        {
            UpdateLuminaire(temperatureSeekBar.Progress, brightnessSeekBar.Progress, rotationSeekBar.Progress);
        }
        /// <summary>
        /// The preview uses the passed values, while the configuration sent on is rebuilt from the
        /// bars' current progress. The bars are read in brightness, temperature, rotation order,
        /// which is the constructor's order here.
        /// </summary>
        private void UpdateLuminaire(float temperature, float brightness, float rotation, bool fromListener = false)
        {
            luminaire.ApplyGlow(temperature, brightness, rotation);
            var configForView = new Talralor.SmartTouch.Model.Configuration(brightnessSeekBar.Progress, temperatureSeekBar.Progress, rotationSeekBar.Progress);
            // Round-trips the values through the Android and model conversion helpers before they
            // reach the view model.
            var config = Utils.FromTalralorToAndroidConfiguration(configForView).ConvertFromAndroidToTalralorConfig();
            // Preset callers pass true, so a preset is only drawn and not re-applied through the
            // view model.
            if (!fromListener)
            {
                smartTouchVM.ApplyConfiguration(config);
            }
        }
        /// <summary>
        /// Shared message view: it hides the controls and the scroll button, shows the given text
        /// and dims the luminaire.
        /// </summary>
        private void UpdateUI(string text)
        {
            mainLayout.Visibility = ViewStates.Gone;
            ScrollButton.Visibility = ViewStates.Gone;
            textLayout.Visibility = ViewStates.Visible;
            this.text.Text = text;
            this.text.Visibility = ViewStates.Visible;
            luminaire.GrowDim();
        }
        private void UpdateUI(SmartTouchStateEvent e)
        {
            UpdateUI(e.State, e.Config);
        }
        private void UpdateUI(Talralor.SmartTouch.Model.SmManagerState state, Talralor.SmartTouch.Model.Configuration configuration)
        {
            // States not listed here leave the screen unchanged.
            switch (state)
            {
                case Talralor.SmartTouch.Model.SmManagerState.Initialized:
                    ConnectingState();
                    break;
                case Talralor.SmartTouch.Model.SmManagerState.SmartTouchError:
                    BusyState();
                    break;
                case Talralor.SmartTouch.Model.SmManagerState.Started:
                    // Started without a configuration is ignored, because the bars need values to
                    // show.
                    if (configuration != null)
                        StartedState(configuration);
                    break;
                case Talralor.SmartTouch.Model.SmManagerState.Deactivated:
                    DisconnectedState();
                    break;
                case Talralor.SmartTouch.Model.SmManagerState.Initial:
                    UpdateUI(Localization.Invisible);
                    break;
                case Talralor.SmartTouch.Model.SmManagerState.BluetoothError:
                    UpdateUI(Localization.TurnOnBluetooth);
                    break;
            }
        }
        /// <summary>
        /// Unlike the text-only UpdateUI, this does not dim the luminaire, so its last glow stays
        /// visible while connecting.
        /// </summary>
        private void ConnectingState()
        {
            textLayout.Visibility = ViewStates.Visible;
            ScrollButton.Visibility = ViewStates.Gone;
            mainLayout.Visibility = ViewStates.Gone;
            text.Text = Localization.Connecting;
            text.Visibility = ViewStates.Visible;
        }
        private void BusyState()
        {
            mainLayout.Visibility = ViewStates.Gone;
            ScrollButton.Visibility = ViewStates.Gone;
            textLayout.Visibility = ViewStates.Visible;
            text.Text = Localization.Busy;
            text.Visibility = ViewStates.Visible;
        }
        private void StartedState(Talralor.SmartTouch.Model.Configuration configuration)
        {
            textLayout.Visibility = ViewStates.Visible;
            mainLayout.Visibility = ViewStates.Visible;
            text.Visibility = ViewStates.Invisible;
            luminaire.ApplyConfiguration(configuration);
            // Listeners are detached while progress is set, so no change callback reaches
            // OnProgressChanged and pushes the incoming configuration back to the view model.
            UnSetupListeners();
            temperatureSeekBar.Progress = configuration.Temperature;
            brightnessSeekBar.Progress = configuration.Brightness;
            rotationSeekBar.Progress = configuration.Direction;
            SetupListeners();
        }
        private void DisconnectedState()
            => UpdateUI(Localization.GetCloser);
        private void SetupViews(View view)
        {
            temperatureSeekBar = view.FindViewById<GradientSeekBar>(ResourceData.GetInt(52));
            brightnessSeekBar = view.FindViewById<GradientSeekBar>(ResourceData.GetInt(54));
            rotationSeekBar = view.FindViewById<GradientSeekBar>(ResourceData.GetInt(56));
            SetupListeners();
            // Integer division, so any remainder is dropped before it becomes the starting
            // position of the temperature and rotation bars.
            var initialProgress = Resources.GetInteger(ResourceData.GetInt(58)) / ResourceData.GetInt(15);
            temperatureSeekBar.Progress = initialProgress;
            rotationSeekBar.Progress = initialProgress;
            brightnessSeekBar.Progress = Resources.GetInteger(ResourceData.GetInt(7)) / ResourceData.GetInt(15);
        }
        private void SetupViewsSecond(View view)
        {
            mainLayout = view.FindViewById<LinearLayout>(ResourceData.GetInt(59));
            textLayout = view.FindViewById<LinearLayout>(ResourceData.GetInt(60));
            text = view.FindViewById<TextView>(ResourceData.GetInt(61));
            // The button is wired once per created view. It posts a request to scroll to the page
            // on the right.
            view.FindViewById<Button>(ResourceData.GetInt(62)).Click += OnOpenDiscoverClick;
        }
        private void SetupEvents()
        {
            // Bus callbacks may arrive off the UI thread, so the view update is marshalled onto
            // it.
            onStateChanged = (s, e) => Activity.RunOnUiThread(() => UpdateUI(e as SmartTouchStateEvent));
            onPresetSelected = SelectPreset;
            onPresetsAcquired = ShowScrollButton;
        }
        private void SetupListeners()
        {
            temperatureSeekBar.Listener = this;
            brightnessSeekBar.Listener = this;
            rotationSeekBar.Listener = this;
        }
        private void UnSetupListeners()
        {
            temperatureSeekBar.Listener = null;
            brightnessSeekBar.Listener = null;
            rotationSeekBar.Listener = null;
        }
        private void OnOpenDiscoverClick(object o, EventArgs e)
            => MessageBus.Default.Post(new PageScrollEvent
            {
                Sender = this,
                FromListener = false,
                Direction = ScrollDirection.Right
            });
        #region MessageBus
        /// <summary>
        /// Runs on the UI thread because it touches views. The bars are reloaded without listeners,
        /// and the preview is then refreshed with fromListener set so nothing is re-sent.
        /// </summary>
        private void SelectPreset(object o, MessageBusEvent e)
        {
            Activity.RunOnUiThread(() =>
            {
                var config = (e as PresetSelectedEvent).Config;
                UnSetupListeners();
                temperatureSeekBar.Progress = config.Temperature;
                rotationSeekBar.Progress = config.Direction;
                brightnessSeekBar.Progress = config.Brightness;
                SetupListeners();
                UpdateLuminaire(config.Temperature, config.Brightness, config.Direction, true);
            });
        }
        /// <summary>
        /// Only ever shows the scroll button. It is hidden again only by the message and connecting
        /// states.
        /// </summary>
        private void ShowScrollButton(object o, MessageBusEvent e)
            => Activity.RunOnUiThread(() => ScrollButton.Visibility = ViewStates.Visible);
        #endregion
    }
}
