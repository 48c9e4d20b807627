using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
	//
	//  Base class for a device whose page is a list of buttons, one of which may be its current mode
	//
	public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
	{

		#region Variables


		private List<string> priButtons = new List<string>();
		private string priMode = string.Empty;


		#endregion Variables

		#region Virtual Methods


		//
		//  A button of the list was pressed; a subclass acts on it
		//
		public virtual void setButton( int index ) { }


		#endregion Virtual Methods

		#region Properties


		public List<string> buttons { get { return priButtons; } set { priButtons = value; } }
		public string mode { get { return priMode; } set { priMode = value; } }


		#endregion Properties


	}

}
