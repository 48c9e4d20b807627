using System;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK.Device
{
	//
	//  A device adapter as its owner runs it
	//
	public interface ICPLLCDevice : IDisposable
	{
		void Link();
		void handleInitialization();
		//! The device changed
		void update();
		void licenseStateChanged( bool state );
	}

	//
	//  The page extension of a device adapter: its configuration, properties, actions and events
	//
	public interface ICPLLCDeviceExtension
	{
		void establishAttributes( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func );
		void RetrieveAttributes();
		void establishProperties();
		void establishActions();
		void establishEvents();
	}
}
