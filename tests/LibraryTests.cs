/*
 * Runs the library's SmartTouch model against simulated BLE peripherals, without the app, and
 * checks connection states, the preset list, configuration writes and RSSI figures. Each test gets
 * a new class instance, so it starts with a fresh luminaire in range, empty records and an
 * announcement count of zero. Start hooks the model's events into those records before starting
 * the model, and Dispose stops every model the test started. WaitFor polls for asynchronous
 * results for up to five seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talralor.BleLibrary;
using Talralor.SmartTouch.Model;
using Xunit;
using Touch = Talralor.SmartTouch.Model.SmartTouch;

namespace SmartTouch.Tests
{
    public class LibraryTests : IDisposable
    {
        private const string Base = "-86e9-11e5-9555-0002a5d5c51b";
        /// <summary>
        /// An untouched luminaire starts with configuration 50,50,50 and empty slots.
        /// </summary>
        private readonly SmartTouchLuminaire luminaire = new SmartTouchLuminaire { InRange = true };
        private readonly List<Touch> started = new List<Touch>();
        private readonly List<PeripheralState> states = new List<PeripheralState>();
        /// <summary>
        /// Incremented with Interlocked, as the event may be raised off the test thread.
        /// </summary>
        private int announced;

        public void Dispose()
        {
            // xUnit calls Dispose after each test, pass or fail, so no started model is left
            // running.
            started.ForEach(t => t.Stop());
        }

        /// <summary>
        /// Checks every 10 ms for up to five seconds, then asserts the condition once more, so a
        /// timeout fails the test instead of letting it go on.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        private Touch Start(SimulatedPeripheral device)
        {
            var touch = new Touch(device);
            touch.PresetListUpdated += (s, e) => Interlocked.Increment(ref announced);
            touch.StateChanged += (s, e) => states.Add(e.NewState);
            started.Add(touch);
            touch.Start();
            return touch;
        }

        // Started, Ready and its preset list loaded and announced
        private Touch Connect(SimulatedPeripheral device)
        {
            var touch = Start(device);
            WaitFor(() => touch.State == PeripheralState.Ready && announced > 0);
            return touch;
        }

        private static string Text(byte[] data) => string.Join(",", data);

        /// <summary>
        /// Uses the same order the luminaire stores its bytes in, so it compares directly with Text
        /// of the raw configuration.
        /// </summary>
        private static string Text(Configuration c) => c.Brightness + "," + c.Temperature + "," + c.Direction;

        [Fact]
        public void ConnectsReadsRevisionsAndReconnectsAfterGoingAway()
        {
            var touch = Connect(luminaire);
            // 2a26 and 2a28 are the standard GATT firmware and software revision strings; the
            // simulated luminaire answers 1.0.0 and 2.1.0.
            Assert.Equal("1.0.0", touch.FirmwareRevision);
            Assert.Equal("2.1.0", touch.SoftwareRevision);

            luminaire.InRange = false;
            // Checked with no wait: the test expects the Disconnected state and the dropped list
            // right after the setter.
            Assert.Equal(PeripheralState.Disconnected, touch.State);
            Assert.Null(touch.PresetList);
            luminaire.InRange = true;
            // On reconnecting, the list is loaded and announced again, so the count reaches 2.
            WaitFor(() => touch.State == PeripheralState.Ready && announced == 2);
        }

        [Fact]
        public void LuminaireMissingACharacteristicEndsFaulted()
        {
            var device = new SimulatedPeripheral { InRange = true };
            // Only characteristics 02 to 06, each answering 1,1,1; without the control point, the
            // connection must end Faulted and never pass through Ready.
            var service = device.AddService("daecad00" + Base);
            // no control point (…01)
            for (var i = 2; i <= 6; i++)
            {
                service.AddCharacteristic("daecad0" + i + Base, () => new byte[] { 1, 1, 1 }, d => { });
            }
            var touch = Start(device);
            WaitFor(() => touch.State == PeripheralState.Faulted);
            Assert.DoesNotContain(PeripheralState.Ready, states);
        }

        [Fact]
        public void BusyLuminaireEndsFaultedAndConnectsWhenFree()
        {
            // Busy makes every access fail. Clearing it raises a change, which the model must take
            // as a cue to connect again, announcing its list once.
            luminaire.Busy = true;
            var touch = Start(luminaire);
            WaitFor(() => touch.State == PeripheralState.Faulted);
            Assert.DoesNotContain(PeripheralState.Ready, states);
            luminaire.Busy = false;
            WaitFor(() => touch.State == PeripheralState.Ready && announced == 1);
        }

        [Fact]
        public async Task LeavingReadyDuringThePresetLoadKeepsNoListAndDoesNotHang()
        {
            var reading = new ManualResetEventSlim();
            var answer = new ManualResetEventSlim();
            var device = new SimulatedPeripheral { InRange = true };
            var service = device.AddService("daecad00" + Base);
            for (var i = 1; i <= 5; i++)
            {
                service.AddCharacteristic("daecad0" + i + Base, () => new byte[] { 1, 1, 1 }, d => { });
            }
            // one preset, whose name is read last
            service.AddCharacteristic("daecad06" + Base, () => { reading.Set(); answer.Wait(); return new byte[] { 65 }; }, d => { });
            var touch = Start(device);
            // Once the name read has begun, the model is stopped from another task while the read
            // is held, and only then is the read let go.
            WaitFor(() => reading.IsSet);

            // Run on a task so this thread can release the read; awaiting it shows that Stop
            // returns.
            var stop = Task.Run(touch.Stop);
            Thread.Sleep(100);
            answer.Set();
            await stop;
            Thread.Sleep(100);
            // The name that arrives after the stop must not produce a list.
            Assert.Null(touch.PresetList);

            // a load that fails while Ready tears down, and the state change goes through
            device = new SimulatedPeripheral { InRange = true };
            service = device.AddService("daecad00" + Base);
            for (var i = 1; i <= 6; i++)
            {
                // With a null read function, every read throws, so loading the presets fails.
                service.AddCharacteristic("daecad0" + i + Base, null, d => { });
            }
            var faulted = new ManualResetEventSlim();
            // Subscribed after Start, so the test passes only if a Faulted change is raised after
            // that.
            Start(device).StateChanged += (s, e) => { if (e.NewState == PeripheralState.Faulted) faulted.Set(); };
            WaitFor(() => faulted.IsSet);
        }

        [Fact]
        public void UnprogrammedLuminaireGetsWorkDinnerLunch()
        {
            var presets = Connect(luminaire).PresetList;
            Assert.Equal(12, presets.Length);
            // Slots 0 to 2 get Work, Dinner and Lunch, and slot 3 stays empty with 0,0,0; Show
            // proves they were written to the luminaire too.
            Assert.Equal(new[] { "Work 100,100,50", "Dinner 50,1,90", "Lunch 75,45,10", " 0,0,0" },
                presets.Take(4).Select(p => p.Name + " " + Text(p.Configuration)));
            Assert.Equal(1, announced);
            Assert.Contains("0: Work 100,100,50\n1: Dinner 50,1,90\n2: Lunch 75,45,10\n3:  0,0,0\n", luminaire.Show());
        }

        [Fact]
        public async Task ProgrammedLuminaireIsLeftAsItIs()
        {
            var first = Connect(luminaire);
            // slot 0 emptied again: slots 1 and 2 still make it a programmed luminaire
            await first.WritePresetName(0, "");
            await first.WritePresetConfiguration(0, new Configuration(0, 0, 0));
            // Stopped before the second model starts, so only one model talks to the luminaire.
            first.Stop();
            var before = luminaire.Show();

            // Reset so that Connect waits for the second model's announcement, not the first's.
            announced = 0;
            var second = Connect(luminaire);
            Assert.Equal(before, luminaire.Show());
            Assert.Equal("", second.PresetList[0].Name);
            // 0,0,0 lies outside 1 to 100, so the emptied slot reads back as invalid.
            Assert.False(second.PresetList[0].Configuration.Valid);
            Assert.Equal("Dinner", second.PresetList[1].Name);
        }

        [Fact]
        public async Task ReadsAppliesAndWritesConfigurationsAndPresets()
        {
            var touch = Connect(luminaire);
            // 50,50,50 is the configuration a fresh simulated luminaire starts with.
            Assert.Equal("50,50,50", Text(await touch.ReadConfiguration()));

            await touch.ApplyConfigurationAsync(new Configuration(20, 30, 40));
            Assert.Equal("20,30,40", Text(luminaire.Configuration));

            await touch.WritePresetName(5, "Read");
            await touch.WritePresetConfiguration(5, new Configuration(10, 60, 90));
            Assert.Contains("\n5: Read 10,60,90\n", luminaire.Show());
            Assert.Equal("Read", touch.PresetList[5].Name);

            // Applying preset 5 makes the luminaire copy slot 5 into its current configuration,
            // read back here as 10,60,90.
            await touch.ApplyPreset(5);
            Assert.Equal("10,60,90", Text(await touch.ReadConfiguration()));
        }

        [Fact]
        public async Task PresetWritesOutsideTheListThrow()
        {
            var touch = Connect(luminaire);
            // With twelve slots the indexes run from 0 to 11, so 12 and -1 are both out of range.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => touch.WritePresetName(12, "Late"));
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => touch.WritePresetConfiguration(-1, new Configuration(1, 1, 1)));
        }

        [Fact]
        public void ApplyConfigurationSendsOnlyTheNewestWaitingOneAndSkipsInvalidOnes()
        {
            var touch = Connect(luminaire);
            // 10 goes out at once; 20 and then 30 wait while it is in flight, and 30 replaces 20.
            touch.ApplyConfiguration(new Configuration(10, 10, 10));
            touch.ApplyConfiguration(new Configuration(20, 20, 20));
            touch.ApplyConfiguration(new Configuration(30, 30, 30));
            // skipped: it must not take the place of 30,30,30
            touch.ApplyConfiguration(new Configuration(40, 0, 40));

            // Starts from the value before any write lands, 50,50,50, and records each change seen
            // over 500 ms, polled every millisecond.
            var seen = new List<string> { Text(luminaire.Configuration) };
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 500)
            {
                var now = Text(luminaire.Configuration);
                if (now != seen.Last()) seen.Add(now);
                Thread.Sleep(1);
            }
            // 20,20,20 is never sent, and 40,0,40, invalid because of its temperature 0, is
            // neither sent nor kept in place of 30.
            Assert.Equal(new[] { "50,50,50", "10,10,10", "30,30,30" }, seen);

            // a write and a waiting one lost to a disconnect hold back none after connecting again
            touch.ApplyConfiguration(new Configuration(60, 60, 60));
            touch.ApplyConfiguration(new Configuration(70, 70, 70));
            // The luminaire leaves range while 60 is in flight and 70 waits; neither may hold back
            // the write of 80 after reconnecting.
            luminaire.InRange = false;
            Thread.Sleep(100);
            luminaire.InRange = true;
            WaitFor(() => touch.State == PeripheralState.Ready);
            touch.ApplyConfiguration(new Configuration(80, 80, 80));
            WaitFor(() => Text(luminaire.Configuration) == "80,80,80");
        }

        [Fact]
        public void AverageRssiNeedsFourSamplesAndMaxRssiFollows()
        {
            var touch = Connect(luminaire);
            var average = new List<int>();
            var max = new List<int>();
            touch.AverageRssiUpdated += (s, e) => average.Add(e.Rssi);
            touch.MaxRssiUpdated += (s, e) => max.Add(e.Rssi);

            // Each sample raises both events. The average stays 0 until four samples are held and
            // then becomes (-50 - 60 - 70 - 80) / 4 = -65; the max is the least negative sample,
            // -50.
            touch.AddRssi(-50);
            touch.AddRssi(-60);
            touch.AddRssi(-70);
            Assert.Equal(0, touch.AverageRssi);
            Assert.Equal(-50, touch.MaxRssi);
            touch.AddRssi(-80);
            Assert.Equal(-65, touch.AverageRssi);
            Assert.Equal(new[] { 0, 0, 0, -65 }, average);
            Assert.Equal(new[] { -50, -50, -50, -50 }, max);
        }

        [Fact]
        public void RssiSamplesOlderThanFiveSecondsAreDropped()
        {
            var touch = Connect(luminaire);
            touch.AddRssi(-40);
            touch.AddRssi(-40);
            touch.AddRssi(-40);
            // Sleeps past five seconds so the three -40 samples age out; otherwise the max would
            // stay at -40.
            Thread.Sleep(5200);
            touch.AddRssi(-70);
            Assert.Equal(-70, touch.MaxRssi);
            touch.AddRssi(-80);
            touch.AddRssi(-80);
            touch.AddRssi(-80);
            // Only the four newer samples remain: (-70 - 80 - 80 - 80) / 4 = -77.5, reported as
            // -77.
            Assert.Equal(-77, touch.AverageRssi);
        }

        [Fact]
        public void ConfigurationIsValidOnlyWithin1To100()
        {
            // Brightness, temperature and direction must each lie in 1 to 100; each false case
            // puts just one of them outside that range.
            Assert.True(new Configuration(1, 100, 1).Valid);
            Assert.True(new Configuration(100, 1, 100).Valid);
            Assert.False(new Configuration(0, 50, 50).Valid);
            Assert.False(new Configuration(101, 50, 50).Valid);
            Assert.False(new Configuration(50, 0, 50).Valid);
            Assert.False(new Configuration(50, 101, 50).Valid);
            Assert.False(new Configuration(50, 50, 0).Valid);
            Assert.False(new Configuration(50, 50, 101).Valid);
        }
    }
}
