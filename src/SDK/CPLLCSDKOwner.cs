using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK
{
	//
	//  The start: the entity the host creates for one device. It creates the adapter that fits the
	//  device, runs its lifecycle, hands device changes to it and keeps the licence state.
	//
	public class CPLLCSDKOwner : HostEntity, ICPLLCOwner, IDisposable
	{

		#region Constants


		public const string product = "SOLNOTEC.SDK";


		#endregion Constants

		#region Variables


		private readonly CPLLCSDKDeviceSettings priSettings;
		private readonly SOLNOTECBaseDevice priDevice;
		private readonly CPLLCSDKConfiguration priNd = new CPLLCSDKConfiguration();
		private readonly Dictionary<string, object> priProperties = new Dictionary<string, object>();
		private readonly Dictionary<string, SOLNOTECEvent> priEvents = new Dictionary<string, SOLNOTECEvent>();
		private readonly Dictionary<string, Action<string>> priActions = new Dictionary<string, Action<string>>();
		private DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc priApply;
		private ICPLLCDevice priAdapter;
		private bool priInitializing = default( bool );
		private bool priIsLicensed = default( bool );
		private bool priIsEnabled = true;
		private bool priIsInitialized = default( bool );
		private bool priHasError = default( bool );


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;


		#endregion Delegates

		#region Constructors


		public CPLLCSDKOwner( CPLLCSDKDeviceSettings settings, SOLNOTECBaseDevice device )
		{
			priSettings = settings;
			priDevice = device;
			// The licence check stays in force: its state comes from the licence server alone.
			priIsLicensed = LicenseServer.isLicensed( product );
			// The page and feedback belong to the entity, so they exist before an adapter retrieves its
			// attributes; the adapter's own establish calls then keep them.
			establishPropertiesUI();
			establishPropertiesMain();
		}


		#endregion Constructors

		#region Methods


		//
		//  Run the adapter's lifecycle: attributes with the apply function, retrieve, properties,
		//  link, actions, events, initialization, then the licence state
		//
		public void Start()
		{
			onConsole?.Invoke( "CPLLCSDKOwner.Start " + priDevice?.Name );
			try
			{
				priInitializing = true;
				if( priAdapter == null && ( priAdapter = newAdapter() ) != null )
					priDevice.onChanged += update;
				var extension = priAdapter as ICPLLCDeviceExtension;
				extension?.establishAttributes( applyConfiguration );
				extension?.RetrieveAttributes();
				extension?.establishProperties();
				priAdapter?.Link();
				extension?.establishActions();
				extension?.establishEvents();
				priInitializing = false;
				priAdapter?.handleInitialization();
				priAdapter?.licenseStateChanged( priIsLicensed );
			} catch( Exception e ) { priHasError = true; onException?.Invoke( "CPLLCSDKOwner.Start", e ); } finally { priInitializing = false; }
		}

		//
		//  The adapter that fits the device; none for a device without a page
		//
		ICPLLCDevice newAdapter()
		{
			if( priDevice is SOLNOTECIntercomDevice intercom )
				return new CPLLCSDKDeviceIntercom( this, intercom ) { onConsole = onConsole, onException = onException };
			if( priDevice is SOLNOTECListButtonsDevice list )
				return new CPLLCSDKDeviceListInterlock( this, list, "Mode" ) { onConsole = onConsole, onException = onException };
			return null;
		}

		//
		//  The host applies configuration values
		//
		public void apply( IDictionary<string, string> values ) { priApply?.Invoke( values ); }

		void applyConfiguration( IDictionary<string, string> values )
		{
			onConsole?.Invoke( "CPLLCSDKOwner.applyConfiguration" );
			priNd.apply( values );
			var extension = priAdapter as ICPLLCDeviceExtension;
			extension?.RetrieveAttributes();
			// Actions and events follow the new settings; running them again leaves nothing stale.
			extension?.establishActions();
			extension?.establishEvents();
			RaiseDefinitionChangedEvent();
			priAdapter?.update();
		}

		//
		//  The device changed
		//
		public void update()
		{
			priAdapter?.update();
			// The current mode is handed on behind the same licence check as the other updates.
			if( priIsLicensed && priAdapter is CPLLCSDKDeviceListInterlock interlock )
				interlock.setMode( ( (SOLNOTECListButtonsDevice)priDevice ).mode );
		}

		public void beginExtension( bool clear, bool hidden )
		{
			if( clear )
				priNd.clear();
		}

		public void endExtension( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func ) { priApply = func; }

		//
		//  The page and its navigator
		//
		public void establishPropertiesUI()
		{
			addString( CPLLCSDKDeviceNames.ui );
			addString( CPLLCSDKDeviceNames.uiNavigator );
		}

		//
		//  The feedback the host shows for the device
		//
		public void establishPropertiesMain()
		{
			addString( CPLLCSDKDeviceNames.feedbackUi );
			addString( CPLLCSDKDeviceNames.feedbackUiTitle );
			addString( CPLLCSDKDeviceNames.feedbackStatus );
			addString( CPLLCSDKDeviceNames.feedbackUiState );
		}

		void addString( string name )
		{
			if( !priProperties.ContainsKey( name ) )
				priProperties[name] = new SOLNOTECProperty<string>( this, name, null, null, null, null, false, true, false, null, null, null, null, null ) { Value = string.Empty };
		}

		public void Dispose() { priAdapter?.Dispose(); }


		#endregion Methods

		#region Properties


		public CPLLCSDKDeviceSettings Settings { get { return priSettings; } }
		public SOLNOTECBaseDevice Device { get { return priDevice; } }
		public CPLLCSDKOwner Base { get { return this; } }
		public HostEntity Entity { get { return this; } }
		public CPLLCSDKConfiguration nd { get { return priNd; } }
		public IDictionary<string, object> Properties { get { return priProperties; } }
		public IDictionary<string, SOLNOTECEvent> Events { get { return priEvents; } }
		public IDictionary<string, Action<string>> Actions { get { return priActions; } }
		public ICPLLCDevice Adapter { get { return priAdapter; } }
		public bool isTesting { get { return priSettings.isTesting; } }
		public bool initializing { get { return priInitializing; } }
		public bool isLicensed { get { return priIsLicensed; } }
		public bool isEnabled { get { return priIsEnabled; } set { priIsEnabled = value; } }
		public bool isInitialized { get { return priIsInitialized; } set { priIsInitialized = value; } }
		public bool _hasError { get { return priHasError; } }


		#endregion Properties


	}

}
