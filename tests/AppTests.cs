/*
 * Drives the whole app through the host's text commands and checks three things: the screen text
 * those commands return, the simulated luminaire beside the app and the view model's state. A
 * static constructor starts the app once for the class and keeps its first screen and the answer
 * to the permission dialog, so the launch can be checked whatever test runs first. All tests share
 * that one running app and luminaire and run one at a time. Each test brings the luminaire into
 * the state it needs, mostly through Connect. Polling helpers wait for asynchronous results
 * instead of using fixed delays.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using DSoft.Messaging;
using SmartTouch.Core;
using SmartTouch.Droid;
using Talralor.SmartTouch.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SmartTouch.Tests
{
	// The app runs once a process, started by the host as Android starts it; each test sets up the world it needs.
	public class AppTests
	{
		/// <summary>
		/// Captured once by the static constructor, before any test has changed the app.
		/// </summary>
		static readonly string startScreen, permissionAnswer;

		static AppTests()
		{
			Device.Start();
			startScreen = Run("screen");
			// The permission dialog is answered here, so no test finds it still open.
			permissionAnswer = Run("dialog positive");
		}

		static string Run(string command)
		{
			return Device.Execute(command);
		}

		/// <summary>
		/// Polls the screen every 100 ms, up to 100 times (about ten seconds), and returns the
		/// first screen that holds all the texts; on timeout it throws with the last screen in the
		/// message, so a failure shows what was there.
		/// </summary>
		static string WaitFor(params string[] texts)
		{
			var screen = "";
			for (var i = 0; i < 100; i++)
			{
				screen = Run("screen");
				if (texts.All(screen.Contains))
					return screen;
				Thread.Sleep(100);
			}
			throw new Exception($"not shown: {string.Join(", ", texts)}\n{screen}");
		}

		/// <summary>
		/// Polls the luminaire's slot list up to 50 times, 100 ms apart, then asserts once more, so
		/// a timeout fails the test instead of passing silently.
		/// </summary>
		static void WaitForSlot(string slot)
		{
			for (var i = 0; i < 50 && !Run("luminaire show").Contains(slot); i++)
				Thread.Sleep(100);
			Assert.Contains(slot, Run("luminaire show"));
		}

		/// <summary>
		/// Same polling as WaitForSlot, but compares the luminaire's current configuration byte by
		/// byte with SequenceEqual.
		/// </summary>
		static void WaitForLuminaire(params byte[] configuration)
		{
			for (var i = 0; i < 50 && !Device.Luminaire.Configuration.SequenceEqual(configuration); i++)
				Thread.Sleep(100);
			Assert.Equal(configuration, Device.Luminaire.Configuration);
		}

		// Connects anew: the dashboard shows the luminaire's configuration and the presets are loaded.
		static void Connect()
		{
			Run("bluetooth on");
			// Going away and then near makes the luminaire drop out and come back, so a connection
			// that is already up is rebuilt and the dashboard reloads.
			Run("luminaire away");
			Run("luminaire near");
			var configuration = Device.Luminaire.Configuration;
			// The luminaire keeps brightness, temperature and direction in that order, so the
			// temperature slider is checked against byte 1 and the brightness slider against byte
			// 0; for 50,50,50 each slider must show 50/100.
			WaitFor("page 1", "#scrollButton", $"#temperatureSeekBar {configuration[1]}/100", $"#brightnessSeekBar {configuration[0]}/100", $"#rotationSeekBar {configuration[2]}/100");
		}

		[Fact]
		public void StartsOnTheDashboardAndAsksForLocation()
		{
			// Checks the captured launch rather than the current screen, since other tests may
			// already have run.
			Assert.Contains("page 1", startScreen);
			Assert.Contains("\"Invisible\"", startScreen);
			Assert.Contains("dialog: Location permission", startScreen);
			Assert.Contains("permission requested: android.permission.ACCESS_FINE_LOCATION", permissionAnswer);

			// With location off, a pause and resume bring up the location service dialog.
			Run("location off");
			Run("pause");
			Run("resume");
			WaitFor("dialog: Location service");
			var answer = Run("dialog positive");
			// Location is turned back on before the assert, so a failure here does not leave it
			// off for the tests that follow.
			Run("location on");
			Assert.Contains("intent: android.settings.LOCATION_SOURCE_SETTINGS", answer);
		}

		[Fact]
		public void DashboardFollowsTheConnection()
		{
			Run("luminaire away");
			Run("pause");
			Run("resume");
			WaitFor("\"Invisible\"");
			// With the luminaire out of range, a pause and resume leave the view model back in its
			// Initial state.
			Assert.Equal(SmManagerState.Initial, SmartTouchVM.GetInstance().State);

			Run("luminaire busy");
			// Read at once, before the connection attempt has resolved, the screen must show
			// Connecting.
			Assert.Contains("\"Connecting\"", Run("screen"));
			WaitFor("\"Busy\"");
			Assert.Equal(SmManagerState.SmartTouchError, SmartTouchVM.GetInstance().State);

			// busy again as it starts: the configuration read fails, and the app goes on
			Action<SmManagerState?, SmManagerState> busyOnStarted = (previous, state) => Device.Luminaire.Busy |= state == SmManagerState.Started;
			SmartTouchVM.GetInstance().StateChanged += busyOnStarted;
			Run("luminaire near");
			WaitFor("\"Busy\"");
			// Unsubscribed so later connections, in this test and in others, are not made busy.
			SmartTouchVM.GetInstance().StateChanged -= busyOnStarted;

			Connect();
			Assert.Equal(SmManagerState.Started, SmartTouchVM.GetInstance().State);
			Run("tap discoverButton");
			Run("luminaire away");
			// After the dashboard has moved on to the presets, losing the luminaire brings the app
			// back to page 1.
			var screen = WaitFor("\"Get closer\"");
			Assert.StartsWith("page 1", screen);
			// While the luminaire is disconnected, a swipe up does not leave page 1.
			Run("swipe up");
			Assert.StartsWith("page 1", Run("screen"));

			Connect();
			Run("bluetooth off");
			// Bluetooth off shows its own prompt; Connect switches Bluetooth on again anyway.
			WaitFor("\"Turn on Bluetooth\"");
			Run("bluetooth on");
			Connect();
		}

		[Fact]
		public void SlidersSetTheLuminaireAndThePreview()
		{
			Connect();
			// A temperature of 0 is raised to 1 on the way to the luminaire, so the expected bytes
			// are brightness 100, temperature 1, direction 50.
			Run("seek temperatureSeekBar 0");
			Run("seek brightnessSeekBar 100");
			Run("seek rotationSeekBar 50");

			WaitForLuminaire(100, 1, 50);
			// Only the first six alpha values are compared, in the order they appear on the
			// screen.
			var alphas = Regex.Matches(Run("screen"), @"alpha=(\S+)").Select(m => m.Groups[1].Value).Take(6);
			Assert.Equal(new[] { "0.00", "1.00", "1.00", "1.00", "0.00", "1.00" }, alphas);
		}

		[Fact]
		public void PresetPagesShowTheLuminairesSlots()
		{
			Connect();
			Run("tap discoverButton");
			// Work, Dinner and Lunch are the names an unprogrammed luminaire is given in slots 0
			// to 2.
			var screen = WaitFor("page 2", "\"Work\"", "\"Dinner\"", "\"Lunch\"", "\"Press 2 seconds\"");
			Assert.Contains("#scrollButton", screen);
		}

		[Fact]
		public void TappedPresetIsAppliedAndShownOnTheDashboard()
		{
			Connect();
			Run("tap discoverButton");
			WaitFor("page 2", "\"Lunch\"");
			// The third tile of page 2 is slot 2, Lunch, stored as brightness 75, temperature 45
			// and direction 10; the luminaire must take it as its current configuration.
			Run("tap thirdLuminaire");
			WaitForLuminaire(75, 45, 10);

			Run("swipe down");
			// Back on the dashboard, the sliders must follow the applied preset: temperature 45
			// and brightness 75.
			WaitFor("page 1", "#temperatureSeekBar 45/100", "#brightnessSeekBar 75/100", "#rotationSeekBar 10/100");
		}

		[Fact]
		public void LongPressSavesTheCurrentConfigurationUnderAName()
		{
			Connect();
			// Taken before saving, since each save stores the current configuration.
			var current = string.Join(",", Device.Luminaire.Configuration);
			Run("tap discoverButton");
			Run("swipe up");
			WaitFor("page 3");

			// Page 3 starts at slot 4, so its first, second and third tiles are slots 4, 5 and 6.
			Run("longtap firstLuminaire");
			Run("type luminaireName Bedroom");
			Assert.Contains("dialog: Name", Run("screen"));
			Run("dialog positive");
			WaitForSlot($"4: Bedroom {current}");
			Run("longtap secondLuminaire");
			// With no name typed, the slot is saved as Preset-5, a name that carries its slot
			// number.
			Run("dialog positive");
			WaitForSlot($"5: Preset-5 {current}");
			Run("longtap thirdLuminaire");
			Run("type luminaireName Kitchen");
			// Cancelling leaves slot 6 empty: an empty name, then 0,0,0.
			Run("dialog negative");

			WaitFor("\"Bedroom\"", "\"Preset-5\"");
			Assert.Contains("6:  0,0,0", Run("luminaire show"));
			Assert.Equal("Bedroom", SmartTouchVM.GetInstance().GetPresets()[4].Name);

			// Save once the luminaire has gone, or as it goes: nothing is saved, and the app goes on
			var errors = new StringWriter();
			var console = Console.Error;
			// Console.Error is captured so that any error the app writes while the luminaire goes
			// away makes the test fail.
			Console.SetError(errors);
			// First case: the save dialog for slot 6 is confirmed only after the luminaire has
			// gone.
			Run("longtap thirdLuminaire");
			Run("luminaire away");
			Run("dialog positive");
			Connect();
			Run("tap discoverButton");
			// Second case: the luminaire leaves range from inside the SavePresetEvent handler,
			// while the save for slot 3 (the fourth tile of page 2) is under way.
			Action<object, MessageBusEvent> goAway = (sender, e) => Device.Luminaire.InRange = false;
			MessageBus.Default.Register<SavePresetEvent>(goAway);
			Run("longtap fourthLuminaire");
			Run("dialog positive");
			WaitFor("\"Get closer\"");
			MessageBus.Default.DeRegister<SavePresetEvent>(goAway);
			// Gives a late write time to land before the slots are read.
			Thread.Sleep(100);
			var slots = Run("luminaire show");
			// Restored before the asserts, so a failure does not leave the console redirected.
			Console.SetError(console);
			Assert.Equal("", errors.ToString());
			Assert.Contains("3:  0,0,0", slots);
			Assert.Contains("6:  0,0,0", slots);
		}

		[Fact]
		public async Task WritePresetAnnouncesTheLuminairesNewList()
		{
			Connect();
			var vm = SmartTouchVM.GetInstance();
			Preset[] announced = null;
			// The handler copies the list at the moment of the announcement, so the asserts check
			// what was announced.
			Action announce = () => announced = vm.GetPresets();
			vm.OnPresetsUpdated += announce;
			// Configuration takes brightness, temperature and direction in that order, so 30 is
			// the temperature the assert expects.
			await vm.WritePreset(7, "Desk", new Talralor.SmartTouch.Model.Configuration(20, 30, 40));
			vm.OnPresetsUpdated -= announce;

			Assert.Equal("Desk", announced[7].Name);
			Assert.Equal(30, announced[7].Configuration.Temperature);
			Assert.Contains("7: Desk 20,30,40", Run("luminaire show"));
		}

		[Fact]
		public void SwipesAndScrollButtonsMoveBetweenPages()
		{
			Connect();
			Run("tap discoverButton");
			Assert.StartsWith("page 2", Run("screen"));
			Run("swipe up");
			Run("swipe up");
			Assert.StartsWith("page 4", Run("screen"));
			Run("swipe down");
			// A swipe down on page 4 on its own leaves the app there; after the scroll button, the
			// next swipe down goes to page 3.
			Assert.StartsWith("page 4", Run("screen"));
			Run("tap scrollButton");
			Run("swipe down");
			Assert.StartsWith("page 3", Run("screen"));
			Run("swipe down");
			Run("swipe down");
			Assert.StartsWith("page 1", Run("screen"));
		}

		[Fact]
		public void InfoPageShowsVersionsAndOpensTermsAndSite()
		{
			Connect();
			Run("tap discoverButton");
			// From page 2, two swipes down pass the dashboard and reach the info page, page 0.
			Run("swipe down");
			Run("swipe down");
			// 2.1.0 is what the simulated luminaire reports as its software revision.
			WaitFor("page 0", "\"App version: 1.0 (1)\"", "\"Luminaire software: 2.1.0\"");

			Assert.Matches(@"intent: android.intent.action.VIEW data=file://\S+/disclaimer.pdf type=application/pdf", Run("tap termsButton"));
			Assert.Contains("intent: android.intent.action.VIEW data=http://www.vendor-site.example", Run("tap webSiteButton"));
		}

		[Fact]
		public void PauseSleepsTheLuminaireAndResumeConnectsAgain()
		{
			Connect();
			// Pausing drops the connection at once: the screen and the Deactivated state are
			// checked without waiting.
			Run("pause");
			Assert.Contains("\"Get closer\"", Run("screen"));
			Assert.Equal(SmManagerState.Deactivated, SmartTouchVM.GetInstance().State);
			Run("resume");
			WaitFor("page 1", "#temperatureSeekBar", "#scrollButton");
		}
	}
}
