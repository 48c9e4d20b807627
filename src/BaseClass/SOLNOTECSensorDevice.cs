using System;

namespace SOLNOTEC.BaseClass
{
	//
	//  Base class for a device that reads temperature and humidity
	//
	public class SOLNOTECSensorDevice : SOLNOTECBaseDevice
	{

		#region Variables


		private bool priHasTemperature = default( bool );
		private double priTemperature = default( Double );
		private bool priHasHumidity = default( bool );
		private Int64 priHumidity = default( Int64 );


		#endregion Variables

		#region Properties


		public bool hasTemperature { get { return priHasTemperature; } set { priHasTemperature = value; } }
		public double temperature { get { return priTemperature; } set { priTemperature = value; } }
		public bool hasHumidity { get { return priHasHumidity; } set { priHasHumidity = value; } }
		public Int64 humidity { get { return priHumidity; } set { priHumidity = value; } }


		#endregion Properties


	}

}
