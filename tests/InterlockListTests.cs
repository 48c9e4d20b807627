/*
 * These tests run a list-buttons device under CPLLCSDKOwner with default settings, and the
 * constructor starts a new owner for each test. The page has one statusButton per entry, whose
 * label attribute names a property holding the entry's text. Pressing StatusButton{100+i} passes
 * index i to setButton. The interlock adapter marks only the mode given to setMode as Current.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class InterlockListTests
    {
        class Modes : SOLNOTECListButtonsDevice
        {
            public List<int> Pressed = new List<int>();
            public override void setButton(int index) { Pressed.Add(index); }
        }

        readonly Modes device = new Modes { Name = "House", buttons = new List<string> { "Off", "Day", "Night" } };
        readonly CPLLCSDKOwner owner;

        public InterlockListTests()
        {
            owner = new CPLLCSDKOwner(new CPLLCSDKDeviceSettings(), device);
            owner.Start();
        }

        string Prop(string key) => owner.Properties[key].ToString();
        /// <summary>
        /// Reads the status properties of buttons 100 to 102, one for each of the three entries.
        /// </summary>
        string[] Statuses() => Enumerable.Range(100, 3).Select(i => Prop($"SOLNOTEC_WLED_StatusButton{i}.status")).ToArray();

        [Fact]
        public void OpenTheListPage()
        {
            var buttons = XElement.Parse(Prop(CPLLCSDKDeviceNames.ui)).Descendants("statusButton").ToList();
            // Each label attribute is a property key, so the text is read through Prop rather than
            // from the attribute.
            Assert.Equal(new[] { "Off", "Day", "Night" }, buttons.Select(b => Prop((string)b.Attribute("label"))));
            Assert.Equal("House", Prop(CPLLCSDKDeviceNames.feedbackUiTitle));
        }

        [Fact]
        public void PressAnEntry()
        {
            // Button 102 is the third entry, so setButton receives index 2.
            owner.Actions["SOLNOTEC_WLED_StatusButton102.press"]("");
            Assert.Equal(new[] { 2 }, device.Pressed);
        }

        [Fact]
        public void OnlyTheCurrentModeIsMarked()
        {
            var interlock = (CPLLCSDKDeviceListInterlock)owner.Adapter;
            interlock.setMode("Day");
            Assert.Equal(new[] { "", "Current", "" }, Statuses());
            Assert.Equal("Day", interlock.Current);
            // A name that matches no entry clears every mark and leaves Current empty.
            interlock.setMode("X");
            Assert.Equal(new[] { "", "", "" }, Statuses());
            Assert.Equal("", interlock.Current);
            // Changing the mode on the device and raising onChanged leaves Current empty here;
            // only setMode changed it.
            device.mode = "Night";
            device.onChanged();
            Assert.Equal("", interlock.Current);
        }
    }
}
