using SOLNOTEC.BaseClass;

namespace SOLNOTEC.Devices
{
	//
	//  A preset saved on a WLED controller, as a switch device; turning it on recalls it
	//
	public class WLEDPreset : SOLNOTECSwitchDevice
	{

		#region Variables


		private readonly WLEDController priController;
		private readonly int priPreset;
		private string priTitle = string.Empty;
		/// <summary>
		/// Starts false, so the first preset load marks a new preset saved and sets its availability.
		/// </summary>
		private bool priIsSaved = default( bool );


		#endregion Variables

		#region Constructors


		internal WLEDPreset( WLEDController controller, int preset, string title )
		{
			priController = controller;
			priPreset = preset;
			ID = $"{controller.MAC}-{preset}";
			MAC = controller.MAC;
			Address = controller.Address;
			FirmwareVersion = controller.Firmware;
			aha( title );
			isInitialized = true;
		}


		#endregion Constructors

		#region Methods


		//
		//  Set the title, which is also the device name
		//
		internal void aha( string title ) { priTitle = title; Name = title; }
		//
		//  Set whether the preset is still saved on the controller
		//
		internal void agz( bool found ) { priIsSaved = found; }

		public override void setOn()
		{
			onConsole?.Invoke( $"WLEDPreset.setOn {ID} {Title}" );
			Controller.RecallPreset( Preset );
		}

		public override string ToString() { return $"{ID} {Title} {Address}" + ( isSaved ? "" : " unsaved" ) + ( isAvailable ? "" : " unavailable" ); }


		#endregion Methods

		#region Properties


		public WLEDController Controller { get { return priController; } }
		public int Preset { get { return priPreset; } }
		public string Title { get { return priTitle; } }
		public bool isSaved { get { return priIsSaved; } }


		#endregion Properties


	}

}
