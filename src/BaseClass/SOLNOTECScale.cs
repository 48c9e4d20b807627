using System;

namespace SOLNOTEC.BaseClass
{
	//
	//  Maps a level of 0..1 onto a device's own range
	//
	public class SOLNOTECScale
	{

		#region Variables


		private double priDeviceMin = default( Double );
		private double priDeviceMax = 100.0;


		#endregion Variables

		#region Methods


		/// <summary>
		/// Rounded to the nearest device step, e.g. 0.5 on 0..255 gives 128.
		/// </summary>
		public long toDevice( double value ) { return (long)Math.Round( deviceMin + value * ( deviceMax - deviceMin ), MidpointRounding.AwayFromZero ); }


		#endregion Methods

		#region Properties


		public double deviceMin { get { return priDeviceMin; } set { priDeviceMin = value; } }
		public double deviceMax { get { return priDeviceMax; } set { priDeviceMax = value; } }


		#endregion Properties


	}

}
