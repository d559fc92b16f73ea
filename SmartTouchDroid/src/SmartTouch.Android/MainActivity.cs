/*
 * Hosts a five-page vertical pager and links it to the shared SmartTouchVM instance and the
 * default message bus. OnCreate builds the pager, opens it on page 1 and registers three bus
 * handlers, which OnDestroy removes. OnResume subscribes to view-model events and resumes the view
 * model, and OnPause undoes both. Manager state changes are reposted as SmartTouchStateEvent. For
 * Started, the configuration is fetched first. Error states send the pager to page 1 and lock
 * swiping until presets arrive. Bus requests to scroll, save a preset or apply a preset become
 * pager moves or view-model calls.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Talralor.SmartTouch.Model;
using DSoft.Messaging;
using SmartTouch.Core;

namespace SmartTouch.Droid
{
	[Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : AppCompatActivity
	{

		VerticalViewPager   mViewPager;
		PagerListener		mListener;

		/// <summary>
		/// The handlers are kept in fields so that the same delegate instances given to Register
		/// can be passed to DeRegister in OnDestroy.
		/// </summary>
		Action<object, MessageBusEvent>		PageScroll_Handler;
		Action<object, MessageBusEvent>     SavePreset_Handler;
		Action<object, MessageBusEvent>     PresetSelected_Handler;

		SmartTouchVM		vm;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.activity_main);
		    mViewPager = FindViewById<VerticalViewPager>(Resource.Id.vertical_viewPager);
		    mViewPager.Adapter = new VerticalPagerAdapter(SupportFragmentManager);
			// The adapter has five pages, so a limit of 5 keeps every other page created and
			// avoids rebuilding fragments while scrolling.
			mViewPager.OffscreenPageLimit = 5;
		    // Index 1 is the dashboard fragment, which is also where ScrollPagerToDashboard
		    // returns.
		    mViewPager.CurrentItem = 1;
		    mListener = new PagerListener();
		    mViewPager.SetOnPageChangeListener(mListener);
			PageScroll_Handler   = MessageBus_UpdateScrollListener;
            SavePreset_Handler = (sender, e) => MessageBus_SavePresetEvent(sender, e);
            PresetSelected_Handler = (sender, e) => MessageBus_PresetSelectedEvent(sender, e);
			MessageBus.Default.Register<PageScrollEvent>(PageScroll_Handler);
            MessageBus.Default.Register<SavePresetEvent>(SavePreset_Handler);
            MessageBus.Default.Register<PresetSelectedEvent>(PresetSelected_Handler);
		}

		protected override void OnResume()
		{
            base.OnResume();

            AppPermission.RequestLocation_Android6(this);
		    vm = SmartTouchVM.GetInstance();
			vm.StateChanged += Vm_StateChanged;
            vm.OnPresetsUpdated += Presets_Handler;
            vm.Resume();
            // Handles the current state right away, so the pages receive it even if no
            // StateChanged event follows.
            StateChange_Handler(vm.State);
        }

		protected override void OnPause()
		{
            vm.StateChanged -= Vm_StateChanged;
            vm.OnPresetsUpdated -= Presets_Handler;
			vm.Suspend();
            base.OnPause();
		}

		protected override void OnDestroy()
		{
			MessageBus.Default.DeRegister<PageScrollEvent>(PageScroll_Handler);
			MessageBus.Default.DeRegister<SavePresetEvent>(SavePreset_Handler);
			MessageBus.Default.DeRegister<PresetSelectedEvent>(PresetSelected_Handler);
			base.OnDestroy();
		}

		void PagerListener_PageScroll(PageScrollEvent e)
		{
		    // True when the current index is the last attached child view: with 5 children, item 4
		    // gives 4 + 1 == 5.
		    bool swipeToTop = (mViewPager.CurrentItem + 1) == mViewPager.ChildCount;
            // Sets SwipeToTop to false only for a listener event pointing Down while on item 1,
            // and to true otherwise.
            mViewPager.SwipeToTop = !((swipeToTop || mViewPager.CurrentItem == 1) && e.FromListener && e.Direction == ScrollDirection.Down && mViewPager.CurrentItem == 1);
			// On the last page, the direction alone decides: Up allows swiping to the top and Down
			// forbids it.
			if (swipeToTop)
                mViewPager.SwipeToTop = e.Direction == ScrollDirection.Up;

			// Events from the page listener only update the swipe flag, and only bus requests move
			// the pager.
			if (e.FromListener)
				return;

            // Any direction other than Down moves one page forward, and Down moves one page back.
            // From the last page, either direction jumps to page 1; for example, item 2 with Down
            // goes to item 1.
            if (e.Direction != ScrollDirection.Down)
		        mViewPager.CurrentItem = swipeToTop ? 1 : mViewPager.CurrentItem + 1;
		    else
				mViewPager.CurrentItem = swipeToTop ? 1 : mViewPager.CurrentItem - 1;
		}

		void ScrollPagerToDashboard()
		{
			mViewPager.CurrentItem = 1;
		}

		void Vm_StateChanged(SmManagerState? oldState, SmManagerState newState)
		{
            // A repeated report of the same state is ignored, while a null old state always
            // passes.
            if (oldState.HasValue && oldState.Value == newState)
                return;
            StateChange_Handler(newState);
		}

		void StateChange_Handler(SmManagerState state)
		{
            try
            {
                switch (state)
                {
                    case SmManagerState.Started:
                        PublishConfiguration(state);
                        break;
                    case SmManagerState.Initial:
                    case SmManagerState.Initialized:
                        MessageBus.Default.Post(new SmartTouchStateEvent { Sender = this, State = state });
                        break;
                    case SmManagerState.Deactivated:
                    case SmManagerState.BluetoothError:
                    case SmManagerState.SmartTouchError:
                        MessageBus.Default.Post(new SmartTouchStateEvent { Sender = this, State = state });
                        // Pager changes run on the UI thread. Swipe stays off until
                        // Presets_Handler turns it back on.
                        RunOnUiThread(() =>
                        {
                            ScrollPagerToDashboard();
                            mViewPager.Swipe = false;
                        });
                        break;
                }
            }
            catch (Exception e)
            { Console.WriteLine("Exception in state handler" + e); }
		}

		/// <summary>
		/// Clears SwipeToTop before awaiting. Errors are logged here because an async void method
		/// gives the caller nothing to catch. The configuration is converted to the Android form
		/// and back before it is posted.
		/// </summary>
		async void PublishConfiguration(SmManagerState state)
		{
			mViewPager.SwipeToTop = false;
			try
			{
				var config = await vm.GetConfiguration();
				var androidConfig = config.ToAndroidConfiguration();
				var stateEvent = new SmartTouchStateEvent { Sender = this, State = state, Config = androidConfig.FromAndroidToTalralorConfiguration() };
				MessageBus.Default.Post(stateEvent);
			}
			catch (Exception e)
			{ Console.WriteLine("Exception in publishing the configuration" + e); }
		}

	    void Presets_Handler()
		{
			MessageBus.Default.Post(new PresetsAcquiredEvent { Sender = this, Presets = vm.GetPresets().FromTalralorToAndroidPresets() });
			// Re-enables swiping, which the error states switched off.
			mViewPager.Swipe = true;
		}

		void MessageBus_UpdateScrollListener(object sender, MessageBusEvent e)
		{
		    RunOnUiThread(() =>
		    {
		        // Detaches the listener so page changes made here do not reach mListener, then
		        // reattaches it afterwards.
		        mViewPager.SetOnPageChangeListener(null);
		        PagerListener_PageScroll(e as PageScrollEvent);
		        mViewPager.SetOnPageChangeListener(mListener);
		    });
		}

		async void MessageBus_SavePresetEvent(object sender, MessageBusEvent e)
		{
			try
			{
				// Write failures are logged rather than propagated, since nothing awaits this
				// async void handler.
				await vm.WritePreset((e as SavePresetEvent).Offset, (e as SavePresetEvent).Name, (e as SavePresetEvent).Config);
			}
			catch (Exception exception)
			{ Console.WriteLine("Exception in saving the preset" + exception); }
		}

        void MessageBus_PresetSelectedEvent(object sender, MessageBusEvent e)
		{
			vm.ApplyPreset((e as PresetSelectedEvent).PresetIndex);
		}
	}
}
