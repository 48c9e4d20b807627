/*
 * Holds one forecast day: its date, condition text, icon name, high and low temperatures, and
 * precipitation chance, with a compact text form.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace SOLNOTEC.BaseClass
{
	//
	//  A day in a weather forecast
	//
	public class SOLNOTECWeatherForecast
	{

		#region Variables

		private DateTime priDate = DateTime.MinValue;
		private string priConditions = string.Empty;
		private string priIcon = string.Empty;
		private double priHigh = default(Double);
		private double priLow = default(Double);
		private Int64 priPrecipChance = default(Int64);

		#endregion Variables


		#region Methods

		public override string ToString()
		{
			// F0 rounds high and low to whole numbers. With high 72.6, low 55.2 and precipChance
			// 40, the tail reads "73°/55° @40%", and the date prints as year-month-day.
			return $"{date:yyyy-MM-dd} {conditions} {high:F0}°/{low:F0}° @{precipChance}%";
		}

		#endregion Methods

		#region Properties

		public DateTime date { get { return priDate; } set { priDate = value; } }
		public string conditions { get { return priConditions; } set { priConditions = value; } }
		public string icon { get { return priIcon; } set { priIcon = value; } }
		public double high { get { return priHigh; } set { priHigh = value; } }
		public double low { get { return priLow; } set { priLow = value; } }
		public Int64 precipChance { get { return priPrecipChance; } set { priPrecipChance = value; } }

		#endregion Properties


	}

}
