/*
 * Base type for devices that open, close and stop, holding position and tilt readings along with
 * flags that say which of them the device supports. Every control method here is an empty virtual,
 * so it does nothing unless a derived device overrides it.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.NetworkInformation;

namespace SOLNOTEC.BaseClass
{

	//
	//  Base class for device that has an open-close-and-traverse-only motion
	//
	public class SOLNOTECTriStateDevice : SOLNOTECBaseDeviceOpenCloseStop
	{

		#region Variables

		private double priPosition;
		private SOLNOTECScale priPositionScale = new SOLNOTECScale();
		private bool priHasPosition = default( bool );
		private bool priHasTilt = default( bool );
		private double priTilt = default( Double );
		private bool priHasOpenTilt = default( bool );
		private bool priHasCloseTilt = default( bool );


		#endregion Variables

		#region Virtual methods

		public virtual void setOpen() { }
		public virtual void setClose() { }
		public virtual void setStop() { }
		/// <summary>
		/// setPosition and setTiltPosition take the target value as a parameter instead of reading
		/// the position or tilt property.
		/// </summary>
		public virtual void setPosition( double value ) { }
		public virtual void setTiltOpen() { }
		public virtual void setTiltClose() { }
		public virtual void setTiltPosition( double value ) { }


		#endregion Virtual methods

		#region Properties

		public double position { get { return priPosition; } set { priPosition = value; } }
		public SOLNOTECScale positionScale { get { return priPositionScale; } set { priPositionScale = value; } }
		/// <summary>
		/// hasPosition and hasTilt say whether position and tilt are meaningful; positionScale is
		/// held as a separate object from the value.
		/// </summary>
		public bool hasPosition { get { return priHasPosition; } set { priHasPosition = value; } }
		public bool hasTilt { get { return priHasTilt; } set { priHasTilt = value; } }
		public double tilt { get { return priTilt; } set { priTilt = value; } }
		public bool hasOpenTilt { get { return priHasOpenTilt; } set { priHasOpenTilt = value; } }
		public bool hasCloseTilt { get { return priHasCloseTilt; } set { priHasCloseTilt = value; } }

		#endregion Properties

	}

}
