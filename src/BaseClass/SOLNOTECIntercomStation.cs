using System;

namespace SOLNOTEC.BaseClass
{
	//
	//  What is done with an intercom station
	//
	public enum SOLNOTECIntercomAction
	{
		call,
		page,
		monitor
	}

	//
	//  A station an intercom can call
	//
	public class SOLNOTECIntercomStation
	{

		#region Variables


		private string priId = string.Empty;
		private string priName = string.Empty;
		private string priGroup = string.Empty;
		private bool priCanPage = default( bool );
		private bool priCanMonitor = default( bool );


		#endregion Variables

		#region Methods


		public override string ToString() { return $"{id} {name}"; }


		#endregion Methods

		#region Properties


		public string id { get { return priId; } set { priId = value; } }
		public string name { get { return priName; } set { priName = value; } }
		public string group { get { return priGroup; } set { priGroup = value; } }
		public bool canPage { get { return priCanPage; } set { priCanPage = value; } }
		public bool canMonitor { get { return priCanMonitor; } set { priCanMonitor = value; } }


		#endregion Properties


	}

}
