using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
	//
	//  What an intercom allows
	//
	public enum SOLNOTECIntercomStatus
	{
		enabled,
		pagingDisabled,
		disabled
	}

	//
	//  The call state of an intercom
	//
	public enum SOLNOTECIntercomCall
	{
		idle,
		ringing,
		connected
	}

	//
	//  Base class for an intercom: its capabilities, state and stations. A concrete intercom
	//  overrides the set* commands it supports.
	//
	public class SOLNOTECIntercomDevice : SOLNOTECBaseDevice
	{

		#region Variables


		private bool priHasStatus = default( bool );
		private bool priHasPaging = default( bool );
		private bool priHasMonitoring = default( bool );
		private bool priHasDial = default( bool );
		private bool priCanMonitor = default( bool );
		private bool priAllowPaging = default( bool );
		private bool priAllowMonitoring = default( bool );
		private SOLNOTECIntercomStatus priStatus = default( SOLNOTECIntercomStatus );
		private SOLNOTECIntercomCall priCall = default( SOLNOTECIntercomCall );
		private List<SOLNOTECIntercomStation> priStations = new List<SOLNOTECIntercomStation>();


		#endregion Variables

		#region Methods


		public void setCanMonitor( bool value ) { onConsole?.Invoke( $"{Name} canMonitor {value}" ); canMonitor = value; }

		public override string ToString() { return $"{ID} {Name} {status} {call} stations={stations.Count}" + ( isAvailable ? "" : " unavailable" ); }


		#endregion Methods

		#region Virtual Methods


		public virtual void setCall( string name, SOLNOTECIntercomAction action ) { }
		public virtual void setDial( string number ) { }
		public virtual void setStatus( SOLNOTECIntercomStatus value ) { }
		public virtual void setAllowPaging( bool value ) { }
		public virtual void setAllowMonitoring( bool value ) { }


		#endregion Virtual Methods

		#region Properties


		public bool hasStatus { get { return priHasStatus; } set { priHasStatus = value; } }
		public bool hasPaging { get { return priHasPaging; } set { priHasPaging = value; } }
		public bool hasMonitoring { get { return priHasMonitoring; } set { priHasMonitoring = value; } }
		public bool hasDial { get { return priHasDial; } set { priHasDial = value; } }
		public bool canMonitor { get { return priCanMonitor; } set { priCanMonitor = value; } }
		public bool allowPaging { get { return priAllowPaging; } set { priAllowPaging = value; } }
		public bool allowMonitoring { get { return priAllowMonitoring; } set { priAllowMonitoring = value; } }
		public SOLNOTECIntercomStatus status { get { return priStatus; } set { priStatus = value; } }
		public SOLNOTECIntercomCall call { get { return priCall; } set { priCall = value; } }
		public List<SOLNOTECIntercomStation> stations { get { return priStations; } set { priStations = value; } }


		#endregion Properties


	}

}
