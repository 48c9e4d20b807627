/*
 * Extends the sensor device with weather readings: wind, rain, UV, solar radiation, lightning,
 * battery, forecast days, alerts, extra sensors and elevation. Most readings are paired with a
 * has-flag, and ToString checks those flags to print n/a instead of a default value. Temperature
 * and humidity, with their flags, come from SOLNOTECSensorDevice. The forecast, alert and sensor
 * lists start empty and are exposed directly, so callers add to or replace the same list instance.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
	//
	//  A weather or forecast device
	// 
	public class SOLNOTECWeatherDevice : SOLNOTECSensorDevice
	{

		#region Variables

		/// <summary>
		/// Each has-flag defaults to false, so a new device reports no wind, rain, UV, radiation,
		/// lightning, battery, forecast, alerts, sensors or elevation until something sets them.
		/// </summary>
		private bool priHasWind = default( bool );
		private double priWindSpeed = default( Double );
		private double priWindGust = default( Double );
		private double priWindLull = default( Double );
		private Int64 priWindDirection = default( Int64 );
		private bool priHasRain = default( bool );
		private bool priIsRaining = default( bool );
		private double priRainRate = default( Double );
		private double priRainToday = default( Double );
		private bool priHasUV = default( bool );
		private double priUv = default( Double );
		private bool priHasSolarRadiation = default( bool );
		private Int64 priSolarRadiation = default( Int64 );
		private bool priHasLightning = default( bool );
		private Int64 priLightningDistance = default( Int64 );
		private Int64 priLightningCount = default( Int64 );
		/// <summary>
		/// DateTime.MinValue is the starting value here and for updated, before any time is
		/// recorded.
		/// </summary>
		private DateTime priLightningTime = DateTime.MinValue;
		private bool priHasBattery = default( bool );
		private double priBatteryVolts = default( Double );
		private bool priHasForecast = default( bool );
		private string priConditions = string.Empty;
		/// <summary>
		/// The list getters return these instances themselves, so a change made through them is
		/// seen by every holder of the device.
		/// </summary>
		private List<SOLNOTECWeatherForecast> priForecast = new List<SOLNOTECWeatherForecast>();
		private DateTime priUpdated = DateTime.MinValue;
		//
		private bool priHasAlerts = default( bool );
		private List<SOLNOTECWeatherAlert> priAlerts = new List<SOLNOTECWeatherAlert>();
		//
		private bool priHasSensors = default( bool );
		private List<SOLNOTECWeatherSensor> priSensors = new List<SOLNOTECWeatherSensor>();
		//
		private bool priIsStationPressure = default( bool );
		private bool priHasElevation = default( bool );
		private double priElevation = default( Double );


		#endregion Variables


		#region Methods

		public override string ToString()
		{
			// Starts with a CRLF, and any reading whose flag is off prints n/a. For example,
			// hasWind true with speed 5, gust 9 and direction 270 gives "  Wind 5 9 270", and
			// temperature gets an F suffix. The forecast shows only its count and is printed
			// whatever hasForecast says. UV, radiation, battery, alerts and sensors are not
			// included.
			return "\r\n  Deece " + ID + "  " + Name +
				"  Temp " + ( hasTemperature ? $"{temperature}F" : "n/a" ) +
				"  Hum " + ( hasHumidity ? $"{humidity}%" : "n/a" ) +
				"  Wind " + ( hasWind ? $"{windSpeed} {windGust} {windDirection}" : "n/a" ) +
				"  Rain " + ( hasRain ? $"{isRaining} {rainToday}" : "n/a" ) +
				"  Lightning " + ( hasLightning ? $"{lightningCount} {lightningDistance}" : "n/a" ) +
				$"  Forecast {forecast.Count}";
		}

		#endregion Methods


		#region Properties


		public bool hasWind { get { return priHasWind; } set { priHasWind = value; } }
		public double windSpeed { get { return priWindSpeed; } set { priWindSpeed = value; } }
		public double windGust { get { return priWindGust; } set { priWindGust = value; } }
		public double windLull { get { return priWindLull; } set { priWindLull = value; } }
		public Int64 windDirection { get { return priWindDirection; } set { priWindDirection = value; } }
		public bool hasRain { get { return priHasRain; } set { priHasRain = value; } }
		public bool isRaining { get { return priIsRaining; } set { priIsRaining = value; } }
		public double rainRate { get { return priRainRate; } set { priRainRate = value; } }
		public double rainToday { get { return priRainToday; } set { priRainToday = value; } }
		public bool hasUV { get { return priHasUV; } set { priHasUV = value; } }
		public double uv { get { return priUv; } set { priUv = value; } }
		public bool hasSolarRadiation { get { return priHasSolarRadiation; } set { priHasSolarRadiation = value; } }
		public Int64 solarRadiation { get { return priSolarRadiation; } set { priSolarRadiation = value; } }
		public bool hasLightning { get { return priHasLightning; } set { priHasLightning = value; } }
		public Int64 lightningDistance { get { return priLightningDistance; } set { priLightningDistance = value; } }
		public Int64 lightningCount { get { return priLightningCount; } set { priLightningCount = value; } }
		public DateTime lightningTime { get { return priLightningTime; } set { priLightningTime = value; } }
		public bool hasBattery { get { return priHasBattery; } set { priHasBattery = value; } }
		public double batteryVolts { get { return priBatteryVolts; } set { priBatteryVolts = value; } }
		public bool hasForecast { get { return priHasForecast; } set { priHasForecast = value; } }
		public string conditions { get { return priConditions; } set { priConditions = value; } }
		/// <summary>
		/// Setting forecast replaces the list, and ToString reads its Count, so it relies on the
		/// list being non-null.
		/// </summary>
		public List<SOLNOTECWeatherForecast> forecast { get { return priForecast; } set { priForecast = value; } }
		public DateTime updated { get { return priUpdated; } set { priUpdated = value; } }
		//
		public bool hasAlerts { get { return priHasAlerts; } set { priHasAlerts = value; } }
		public List<SOLNOTECWeatherAlert> alerts { get { return priAlerts; } set { priAlerts = value; } }
		//
		public bool hasSensors { get { return priHasSensors; } set { priHasSensors = value; } }
		/// <summary>
		/// Each sensor entry carries its own presence flag and readings.
		/// </summary>
		public List<SOLNOTECWeatherSensor> sensors { get { return priSensors; } set { priSensors = value; } }
		//
		public bool isStationPressure { get { return priIsStationPressure; } set { priIsStationPressure = value; } }
		public bool hasElevation { get { return priHasElevation; } set { priHasElevation = value; } }
		public double elevation { get { return priElevation; } set { priElevation = value; } }

		#endregion Properties


	}

}
