using System;

namespace SOLNOTEC.SDK.Device
{
	//
	//  Settings of one device's page
	//
	public class CPLLCSDKDeviceSettings
	{

		#region Variables


		private bool priHasEnableDisable = default( bool );
		private bool priHasEvents = default( bool );
		private bool priHasHome = default( bool );
		private bool priHasRoom = default( bool );
		private bool priHasTileOnly = default( bool );
		private bool priHasPin = default( bool );
		/// <summary>
		/// True when this instance drives the device; other instances only show it.
		/// </summary>
		private bool priIsDevice = default( bool );
		private bool priIsTesting = default( bool );
		private string priUiTitle = string.Empty;
		private string priCoverType = string.Empty;


		#endregion Variables

		#region Properties


		public bool hasEnableDisable { get { return priHasEnableDisable; } set { priHasEnableDisable = value; } }
		public bool hasEvents { get { return priHasEvents; } set { priHasEvents = value; } }
		public bool hasHome { get { return priHasHome; } set { priHasHome = value; } }
		public bool hasRoom { get { return priHasRoom; } set { priHasRoom = value; } }
		public bool hasTileOnly { get { return priHasTileOnly; } set { priHasTileOnly = value; } }
		public bool hasPin { get { return priHasPin; } set { priHasPin = value; } }
		public bool isDevice { get { return priIsDevice; } set { priIsDevice = value; } }
		public bool isTesting { get { return priIsTesting; } set { priIsTesting = value; } }
		public string uiTitle { get { return priUiTitle; } set { priUiTitle = value; } }
		public string coverType { get { return priCoverType; } set { priCoverType = value; } }


		#endregion Properties


	}

}
