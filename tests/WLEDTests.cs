/*
 * These tests run CPLLCWLED over real mDNS, so the constructor refuses to run unless only loopback
 * is up. NewManager makes managers with one-second discovery that log into one shared list and are
 * disposed with the test class. Tests count log lines by prefix and wait on them with WaitFor.
 * Because ap.la returns placeholders, no request reaches a controller, and the expected request
 * lines are built from the same placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Makaretu.Dns;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.Tests
{
    // Every test here reaches mDNS, so it runs only inside ./loopback.sh, and the tests of this class run one at a time.
    public class WLEDTests : IDisposable
    {
        /// <summary>
        /// Managers can log from other threads, so every write and read of the list takes its lock.
        /// </summary>
        readonly List<string> log = new List<string>();
        readonly List<CPLLCWLED> managers = new List<CPLLCWLED>();

        public WLEDTests() { LoopbackOnly.Check(); }

        public void Dispose() { managers.ForEach(m => m.Dispose()); }

        CPLLCWLED NewManager()
        {
            var wled = new CPLLCWLED { discoverySeconds = 1, pollingSeconds = 0 };
            wled.setConsole(line => { lock (log) log.Add(line); });
            managers.Add(wled);
            return wled;
        }

        int Count(string prefix) { lock (log) return log.Count(l => l.StartsWith(prefix)); }

        void WaitFor(Func<bool> done)
        {
            // Checks up to 100 times, 100 ms apart (about 10 s), then asserts, so a missed
            // condition fails the test instead of hanging it.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        // Announces a WLED controller on _wled._tcp, as the device does.
        static ServiceDiscovery Announce(string address, ushort port, string mac)
        {
            // The caller must dispose the result, and a using block ends the announcement when it
            // closes.
            var discovery = new ServiceDiscovery();
            var profile = new ServiceProfile("wled-test", "_wled._tcp", port, new[] { IPAddress.Parse(address) });
            profile.AddProperty("mac", mac);
            discovery.Advertise(profile);
            discovery.Mdns.Start();
            return discovery;
        }

        [Fact]
        public void LinkToExplicitAddresses()
        {
            var events = new List<string>();
            var wled = NewManager();
            wled.onBegin = () => events.Add("begin");
            wled.onEnd = () => events.Add("end");
            wled.onInvalidIP = () => events.Add("invalid");
            wled.onError = e => events.Add("error");
            wled.Link(new[] { " ", "127.0.0.1", "127.0.0.1 ", "127.0.0.2:8080", "wled.local", "::1", "127.0.0.1:70000", "127.0.0.1:0", null });
            Assert.Equal(new[] { "begin", "invalid", "invalid", "invalid", "invalid", "end" }, events);
            Assert.Equal(new[] { "127.0.0.1:80", "127.0.0.2:8080" }, wled.Controllers.Select(c => c.Address + ":" + c.Port));
            Assert.True(wled.isLinked);
            // The manager is linked but not online, since nothing answers on these addresses.
            // Polling starts once for the whole batch.
            Assert.False(wled.isOnline);
            Assert.True(Count("SOLNOTECPolling.Start") == 1);
        }

        [Fact]
        public void NothingToLinkRaisesError()
        {
            string error = null;
            var wled = NewManager();
            wled.onError = e => error = e;
            // Link with no addresses relies on discovery. Since nothing is announced here, it
            // raises onError and adds no controller.
            wled.Link();
            Assert.NotNull(error);
            Assert.Empty(wled.Controllers);
        }

        [Fact]
        public void DiscoveryFindsMovesAndMergesAnnouncedController()
        {
            var wled = NewManager();
            wled.discoverySeconds = 3; // the answer may come late while other tests run
            using (Announce("127.0.0.2", 8080, "AA:BB:CC:DD:EE:FF"))
                wled.Link();
            var found = Assert.Single(wled.Controllers);
            Assert.Equal(("127.0.0.2", 8080), (found.Address, found.Port));
            // The MAC from the TXT record is stored in its normalized form.
            Assert.Equal(WLEDController.NormalizeMAC("AA:BB:CC:DD:EE:FF"), found.MAC);
            using (Announce("127.0.0.3", 8080, "AA:BB:CC:DD:EE:FF"))
                wled.Link(new[] { "127.0.0.3:8080" });
            Assert.Same(found, Assert.Single(wled.Controllers));
            Assert.Equal("127.0.0.3", found.Address);
        }

        [Fact]
        public void PollsRediscoverAndRefreshOfflineControllersEveryTime()
        {
            var wled = NewManager();
            wled.Link(new[] { "127.0.0.1" });
            // A poll's log line starts with this placeholder followed by the address.
            var poll = ap.la(-1209911115) + "127.0.0.1";
            Assert.Equal(1, Count(poll));
            wled.Refresh();
            WaitFor(() => Count(poll) == 2);
            // Each poll also runs light discovery, so two polls log it twice. pollTick -1 marks a
            // controller whose poll went unanswered.
            Assert.Equal(2, Count("SOLNOTECLight.discover"));
            Assert.Equal(-1, wled.Controllers[0].pollTick);
            wled.Refresh();
            WaitFor(() => Count(poll) == 3);
        }

        [Fact]
        public void DisposeStopsPollingAndDisposesControllers()
        {
            var wled = NewManager();
            var added = 0;
            wled.onAdd = d => added++;
            wled.Link(new[] { "127.0.0.1" });
            wled.Dispose();
            // Disposing runs the request that this placeholder stands for once per controller.
            Assert.Equal(1, Count(ap.la(-1209910859) + "127.0.0.1"));
            wled.Refresh();
            wled.addDevice(new SOLNOTECBaseDevice());
            // The pause gives any late background work time to log. The counts show that Refresh
            // and addDevice do nothing after Dispose.
            Thread.Sleep(300);
            Assert.Equal(1, Count("SOLNOTECLight.discover"));
            Assert.Equal(0, added);
        }

        [Fact]
        public void LightAppliesStateAndCommandWithoutAnswerForcesRefresh()
        {
            var wled = NewManager();
            var controller = new WLEDController(wled, "aabbccddeeff", "127.0.0.1", 80);
            var light = new WLEDLight(controller, new JObject());
            var state = new JObject { [ap.la(-1209913342)] = true, [ap.la(-1209910327)] = 51, [ap.la(-1209909831)] = 2,
                [ap.la(-1209910125)] = new JArray { new JObject { [ap.la(-1209909842)] = 1, [ap.la(-1209910097)] = 7, [ap.la(-1209910108)] = new JArray { new JArray { 0, 255, 0 } } } } };
            // Brightness 51 of 255 gives I 0.2, and the colour 0,255,0 gives hue 120 and
            // saturation 1.
            light.agp(state);
            Assert.True(light.isOn);
            Assert.Equal(0.2, light.I, 3);
            Assert.Equal((120.0, 1.0, 1, 7, 2), (light.H, light.S, light.Segment, light.Effect, light.Preset));
            light.isOn = false;
            // The same state again leaves isOn false, so a state equal to the last one applied is
            // skipped.
            light.agp(state);
            Assert.False(light.isOn);
            // A command that gets no answer sets pollTick to -1, forcing a refresh. A preset's
            // setOn does the same.
            light.setOff();
            Assert.Equal(-1, controller.pollTick);
            // After ResetState the same state counts as new and is applied again.
            light.ResetState();
            light.agp(state);
            Assert.True(light.isOn);
            controller.pollTick = 5;
            new WLEDPreset(controller, 3, "Evening").setOn();
            Assert.Equal(-1, controller.pollTick);
        }

        [Fact]
        public void SeedComesFromTheTxtQueryAndEmptyClaimsNothing()
        {
            // parseQueryString takes the mac value from the TXT query and gives an empty string
            // when there is none or the input is null.
            Assert.Equal("aabbccddeeff", WLEDController.parseQueryString("txtvers=1&mac=aabbccddeeff"));
            Assert.Equal(string.Empty, WLEDController.parseQueryString(null));
            Assert.Equal(string.Empty, WLEDController.parseQueryString("txtvers=1"));
            var wled = NewManager();
            var unknown = new WLEDController(wled, "", "127.0.0.1", 80);
            // A controller with an empty seed claims nothing, even an empty seed.
            Assert.False(unknown.claimSeed(""));
            Assert.True(new WLEDController(wled, "aabbccddeeff", "127.0.0.1", 80).claimSeed("aabbccddeeff"));
        }

        [Fact]
        public void ColourConversionsRoundTrip()
        {
            var light = new SOLNOTECLightDevice { R = 255, G = 128, B = 0 };
            SOLNOTECLightDevice.RGBtoHSV(light);
            // The hue is 128/255 × 60 ≈ 30.1, and saturation and intensity are both 1.
            Assert.Equal((30.1, 1.0, 1.0), (Math.Round(light.H, 1), light.S, light.I));
            light.R = light.G = light.B = 0;
            // Converting back reproduces 255, 128 and 0 exactly.
            SOLNOTECLightDevice.HSVtoRGB(light);
            Assert.Equal((255.0, 128.0, 0.0), (light.R, light.G, light.B));
        }
    }
}
