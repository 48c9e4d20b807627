/*
 * Carries one alert attached to a weather device: an identifier, event name, headline, severity
 * text, and start and end times, with a one-line text form.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace SOLNOTEC.BaseClass
{
	//
	//  An alerts associted with a weather device
	//
	public class SOLNOTECWeatherAlert
	{

		#region Variables

		private string priId = string.Empty;
		private string priEventName = string.Empty;
		private string priHeadline = string.Empty;
		private string priSeverity = string.Empty;
		/// <summary>
		/// Both times start at DateTime.MinValue, so an alert with no times set prints that value
		/// in ToString.
		/// </summary>
		private DateTime priStart = DateTime.MinValue;
		private DateTime priEnd = DateTime.MinValue;

		#endregion Variables


		#region Methods

		/// <summary>
		/// Only event name, severity and the two times are printed; the id and headline are left
		/// out.
		/// </summary>
		public override string ToString() { return $"{eventName} {severity} {start} to {end}"; }

		#endregion Methods


		#region Properties

		public string id { get { return priId; } set { priId = value; } }
		public string eventName { get { return priEventName; } set { priEventName = value; } }
		public string headline { get { return priHeadline; } set { priHeadline = value; } }
		public string severity { get { return priSeverity; } set { priSeverity = value; } }
		public DateTime start { get { return priStart; } set { priStart = value; } }
		public DateTime end { get { return priEnd; } set { priEnd = value; } }

		#endregion Properties


	}

}
