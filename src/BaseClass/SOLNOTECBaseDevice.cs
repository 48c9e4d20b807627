using System;

namespace SOLNOTEC.BaseClass
{
	//
	//  Base class of every device: identity, availability and logging
	//
	public class SOLNOTECBaseDevice
	{

		#region Variables


		private string priID = string.Empty;
		private string priName = string.Empty;
		private string priMAC = string.Empty;
		private string priAddress = string.Empty;
		private string priManufacturer = string.Empty;
		private string priModel = string.Empty;
		private string priFirmwareVersion = string.Empty;
		private bool priIsAvailable = default( bool );
		private bool priIsInitialized = default( bool );


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;
		//! The device reports that its state changed
		public Action onChanged;


		#endregion Delegates

		#region Properties


		public string ID { get { return priID; } set { priID = value; } }
		public string Name { get { return priName; } set { priName = value; } }
		public string MAC { get { return priMAC; } set { priMAC = value; } }
		public string Address { get { return priAddress; } set { priAddress = value; } }
		public string Manufacturer { get { return priManufacturer; } set { priManufacturer = value; } }
		public string Model { get { return priModel; } set { priModel = value; } }
		public string FirmwareVersion { get { return priFirmwareVersion; } set { priFirmwareVersion = value; } }
		public bool isAvailable { get { return priIsAvailable; } set { priIsAvailable = value; } }
		public bool isInitialized { get { return priIsInitialized; } set { priIsInitialized = value; } }


		#endregion Properties


	}

}
