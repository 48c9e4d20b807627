/*
 * Base type for switchable devices, which may also be dimmable. Each fade-taking wrapper logs
 * through onConsole, stores the intensity and fade time in properties, and then calls a
 * parameterless virtual. Derived devices override that virtual to act on the stored values.
 * TTdevice rescales the stored fade TT by TTunitMs.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace SOLNOTEC.BaseClass
{
	//
	//  Base class for a switchable, optionally dimmable device
	// 
	public class SOLNOTECSwitchDevice : SOLNOTECBaseDevice
	{

		#region Variables


		private SOLNOTECSwitchCat priCategory = default( SOLNOTECSwitchCat );
		private bool priIsDimmable = default( bool );
		private bool priHasIntRamp = default( bool );
		private double priI = default( Double );
		private SOLNOTECScale priIScale = new SOLNOTECScale();
		private long priTT = default( Int64 );
		private long priTTunitMs = 1;


		#endregion Variables

		#region Methods


		/// <summary>
		/// TT is set before the virtual call so that the override sees this fade.
		/// </summary>
		public void setOn( long fade ) { onConsole?.Invoke( $"{Name} on {fade}" ); TT = fade; setOn(); }
		public void setOff( long fade ) { onConsole?.Invoke( $"{Name} off {fade}" ); TT = fade; setOff(); }
		public void setI( double i, long fade ) { onConsole?.Invoke( $"{Name} i {i} {fade}" ); I = i; TT = fade; setI(); }


		#endregion Methods


		#region Virtual Methods


		/// <summary>
		/// These are empty by default, so a call does nothing unless a derived device overrides it.
		/// </summary>
		public virtual void setOn() { }
		public virtual void setOff() { }
		public virtual void setI() { }
		//
		public virtual void setIntUp() { }
		public virtual void setIntDown() { }
		public virtual void setIntStop() { }


		#endregion Virtual Methods


		#region Properties


		public SOLNOTECSwitchCat Category { get { return priCategory; } set { priCategory = value; } }
		public bool isDimmable { get { return priIsDimmable; } set { priIsDimmable = value; } }
		public bool hasIntRamp { get { return priHasIntRamp; } set { priHasIntRamp = value; } }
		public double I { get { return priI; } set { priI = value; } }
		public SOLNOTECScale IScale { get { return priIScale; } set { priIScale = value; } }
		public Int64 TT { get { return priTT; } set { priTT = value; } }
		public Int64 TTunitMs { get { return priTTunitMs; } set { priTTunitMs = value; } }
		/// <summary>
		/// Divides by TTunitMs when it is positive and otherwise passes the value through. With
		/// TTunitMs 100 and TT 1500, TTdevice reads 15, and setting it to 15 stores 1500. Integer
		/// division drops remainders, so TT 1550 also reads 15.
		/// </summary>
		public Int64 TTdevice { get { return TTunitMs > 0 ? TT / TTunitMs : TT; } set { TT = TTunitMs <= 0 ? value : value * TTunitMs; } }


		#endregion Properties
	}

}
