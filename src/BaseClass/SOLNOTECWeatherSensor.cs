/*
 * Holds one secondary sensor reported by a weather device: its id, name, kind and presence flag,
 * and readings for temperature, humidity, a generic value and wetness, plus a text form for logs.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SOLNOTEC.BaseClass
{
	//
	//  A sensor associted with a weather device
	//
	public class SOLNOTECWeatherSensor
	{

		#region Variables


		private string priId = string.Empty;
		private string priName = string.Empty;
		private SOLNOTECWeatherSensorKind priKind = default( SOLNOTECWeatherSensorKind );
		private bool priIsPresent = default( bool );
		private double priTemperature = default( Double );
		/// <summary>
		/// Humidity starts at -1 while every other reading starts at zero, so an unset humidity
		/// differs from a reading of 0.
		/// </summary>
		private Int64 priHumidity = -1;
		private double priValue = default( Double );
		private bool priIsWet = default( bool );


		#endregion Variables

		#region Methods

		public override string ToString()
		{
			// Begins with a CRLF. The not-preasent marker appears only when isPresent is false,
			// and every reading prints whatever it holds, even for an absent sensor.
			return $"\r\n {id} {name} {kind} " + ( isPresent ? "" : " not-preasent " ) + $"sTemp {temperature} sHum {humidity} sVal {value} wet{isWet}";
		}

		#endregion Methods


		#region Properties

		public string id { get { return priId; } set { priId = value; } }
		public string name { get { return priName; } set { priName = value; } }
		public SOLNOTECWeatherSensorKind kind { get { return priKind; } set { priKind = value; } }
		public bool isPresent { get { return priIsPresent; } set { priIsPresent = value; } }
		public double temperature { get { return priTemperature; } set { priTemperature = value; } }
		public Int64 humidity { get { return priHumidity; } set { priHumidity = value; } }
		public double value { get { return priValue; } set { priValue = value; } }
		public bool isWet { get { return priIsWet; } set { priIsWet = value; } }


		#endregion Properties


	}

}
