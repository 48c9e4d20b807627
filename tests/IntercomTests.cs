/*
 * These tests drive an intercom through CPLLCSDKOwner with a subclass that only records the
 * commands the base class forwards. Start builds a new owner on the shared settings and device,
 * starts it, and clears the record, so only commands sent by the test remain. Tests read the
 * generated page XML and the feedback properties, invoke actions by key and apply configuration.
 * Setting settings.isDevice to false shows that actions still change the device's fields but no
 * longer send it a command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class IntercomTests
    {
        /// <summary>
        /// No override changes any field, so any state a test sees changed was set outside these
        /// methods.
        /// </summary>
        class Intercom : SOLNOTECIntercomDevice
        {
            public List<string> Told = new List<string>();
            public override void setCall(string name, SOLNOTECIntercomAction action) { Told.Add($"call {name} {action}"); }
            public override void setDial(string number) { Told.Add("dial " + number); }
            public override void setStatus(SOLNOTECIntercomStatus value) { Told.Add("status " + value); }
            public override void setAllowPaging(bool value) { Told.Add("paging " + value); }
            public override void setAllowMonitoring(bool value) { Told.Add("monitoring " + value); }
        }

        /// <summary>
        /// xUnit builds a new test-class instance for each test, so a change to settings or device
        /// within one test stays in that test.
        /// </summary>
        readonly CPLLCSDKDeviceSettings settings = new CPLLCSDKDeviceSettings { isDevice = true, hasEvents = true };
        readonly Intercom device = new Intercom
        {
            Name = "Front", isAvailable = true, hasStatus = true, hasPaging = true, hasMonitoring = true, hasDial = true,
            stations = new List<SOLNOTECIntercomStation>
            {
                new SOLNOTECIntercomStation { id = "1", name = "Door" },
                new SOLNOTECIntercomStation { id = "2", name = "Pool", canPage = true, canMonitor = true },
            },
        };
        CPLLCSDKOwner owner;

        CPLLCSDKOwner Start()
        {
            owner = new CPLLCSDKOwner(settings, device);
            owner.Start();
            // Clearing after Start keeps commands sent during start-up out of the expected lists.
            device.Told.Clear();
            return owner;
        }

        string Prop(string key) => owner.Properties[key].ToString();
        void Act(string key, string value) => owner.Actions[key](value);
        XElement Page() => XElement.Parse(Prop(CPLLCSDKDeviceNames.ui));

        [Fact]
        public void OpenThePage()
        {
            Start();
            var page = Page();
            // The first control group holds its controls in this order. The last group has one
            // statusButton per station, two here. No pinEntry appears until a pin is configured.
            Assert.Equal(new[] { "textDisplay", "dropDown", "toggleSwitch", "toggleSwitch", "keypad", "textDisplay", "buttonGroup" }, page.Element("page").Element("controlGroup").Elements().Select(e => e.Name.LocalName));
            Assert.Equal(2, page.Element("page").Elements("controlGroup").Last().Elements("statusButton").Count());
            Assert.Equal(2, page.Element("alerts").Elements("alert").Count());
            Assert.Null(page.Descendants("pinEntry").FirstOrDefault());
            // The title is the device Name, and status and state both read Available because
            // isAvailable is true.
            Assert.Equal(("Front", "Available", "Available", "Intercom"), (Prop(CPLLCSDKDeviceNames.feedbackUiTitle), Prop(CPLLCSDKDeviceNames.feedbackStatus), Prop(CPLLCSDKDeviceNames.feedbackUiState), Prop(CPLLCSDKDeviceNames.feedbackUi)));
            Assert.False(owner.isLicensed);
            // The stub licence server refuses every product, so the owner is unlicensed, and
            // feedbackAvailable reads "False" even though the device is available.
            Assert.Equal("False", Prop(CPLLCSDKDeviceNames.feedbackAvailable));
            // This raises onChanged by hand, as a device would after a ring. The test still
            // expects status Available and deviceRing "False".
            device.call = SOLNOTECIntercomCall.ringing;
            device.onChanged();
            Assert.Equal("Available", Prop(CPLLCSDKDeviceNames.feedbackStatus));
            Assert.Equal("False", Prop(CPLLCSDKDeviceNames.deviceRing));
        }

        [Fact]
        public void CallPageOrMonitorAStationFromThePageOrBySequence()
        {
            Start();
            // Turning ioCanMonitor on is what makes the Monitor choices and the monitorStation
            // action available.
            owner.apply(new Dictionary<string, string> { { CPLLCSDKDeviceIntercom.ioCanMonitor, "true" } });
            // StatusButton101 is the second station, Pool with id 2. Pressing it sends nothing;
            // ActionSelector153 is 150 plus mask 3 (page 1 + monitor 2), and choosing Monitor
            // there gives the first "call 2 monitor".
            Act("SOLNOTEC_WLED_StatusButton101.press", "");
            Act("SOLNOTEC_WLED_ActionSelector153.choose", "Monitor");
            // The lower-case "pool" still finds the Pool station by name.
            Act("SOLNOTEC_WLED_Station100.pageStation", "pool");
            Act("SOLNOTEC_WLED_Station100.monitorStation", "Pool");
            Assert.Equal(new[] { "call 2 monitor", "call 2 page", "call 2 monitor" }, device.Told);
            // Turning the flag off removes the monitorStation action again.
            owner.apply(new Dictionary<string, string> { { CPLLCSDKDeviceIntercom.ioCanMonitor, "false" } });
            Assert.DoesNotContain("SOLNOTEC_WLED_Station100.monitorStation", owner.Actions.Keys);
            settings.isDevice = false;
            // With isDevice false, calling Door reaches no device, so the count stays at 3.
            Act("SOLNOTEC_WLED_Station100.callStation", "Door");
            Assert.Equal(3, device.Told.Count);
        }

        [Fact]
        public void DialFromTheKeypad()
        {
            Start();
            Act("SOLNOTEC_WLED_Keypad50.intercomDial", "12");
            // The digits add to the "12" already typed and the x is dropped, giving 123 on the
            // display.
            Act("SOLNOTEC_WLED_Keypad50.intercomDial", "3x");
            Assert.Equal("123", Prop("SOLNOTEC_WLED_TextDisplay51.text"));
            // Pressing Button52 dials the collected number and clears both the display and the
            // keypad value. Station100.dial instead sends its own number straight to the device.
            Act("SOLNOTEC_WLED_Button52.press", "");
            Act("SOLNOTEC_WLED_Station100.dial", "555");
            Assert.Equal(new[] { "dial 123", "dial 555" }, device.Told);
            Assert.Equal(("", ""), (Prop("SOLNOTEC_WLED_TextDisplay51.text"), Prop("SOLNOTEC_WLED_Keypad50.value")));
        }

        [Fact]
        public void ChangeAvailabilityFromTheDropDown()
        {
            Start();
            // "Maybe" matches no status and is ignored. The spelled-out text maps to
            // pagingDisabled, and the adapter sets device.status itself because the override only
            // records.
            Act("SOLNOTEC_WLED_DropDown31.deviceStatus", "Maybe");
            Act("SOLNOTEC_WLED_DropDown31.deviceStatus", "monitoring and paging disabled");
            Assert.Equal(new[] { "status pagingDisabled" }, device.Told);
            Assert.Equal(SOLNOTECIntercomStatus.pagingDisabled, device.status);
        }

        [Fact]
        public void RingingAndTalkingSwitchesSetTheAllowFlags()
        {
            Start();
            // ToggleSwitch40 controls paging and ToggleSwitch41 controls monitoring.
            Act("SOLNOTEC_WLED_ToggleSwitch40.Sequence", "true");
            Act("SOLNOTEC_WLED_ToggleSwitch41.Sequence", "true");
            Assert.Equal(new[] { "paging True", "monitoring True" }, device.Told);
            settings.isDevice = false;
            // Without a device the field still changes, but no third command is recorded.
            Act("SOLNOTEC_WLED_ToggleSwitch40.Sequence", "false");
            Assert.False(device.allowPaging);
            Assert.Equal(2, device.Told.Count);
        }

        [Fact]
        public void ConfigurationReachesDevicePinScreenAndEnable()
        {
            // This is set before Start, so the owner that Start builds sees it.
            settings.hasEnableDisable = true;
            Start();
            // The device's canMonitor starts out false, so no Monitor choice is generated.
            Assert.DoesNotContain("Monitor", Prop(CPLLCSDKDeviceNames.ui));
            // The key canMonitor reaches the device's field. The pin, screen title and home keys
            // shape the page and the title feedback.
            owner.apply(new Dictionary<string, string> { { "canMonitor", "true" }, { "SOLNOTEC_WLED_PinCode20.pin", "1234" }, { "SOLNOTEC_WLED_Screen10.title", "Gate" }, { "SOLNOTEC_WLED_Screen10.home", "true" } });
            Assert.True(device.canMonitor);
            var page = Page();
            Assert.Contains("Monitor", page.Element("alerts").Elements("alert").SelectMany(a => a.Elements("choice")).Select(c => (string)c.Attribute("text")));
            Assert.Equal(("true", "true"), ((string)page.Attribute("home"), (string)page.Attribute("pin")));
            Assert.Single(page.Descendants("pinEntry"));
            Assert.Equal(("Gate", "True"), (Prop(CPLLCSDKDeviceNames.feedbackUiTitle), Prop("SOLNOTEC_WLED_PinCode20.locked")));
            // A wrong pin leaves the page locked, and the configured 1234 unlocks it.
            Act("SOLNOTEC_WLED_PinCode20.enter", "0000");
            Assert.Equal("True", Prop("SOLNOTEC_WLED_PinCode20.locked"));
            Act("SOLNOTEC_WLED_PinCode20.enter", "1234");
            Assert.Equal("False", Prop("SOLNOTEC_WLED_PinCode20.locked"));
            // Disabling empties the page element and switches status to Disabled and the navigator
            // to disabled.
            Act("SOLNOTEC_WLED_EnableDisable0.enable", "false");
            Assert.Empty(Page().Element("page").Elements());
            Assert.Equal(("Disabled", "disabled"), (Prop(CPLLCSDKDeviceNames.feedbackStatus), Prop(CPLLCSDKDeviceNames.uiNavigator)));
        }

        [Fact]
        public void EventsExistOnlyWithHasEvents()
        {
            var names = new[] { CPLLCSDKDeviceNames.eventRing, CPLLCSDKDeviceNames.eventTalk, CPLLCSDKDeviceNames.eventDone, "ringingAllowedSequence", "talkingAllowedSequence" };
            Start();
            Assert.All(names, n => Assert.Contains(n, owner.Events.Keys));
            var count = owner.Events.Count;
            ((CPLLCSDKDeviceIntercom)owner.Adapter).establishEvents();
            Assert.Equal(count, owner.Events.Count);
            // The next Start builds a new owner that reads hasEvents false, and it creates no
            // events at all.
            settings.hasEvents = false;
            Start();
            Assert.Empty(owner.Events);
        }
    }
}
