/*
 * These tests check CPLLCSDKExtensionUIListStations by itself, on an owner with no device, and
 * onCall and onDial collect what would reach one. Start runs Link, setStations,
 * establishProperties and establishActions in that order. Each shown station gets
 * StatusButton{100+i}, and pressing it fills ActionSelector{150+mask}, where mask adds 1 for page
 * and 2 for monitor. Stations can also be reached by name or id through the Station100 actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class StationListTests
    {
        readonly CPLLCSDKOwner owner = new CPLLCSDKOwner(new CPLLCSDKDeviceSettings(), null);
        readonly CPLLCSDKExtensionUIListStations list;
        readonly List<string> calls = new List<string>();

        public StationListTests()
        {
            // The base 100 numbers the buttons from 100 and the selectors from 150.
            list = new CPLLCSDKExtensionUIListStations(owner, "Stations", 100) { canMonitor = true };
            list.onCall = (id, action) => calls.Add($"{action} {id}");
            list.onDial = number => calls.Add("dial " + number);
        }

        void Start(params SOLNOTECIntercomStation[] stations)
        {
            list.Link();
            list.setStations(stations);
            list.establishProperties();
            list.establishActions();
        }

        static SOLNOTECIntercomStation Station(string id, string name, bool page = false, bool monitor = false) =>
            new SOLNOTECIntercomStation { id = id, name = name, group = "G" + id, canPage = page, canMonitor = monitor };

        string Prop(string key) => owner.Properties[key].ToString();
        void Act(string key, string value) => owner.Actions[key](value);
        static string Button(int i, string what) => $"SOLNOTEC_WLED_StatusButton{100 + i}.{what}";
        static string Selector(int mask, string what) => $"SOLNOTEC_WLED_ActionSelector{150 + mask}.{what}";

        [Fact]
        public void ShowStations()
        {
            list.Link();
            var many = Enumerable.Range(0, 60).Select(i => Station("s" + i, "Room " + i));
            // The null station and the station whose id is blank are dropped. The station with a
            // blank name shows its id "2" as its label. setStations returns true when the list
            // changes.
            Assert.True(list.setStations(new[] { Station("1", "Door", page: true), null, Station(" ", "Blank"), Station("2", " "), Station("3", "Pool", page: true, monitor: true) }.Concat(many)));
            list.establishProperties();
            // A button shows the station's group as its status and the text CALL.
            Assert.Equal(("Door", "G1", "CALL"), (Prop(Button(0, "label")), Prop(Button(0, "status")), Prop(Button(0, "button"))));
            Assert.Equal(("2", "Pool"), (Prop(Button(1, "label")), Prop(Button(2, "label"))));
            var shown = XElement.Parse("<list>" + list.createUI() + "</list>").Descendants("statusButton").ToList();
            // 63 stations remain, but only the first 50 get a button.
            Assert.Equal(50, shown.Count);
            // Door can page (mask 1), station 2 can do neither (mask 0), and Pool can do both
            // (mask 3).
            Assert.Equal(new[] { Selector(1, "show"), Selector(0, "show"), Selector(3, "show") }, shown.Take(3).Select(b => (string)b.Attribute("navigate")));
            Assert.Equal(new[] { "Call", "Page", "Monitor" }, XElement.Parse("<a>" + list.createAlerts() + "</a>").Elements("alert").Last().Elements("choice").Select(c => (string)c.Attribute("text")));
            // stationNames lists the labels in order, including the stations beyond the 50 shown.
            Assert.StartsWith("[Door, 2, Pool, Room 0,", Prop("SOLNOTEC_WLED_Station100.stationNames"));
            // After filtering, this input gives the same list as before, so setStations reports no
            // change. Turning canMonitor off alters the result, so the same input then counts as a
            // change.
            Assert.False(list.setStations(new[] { Station("1", "Door", page: true), Station("2", " "), Station("3", "Pool", page: true, monitor: true) }.Concat(many)));
            list.canMonitor = false;
            Assert.True(list.setStations(new[] { Station("1", "Door", page: true), Station("2", " "), Station("3", "Pool", page: true, monitor: true) }.Concat(many)));
        }

        [Fact]
        public void ActOnAStationFromItsButton()
        {
            Start(Station("1", "Door", page: true), Station("3", "Pool", page: true, monitor: true));
            // Pressing Pool's button titles the mask-3 selector with its name. Choice "2" there is
            // the third of Call, Page and Monitor, which gives "monitor 3".
            Act(Button(1, "press"), "");
            Assert.Equal("Pool", Prop(Selector(3, "title")));
            Act(Selector(3, "choose"), "2");
            Act(Selector(3, "choose"), "Page");
            Act(Button(0, "press"), "");
            Assert.Equal("Door", Prop(Selector(1, "title")));
            // Door's selector offers only Call and Page, so "0" calls. The index 2 and the name
            // Monitor record nothing.
            Act(Selector(1, "choose"), "0");
            Act(Selector(1, "choose"), "2");
            Act(Selector(1, "choose"), "Monitor");
            Assert.Equal(new[] { "monitor 3", "page 3", "call 1" }, calls);
        }

        [Fact]
        public void ActOnAStationByName()
        {
            list.canMonitor = false;
            Start(Station("1", "Door"), Station("2", "Pool", page: true, monitor: true));
            Assert.DoesNotContain("SOLNOTEC_WLED_Station100.monitorStation", owner.Actions.Keys);
            // The name is matched after trimming and without regard to case. pageStation "2" finds
            // Pool by its id.
            Act("SOLNOTEC_WLED_Station100.callStation", " door ");
            Act("SOLNOTEC_WLED_Station100.pageStation", "2");
            // Door cannot page and Garage matches nothing, so neither adds a call.
            Act("SOLNOTEC_WLED_Station100.pageStation", "Door");
            Act("SOLNOTEC_WLED_Station100.callStation", "Garage");
            list.canMonitor = true;
            // Pool comes 56th, beyond the 50 shown buttons, yet "POOL" still reaches it. "Room 1"
            // cannot monitor, so it adds nothing. The test expects monitorStation to exist here
            // without another establishActions.
            list.setStations(Enumerable.Range(0, 55).Select(i => Station("s" + i, "Room " + i)).Append(Station("2", "Pool", page: true, monitor: true)));
            Act("SOLNOTEC_WLED_Station100.monitorStation", "POOL");
            Act("SOLNOTEC_WLED_Station100.monitorStation", "Room 1");
            Assert.Equal(new[] { "call 1", "page 2", "monitor 2" }, calls);
        }

        [Fact]
        public void Dial()
        {
            Start(Station("1", "Door"));
            Assert.DoesNotContain("SOLNOTEC_WLED_Station100.dial", owner.Actions.Keys);
            // While hasDial is false, neither the action nor a direct dial produces a call.
            list.dial("12");
            list.hasDial = true;
            list.establishActions();
            // The number is trimmed, and a blank one dials nothing.
            Act("SOLNOTEC_WLED_Station100.dial", " 123 ");
            Act("SOLNOTEC_WLED_Station100.dial", "  ");
            Assert.Equal(new[] { "dial 123" }, calls);
        }
    }
}
