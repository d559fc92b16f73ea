/*
 * Shows one page of four saved luminaire presets and exchanges everything else through the default
 * message bus. OnCreateView reads the page's preset offset and binds the four views to slots 0–3
 * with a placeholder preset. It also builds the handler that OnResume registers and OnPause
 * removes for PresetsAcquiredEvent, which then fills the views. A single click posts
 * PresetSelectedEvent, and a long click opens a naming dialog that posts SavePresetEvent. The
 * scroll button posts a PageScrollEvent up or down, depending on whether this is the last page.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using DSoft.Messaging;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Talralor.SmartTouch.Model;

namespace SmartTouch.Droid
{
	public class SavedLuminairesFragment : Fragment, SaveLuminaireView.IOnLuminaireClickListener
	{
		private const string LastPageKey = "LastPageKey";
		private const string PresetsOffsetKey = "PresetsOffsetKey";
		private SaveLuminaireView firstLum;
		private SaveLuminaireView secondLum;
		private SaveLuminaireView thirdLum;
		private SaveLuminaireView fourthLum;
		protected ImageButton ScrollButton;
		/// <summary>
		/// Index of this page's first preset. A view's absolute preset index is this plus its
		/// Offset; for example, offset 4 and the third view (Offset 2) give index 6.
		/// </summary>
		private int presetOffset;
		/// <summary>
		/// Kept as a field so that OnPause deregisters the same delegate instance that OnResume
		/// registered.
		/// </summary>
		private Action<object, MessageBusEvent> presetsAcquired;

		/// <summary>
		/// Starting configuration for the placeholder presets; it is replaced by the fetched
		/// configuration each time a preset is saved.
		/// </summary>
		Talralor.SmartTouch.Model.Configuration cachedConfig = new Talralor.SmartTouch.Model.Configuration (100, 30, 30);

		/// <summary>
		/// Arguments go in a Bundle so the framework can restore them when it recreates the
		/// fragment.
		/// </summary>
		public static SavedLuminairesFragment NewInstance(bool lastPage, int presetsOffset)
		{
			var fragment = new SavedLuminairesFragment();
			var bundle = new Bundle ();
			bundle.PutBoolean (LastPageKey, lastPage);
			bundle.PutInt (PresetsOffsetKey, presetsOffset);
			fragment.Arguments = bundle;
			return fragment;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			presetOffset = Arguments.GetInt(PresetsOffsetKey);
			var view = inflater.Inflate (Resource.Layout.SavedLuminairesFragment, container, false);
			SetPresets (view);
			// Must run before OnResume registers presetsAcquired; the fragment lifecycle calls
			// OnCreateView first.
			RegisterEvents ();
			return view;
		}

		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			ScrollButton = view.FindViewById<ImageButton> (Resource.Id.scrollButton);
			bool isLastPage = Arguments.GetBoolean (LastPageKey);
			// Every page except the last scrolls down; the last page's button scrolls back up
			// instead.
			if (!isLastPage)
			{
				ScrollButton.SetImageResource (Resource.Mipmap.scroll_down);
				ScrollButton.Click += OnScrollDownClick;
			}
			else
			{
				ScrollButton.SetImageResource (Resource.Mipmap.scroll_up);
				ScrollButton.Click += OnScrollUpClick;
			}
		}

		public override void OnResume ()
		{
			base.OnResume ();
			MessageBus.Default.Register<PresetsAcquiredEvent>(presetsAcquired);
		}

		public override void OnPause ()
		{
			base.OnPause ();
			MessageBus.Default.DeRegister<PresetsAcquiredEvent> (presetsAcquired);
		}

		public void OnLuminaireClicked (SaveLuminaireView saveLuminaireView, bool isLong)
		{
			if (isLong) OnLuminaireLongClicked (saveLuminaireView);
			else OnLuminaireSingleClicked (saveLuminaireView);
		}

		private void SetPresets(View source)
		{
			firstLum = source.FindViewById<SaveLuminaireView> (Resource.Id.firstLuminaire);
			secondLum = source.FindViewById<SaveLuminaireView> (Resource.Id.secondLuminaire);
		    thirdLum = source.FindViewById<SaveLuminaireView> (Resource.Id.thirdLuminaire);
			fourthLum = source.FindViewById<SaveLuminaireView> (Resource.Id.fourthLuminaire);

			// All four views share this one nameless placeholder until PresetsAcquiredEvent
			// supplies real presets.
			var defaultPreset = new Talralor.SmartTouch.Model.Preset(null, cachedConfig);
			
			firstLum.Offset = 0;
			firstLum.GrowDim ();
		    firstLum.SetOnLuminaireClickListener (this);
			firstLum.Preset = defaultPreset;

			secondLum.Offset = 1;
			secondLum.GrowDim ();
			secondLum.SetOnLuminaireClickListener (this);
			secondLum.Preset = defaultPreset;

		    thirdLum.Offset = 2;
		    thirdLum.GrowDim ();
		    thirdLum.SetOnLuminaireClickListener (this);
		    thirdLum.Preset = defaultPreset;

			fourthLum.Offset = 3;
			fourthLum.GrowDim ();
			fourthLum.SetOnLuminaireClickListener (this);
			fourthLum.Preset = defaultPreset;
		}

		private void RegisterEvents()
		{
			presetsAcquired = OnGetPresetHandler;
		}

		private void OnLuminaireLongClicked (SaveLuminaireView lum)
		{
			var view = Android.Views.LayoutInflater.From (Activity).Inflate(Resource.Layout.SavePresetPopup, null);
			var editText = view.FindViewById<EditText> (Resource.Id.luminaireName);
			var name = lum.Preset.Name;
            // Prefills the field only with a real name, not when the name is null or equals the
            // press-two-seconds placeholder text.
            if (name != null && !name.Equals(SmartTouch.Core.Localization.Press2Seconds)) editText.Text = lum.Preset.Name;

			new Android.Support.V7.App.AlertDialog.Builder(Activity)
				.SetTitle(SmartTouch.Core.Localization.PopupName)
				.SetView(view)
				.SetPositiveButton(SmartTouch.Core.Localization.PopupSave,
					// ReSharper disable once ImplicitlyCapturedClosure
					async (sender, args) =>
						{
							try
							{
								// Fetches the device's current configuration to save. If reading
								// it fails, nothing is posted and the view keeps its old preset.
								cachedConfig = await SmartTouch.Core.SmartTouchVM.GetInstance().GetConfiguration();
							}
							catch (Exception e)
							{ Console.WriteLine("Exception in reading the configuration" + e); return; }
							var offset = presetOffset + lum.Offset;
							// An empty field falls back to the localized preset word plus the
							// absolute index; for example, index 6 gives that word followed by
							// "-6".
							var text = string.IsNullOrEmpty(editText.Text) ? SmartTouch.Core.Localization.Preset + "-" + offset : editText.Text;
							text = SmartTouch.Core.Localization.ConvertToSuitableName(text);
							// Round-trips the fetched configuration through the Android form and
							// back to produce the configuration sent with the save message.
							var newConfig = SmartTouch.Core.ConfigurationExt.ConvertFromAndroidToTalralorConfig(Utils.FromTalralorToAndroidConfiguration(cachedConfig));

							var savePresetMessage = new SavePresetEvent
							                        {
							                            Sender = this,
							                            Offset = offset,
														Name = text,
														Config = newConfig
							                        };
							MessageBus.Default.Post(savePresetMessage);
							// Updates the view locally right away instead of waiting for presets
							// to be reacquired.
							lum.Preset = new Talralor.SmartTouch.Model.Preset(text, cachedConfig);
						}).SetNegativeButton(SmartTouch.Core.Localization.PopupCancel, OnCanceledClicked).Create().Show();

		}

		private void OnLuminaireSingleClicked (SaveLuminaireView lum)
		{
			System.Console.WriteLine (lum.Preset.ToString ());
			var message = MessageBus.Default;

			// Carries the preset's configuration and its absolute index, which is presetOffset
			// plus the view's slot.
			var presetMessage = new PresetSelectedEvent
			                    {
									Sender = this,
			                        Config = lum.Preset.Configuration,
			                        PresetIndex = presetOffset + lum.Offset,
			                    };

			message.Post (presetMessage);
		}

		/// <summary>
		/// Reads four consecutive entries starting at presetOffset, so the array needs at least
		/// presetOffset + 4 elements.
		/// </summary>
		private void OnGetPresets(Preset[] presets)
		{
			System.Console.WriteLine (presets[presetOffset + firstLum.Offset] + presetOffset.ToString ());
			System.Console.WriteLine (presets[presetOffset + secondLum.Offset] + presetOffset.ToString ());
			System.Console.WriteLine (presets[presetOffset + thirdLum.Offset] + presetOffset.ToString ());
			System.Console.WriteLine (presets[presetOffset + fourthLum.Offset] + presetOffset.ToString ());

			// View updates go through RunOnUiThread so they run on the UI thread, whichever thread
			// delivered the bus event.
			Activity.RunOnUiThread(() =>
			{
				firstLum.Preset = presets[presetOffset + firstLum.Offset];
				secondLum.Preset = presets[presetOffset + secondLum.Offset];
				thirdLum.Preset = presets[presetOffset + thirdLum.Offset];
				fourthLum.Preset = presets[presetOffset + fourthLum.Offset];
			});
		}

		public void OnScrollDownClick (object sender, EventArgs e)
		{
			var message = MessageBus.Default;

			// The object initializer uses the parameterless constructor, so the property setters
			// create the event's data array.
			var scrollMessage = new PageScrollEvent
			                    {
			                        Sender = this,
									FromListener = true,
									Direction = ScrollDirection.Down
			                    };

			message.Post (scrollMessage);
		}

		public void OnScrollUpClick (object sender, EventArgs e)
		{
			var message = MessageBus.Default;

			var scrollMessage = new PageScrollEvent
			                    {
			                        Sender = this,
									FromListener = true,
									Direction = ScrollDirection.Up
			                    };

			message.Post (scrollMessage);
		}

		private void OnGetPresetHandler (object sender, MessageBusEvent messageBusEvent)
		{
			// Registered only for PresetsAcquiredEvent, so the cast is expected to succeed.
			OnGetPresets ((messageBusEvent as PresetsAcquiredEvent).Presets);
		}

		private static void OnCanceledClicked (object sender, DialogClickEventArgs e)
		{
			// Dismisses only when the sender is an AlertDialog.
			var dialog = sender as AlertDialog;
			if (dialog != null) dialog.Dismiss ();
		}
	}
}
