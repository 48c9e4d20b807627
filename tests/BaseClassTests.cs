/*
 * These tests check SOLNOTEC base classes with plain objects and no owner. A switch subclass
 * records each device command, which shows how setI, setOn and setOff log a line, keep the
 * transition in TT and hand the device its value converted to TTdevice units. Other tests cover
 * the TTdevice conversion itself, the rounding of SOLNOTECScale, and the text that the weather
 * classes build under the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SOLNOTEC.BaseClass;
using Xunit;

namespace SOLNOTEC.Tests
{
    public class BaseClassTests
    {
        /// <summary>
        /// Each override records the level and the transition as they reach the device, in device
        /// units, so a test can compare them with what the caller passed.
        /// </summary>
        class Dimmer : SOLNOTECSwitchDevice
        {
            public List<string> Commands = new List<string>();
            public override void setOn() { Commands.Add($"on {I} {TTdevice}"); }
            public override void setOff() { Commands.Add($"off {TTdevice}"); }
            public override void setI() { Commands.Add($"i {I} {TTdevice}"); }
        }

        [Fact]
        public void SwitchCommandsWithFadeLogStoreAndRunTheDeviceCommand()
        {
            var lines = new List<string>();
            var d = new Dimmer { Name = "Hall", TTunitMs = 100 };
            d.onConsole = lines.Add;
            // With TTunitMs 100, 1550 ms gives the device 15, not 16, so the half unit is dropped.
            // setOn(300) then gives 3, and its "on 0.5 3" line shows that the earlier level 0.5 is
            // still set.
            d.setI(0.5, 1550);
            d.setOn(300);
            d.setOff(0);
            Assert.Equal(new[] { "Hall i 0.5 1550", "Hall on 300", "Hall off 0" }, lines);
            Assert.Equal(new[] { "i 0.5 15", "on 0.5 3", "off 0" }, d.Commands);
            // TT holds the transition of the last call, here the 0 from setOff.
            Assert.Equal(0, d.TT);
        }

        [Fact]
        public void TTdeviceConvertsByUnitAndPassesThroughWithoutOne()
        {
            var d = new Dimmer { TTunitMs = 100, TT = 1550 };
            Assert.Equal(15, d.TTdevice);
            // Writing 15 back gives 1500 ms, so the round trip loses the 50 ms that the read
            // dropped.
            d.TTdevice = 15;
            Assert.Equal(1500, d.TT);
            // With TTunitMs 0 no unit applies, and the value passes through unchanged in both
            // directions.
            d.TTunitMs = 0;
            d.TTdevice = 1550;
            Assert.Equal(1550, d.TT);
            Assert.Equal(1550, d.TTdevice);
        }

        [Theory]
        [InlineData(0.0, 0)]
        [InlineData(0.5, 128)]
        [InlineData(1.0, 255)]
        public void ScaleMapsLevelOntoDeviceRangeRounded(double level, long expected)
        {
            // A level of 0.5 over the range 0 to 255 is 127.5, which the test expects as 128.
            var scale = new SOLNOTECScale { deviceMin = 0.0, deviceMax = 255.0 };
            Assert.Equal(expected, scale.toDevice(level));
        }

        [Fact]
        public void WeatherReadingsAsText()
        {
            // Without this, number and date formatting in ToString would follow the machine's
            // culture; the alert's unset dates print here as 01/01/0001.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var w = new SOLNOTECWeatherDevice { ID = "7", Name = "Roof", hasTemperature = true, temperature = 71.5, humidity = 40, hasWind = true, windSpeed = 3, windGust = 9, windDirection = 270 };
            w.forecast.Add(new SOLNOTECWeatherForecast { date = new DateTime(2026, 7, 4, 15, 0, 0), conditions = "Sunny", high = 71.6, low = 54.4, precipChance = 20 });
            // Humidity is 40 but hasHumidity is not set, so it prints n/a, as do rain and
            // lightning. Forecast gives the count of entries.
            Assert.Equal("\r\n  Deece 7  Roof  Temp 71.5F  Hum n/a  Wind 3 9 270  Rain n/a  Lightning n/a  Forecast 1", w.ToString());
            // The highs and lows print rounded to whole degrees, 71.6 as 72 and 54.4 as 54, and
            // only the date part of the forecast time appears.
            Assert.Equal("2026-07-04 Sunny 72°/54° @20%", w.forecast[0].ToString());
            Assert.Equal("Storm High 01/01/0001 00:00:00 to 01/01/0001 00:00:00", new SOLNOTECWeatherAlert { eventName = "Storm", severity = "High" }.ToString());
            var sensor = new SOLNOTECWeatherSensor { id = "s1", name = "Pool", temperature = 20.5, isPresent = true };
            Assert.Equal("\r\n s1 Pool 0 sTemp 20.5 sHum -1 sVal 0 wetFalse", sensor.ToString());
            // Clearing isPresent inserts the " not-preasent" marker after the sensor's leading
            // fields.
            sensor.isPresent = false;
            Assert.Equal("\r\n s1 Pool 0  not-preasent sTemp 20.5 sHum -1 sVal 0 wetFalse", sensor.ToString());
        }
    }
}
