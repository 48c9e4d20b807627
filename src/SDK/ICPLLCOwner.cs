using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK
{
	//
	//  The entity that owns one device's page: its settings, properties, events, actions and
	//  configuration, as the host sees them
	//
	public interface ICPLLCOwner
	{
		CPLLCSDKDeviceSettings Settings { get; }
		CPLLCSDKOwner Base { get; }
		HostEntity Entity { get; }
		CPLLCSDKConfiguration nd { get; }
		IDictionary<string, object> Properties { get; }
		IDictionary<string, SOLNOTECEvent> Events { get; }
		//! Every user action, by name, taking its value as text
		IDictionary<string, Action<string>> Actions { get; }
		bool isTesting { get; }
		bool initializing { get; }
		bool isLicensed { get; }
		bool isEnabled { get; }
		bool isInitialized { get; set; }

		void beginExtension( bool clear, bool hidden );
		void endExtension( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func );
	}
}
