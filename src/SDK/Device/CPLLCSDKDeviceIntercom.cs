/*
 * Connects one intercom device object to a page of UI controls and to the owner's properties and
 * events. The constructor builds the controls that the settings and the device's capability flags
 * call for, and Link wires their callbacks and runs the first UI pass. The establish and retrieve
 * methods define and read back configuration attributes, properties, actions and events. update
 * copies device state into the controls and feedback properties, rebuilds the page markup when the
 * station list changes, and fires ring, talk or done events when the call state changes. User
 * input from the controls goes back to the device through its set methods only when
 * settings.isDevice is true.
 */
using System;
using System.Collections.Generic;
using SOLNOTEC.BaseClass;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Data;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
	{
	//! Class for SDK device intercom
	public class CPLLCSDKDeviceIntercom : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
		{
		/// <summary>
		/// Key of the boolean configuration attribute; establishAttributes adds it and
		/// RetrieveAttributes reads it back by this same name.
		/// </summary>
		public const string ioCanMonitor = "canMonitor";
		/// <summary>
		/// Backing field for onConsole. Link hands this raw field, not the gated property, to every
		/// child control, so the children get the delegate whatever the owner's testing flag is.
		/// </summary>
		private Action<string> onConsole_;
		//! Delegate for exceptions
		public Action<string, Exception> onException;
		//! Allows the add of attributes
		public Action addAttributes;
		//!< Device
		private SOLNOTECIntercomDevice _device;
		//!< Owner
		private ICPLLCOwner _owner;
		//!< Settings
		private CPLLCSDKDeviceSettings _settings;
		//!< Screen
		private CPLLCSDKExtensionUIScreen _screen;
		//!< Enable/Disable
		private CPLLCSDKExtensionUIEnableDisable _enableDisable;
		//!< Pin Code
		private CPLLCSDKExtensionUIPinCode _pinCode;
		//!< Call Status
		private CPLLCSDKExtensionUITextDisplay _status;
		//!< Status
		private CPLLCSDKExtensionUIDropDown _availability;
		//!< Ringing
		private CPLLCSDKExtensionUIToggleSwitch _ringing;
		//!< Talking
		private CPLLCSDKExtensionUIToggleSwitch _talking;
		//!< Dial Pad
		private CPLLCSDKExtensionUIKeypad _dialKeypad;
		//!< Dial Result
		private CPLLCSDKExtensionUITextDisplay _dialResult;
		//!< Action Button
		private CPLLCSDKExtensionUIButton _button;
		//!< Event Button
		private CPLLCSDKExtensionUIListStations _events;
		//!< Ringing Change
		private SOLNOTECChangeEvent _changeRinging;
		//!< Talking Change
		private SOLNOTECChangeEvent _changeTalking;
		//!< Call
		private SOLNOTECIntercomCall _call;
		//!< In Event
		private bool _inEvent = true;
		//! Logging delegate
		public Action<string> onConsole
			{
			// Yields the logger only while the owner reports isTesting, or when there is no owner
			// (null falls back to true); otherwise null, so every onConsole?.Invoke call here is
			// skipped and its string arguments are not built.
			get { return ((_owner?.isTesting ?? true) ? onConsole_ : null); }
			set { onConsole_ = value; }
			}
		//! Intercom device
		internal SOLNOTECIntercomDevice Device
			{
			get { return _device; }
			set { _device = value; }
			}
		//! Owner
		internal ICPLLCOwner Owner
			{
			get { return _owner; }
			set { _owner = value; }
			}
		//! Settings
		internal CPLLCSDKDeviceSettings Settings
			{
			get { return _settings; }
			set { _settings = value; }
			}
		//! List of status items
		private static readonly Dictionary<SOLNOTECIntercomStatus, string> _statusItems = new Dictionary<SOLNOTECIntercomStatus, string>
			{
				{ SOLNOTECIntercomStatus.enabled, "Monitoring and Intercom Enabled" },
				{ SOLNOTECIntercomStatus.pagingDisabled, "Monitoring and Paging Disabled" },
				{ SOLNOTECIntercomStatus.disabled, "Monitoring, Paging and Intercom Disabled" }
			};
		//! Call states
		private static readonly Dictionary<SOLNOTECIntercomCall, string> _callStates = new Dictionary<SOLNOTECIntercomCall, string>
			{
				{ SOLNOTECIntercomCall.idle, "Available" },
				{ SOLNOTECIntercomCall.ringing, "Ringing" },
				{ SOLNOTECIntercomCall.connected, "Talking" }
			};
		//! Constructor with owner and device
		public CPLLCSDKDeviceIntercom(ICPLLCOwner owner, SOLNOTECIntercomDevice device)
			{
			try
				{
				// owner is dereferenced at once for its Settings, so a null owner throws; the
				// catch reports and rethrows, so a failed construction always reaches the caller.
				_device = device;
				_owner = owner;
				_settings = owner.Settings;
				// The enable/disable control exists only when the settings ask for it; elsewhere a
				// missing control is read as the enabled state (State ?? true).
				if (_settings.hasEnableDisable)
					{ _enableDisable = new CPLLCSDKExtensionUIEnableDisable(_owner, CPLLCSDKDevicesCommon.feedbackState, 0); }
				// Screen, pin code, status display and station list are always created, and later
				// methods use _screen, _status and _events without null checks.
				_screen = new CPLLCSDKExtensionUIScreen(_owner, _device.Name, _settings, 10);
				_pinCode = new CPLLCSDKExtensionUIPinCode(_owner, _device.Name, _settings, 20);
				_status = new CPLLCSDKExtensionUITextDisplay(_owner, CPLLCSDKDevicesCommon.statusDisplay, 30, 1);
				_events = new CPLLCSDKExtensionUIListStations(_owner, CPLLCSDKDevicesCommon.@event, 100);
				// The availability dropdown depends on the device reporting status support; its
				// choices are set later from _statusItems in establishProperties.
				if (_device.hasStatus)
					{ _availability = new CPLLCSDKExtensionUIDropDown(_owner, CPLLCSDKDevicesCommon.status, 31, _settings) { SequenceName = CPLLCSDKDeviceNames.deviceStatus, hasChoiceEvents = true, hasSave = false }; }
				// The ringing toggle is tied to paging support and mirrors allowPaging.
				if (_device.hasPaging)
					{ _ringing = new CPLLCSDKExtensionUIToggleSwitch(_owner, CPLLCSDKDevicesCommon.ringing, 40, CPLLCSDKDeviceNames.entityInfo, CPLLCSDKDeviceNames.entitySequence) { hasSequence = true, hasSave = true }; }
				// The talking toggle is tied to monitoring support and mirrors allowMonitoring.
				if (_device.hasMonitoring)
					{ _talking = new CPLLCSDKExtensionUIToggleSwitch(_owner, CPLLCSDKDevicesCommon.talking, 41, CPLLCSDKDeviceNames.entityInfo, CPLLCSDKDeviceNames.entitySequence) { hasSequence = true, hasSave = true }; }
				// Keypad, result display and dial button are created together, so later code
				// checks only _dialKeypad for null before using _dialResult and _button.
				if (_device.hasDial)
					{ _dialKeypad = new CPLLCSDKExtensionUIKeypad(_owner, CPLLCSDKDevicesCommon.keypad, 50, CPLLCSDKDevicesCommon.dialSymbols, CPLLCSDKDevicesCommon.intercomDial); _dialResult = new CPLLCSDKExtensionUITextDisplay(_owner, CPLLCSDKDevicesCommon.dialDisplay, 51, 1); _button = new CPLLCSDKExtensionUIButton(_owner, null, 52, new CPLLCSDKUIXButton { text = CPLLCSDKDevicesCommon.dialButton, uiText = CPLLCSDKDevicesCommon.dialButton, icon = CPLLCSDKDevicesCommon.dialButtonIcon, active = true, hasAction = true, noAttributes = true }) { hasSequence = false, hasEvent = false }; }
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device?.Name + ".Constructor", e); throw; }
			}
		//! Enumerates the existing toggle switches
		/*!
		\return IEnumerable the toggle switches
		*/
		private IEnumerable<CPLLCSDKExtensionUIToggleSwitch> disposeList()
			{
			// Yields only the toggles that were created; Dispose and establishActions use it so
			// absent toggles are skipped.
			if (_ringing != null)
				{ yield return _ringing; }
			if (_talking != null)
				{ yield return _talking; }
			}
		//! Disposes 
		public void Dispose()
			{
			// Disposes each child that exists; optional children use the null-conditional call, so
			// devices without a capability are handled.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".Dispose");
			_enableDisable?.Dispose();
			_screen?.Dispose();
			_pinCode?.Dispose();
			_status?.Dispose();
			_availability?.Dispose();
			foreach (var item in disposeList())
				{ item.Dispose(); }
			_dialKeypad?.Dispose();
			_dialResult?.Dispose();
			_button?.Dispose();
			_events?.Dispose();
			}
		//! Links callers and handlers
		public void Link()
			{
			try
				{
				onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.linkLog, CPLLCSDKDevicesCommon.device, _device.Name, _settings.isTesting));
				// With no enable/disable control there is no change notification to wait for, so
				// the page is built in the enabled state at once.
				if (_enableDisable != null)
					{
					_enableDisable.onConsole = onConsole_;
					// Some handlers are added with += and some assigned with =; calling Link again
					// stacks the += handlers but replaces the assigned ones.
					_enableDisable.onException += onException;
					_enableDisable.onValueChanged += onEnableDisable;
					}
				else
					{ enableDisableUI(true); }
				_screen.onConsole = onConsole_;
				_screen.onException += onException;
				_status.onConsole = onConsole_;
				_status.onException += onException;
				_pinCode.onConsole = onConsole_;
				_pinCode.onException += onException;
				// The pin code control is linked with the testing flag before its lock and unlock
				// handlers are attached.
				_pinCode.Link(_settings.isTesting);
				_pinCode.onPinLocked += handlePinLocked;
				_pinCode.onPinUnLocked += handlePinUnLocked;
				_events.onConsole = onConsole_;
				_events.onException = onException;
				_events.hasDial = _device.hasDial;
				// Call and dial requests from the station list come back through handleCall and
				// handleDial.
				_events.onCall = handleCall;
				_events.onDial = handleDial;
				_events.Link(_settings.isTesting);
				if (_availability != null)
					{
					_availability.onConsole = onConsole_;
					_availability.onException = onException;
					_availability.onValueChanged = onStatus;
					}
				// handleToggleSwitch returns early on a null switch, so both calls are safe on
				// devices lacking paging or monitoring.
				handleToggleSwitch(_ringing, onRinging);
				handleToggleSwitch(_talking, onTalking);
				if (_dialKeypad != null)
					{
					_dialKeypad.onConsole = onConsole_;
					_dialKeypad.onException += onException;
					_dialKeypad.onValueChanged = onEnterDigits;
					_dialResult.onConsole = onConsole_;
					_dialResult.onException += onException;
					_button.onConsole = onConsole_;
					_button.onException += onException;
					_button.onButtonPressed = onDialButton;
					}
				// updateUIInitialize sets owner.isInitialized, so the updateUI call that follows
				// skips its own initialization branch and only refreshes the pin code.
				updateUIInitialize();
				updateUI();
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".Link", e); }
			}
		//! Handles the Toggle Switch initializing
		/*!
		/param b CPLLCSDKExtensionUIToggleSwitch the Toggle Switch to initialize
		/param d Action the action to do when state changes
		*/
		private void handleToggleSwitch(CPLLCSDKExtensionUIToggleSwitch b, Action<bool> d)
			{
			// Hooks a toggle's logging, exceptions and value changes; a null toggle is ignored.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".handToggleSwitch");
			if (b == null)
				{ return; }
			b.onConsole = onConsole_;
			b.onException += onException;
			// The handler is wrapped in an anonymous delegate, so it cannot later be removed with
			// -= using d itself.
			b.onValueChanged += delegate (bool done)
			{
				d(done);
			};
			}
		//! Converts a status string into a status value
		/*!
		/param b string the string to convert
		/param d SOLNOTECIntercomStatus the corresponding status
		\return bool true if a found else false
		*/
		private static bool getStatus(string b, out SOLNOTECIntercomStatus d)
			{
			// Looks a status up by its display text, case-insensitive; for example "monitoring and
			// paging disabled" gives pagingDisabled.
			foreach (var e in _statusItems)
				{
				if (e.Value.Equals(b, StringComparison.OrdinalIgnoreCase))
					{
					d = e.Key;
					return true;
					}
				}
			// On no match the out value is enabled but the method returns false; onStatus returns
			// on false, so this default is never applied.
			d = SOLNOTECIntercomStatus.enabled;
			return false;
			}
		//! License state changed handler
		/*!
		\param state bool the new license state
		*/
		public void licenseStateChanged(bool state)
			{
			// Availability feedback here needs both the license state and device availability;
			// true and an unavailable device still give false.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.licenseStateLog, CPLLCSDKDevicesCommon.device, _device.Name, state));
			((SOLNOTECProperty<bool>)_owner.Properties[CPLLCSDKDeviceNames.feedbackAvailable]).Value = (state && _device.isAvailable);
			}
		//! Attributes creation method
		/*!
		\param func DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc the delegate to use for attributes creation
		*/
		public void establishAttributes(Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
			{
			try
				{
				// All attribute definitions must fall between beginExtension and
				// endExtension(func); exceptions are reported and not rethrown.
				onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.establishLog, CPLLCSDKDevicesCommon.device, _device.Name, _owner.isTesting));
				_owner.beginExtension(true, false);
				_screen.establishAttributes();
				_pinCode.establishAttributes();
				// The canMonitor boolean is added here; RetrieveAttributes reads it through
				// owner.nd.getBool with the same key.
				_owner.nd.addBoolean(ioCanMonitor, CPLLCSDKDeviceNames.deviceMonitoring, CPLLCSDKDeviceNames.devicePaging, false, false, false);
				// Toggles exist only for supported capabilities, so only those add attributes.
				_ringing?.establishAttributes(false);
				_talking?.establishAttributes(false);
				_enableDisable?.establishAttributes();
				// Lets outside code add its own attributes before endExtension closes the set.
				addAttributes?.Invoke();
				_owner.endExtension(func);
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishAttributes", e); }
			}
		//! Retrieves all attributes including those shared with another device
		public void RetrieveAttributes()
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".RetrieveAttributes");
			_pinCode?.retrieveAttributes();
			// With no pin code control, hasPin becomes false.
			_settings.hasPin = _pinCode?.hasPinCode ?? false;
			_screen?.retrieveAttributes();
			// The device receives the stored flag, and the station list is then given the device's
			// resulting canMonitor value, not the raw attribute.
			_device.setCanMonitor(_owner.nd.getBool(ioCanMonitor));
			_events.canMonitor = _device.canMonitor;
			if (_ringing != null)
				{
				_ringing.retrieveAttributes();
				// Stored toggle values are copied into the device fields only;
				// handleInitialization later sends them to the device when isDevice is set.
				_device.allowPaging = _ringing.Value;
				}
			if (_talking != null)
				{
				_talking.retrieveAttributes();
				_device.allowMonitoring = _talking.Value;
				}
			// Change trackers are reset after the toggles are reloaded; they are null until
			// establishEvents creates them.
			_changeRinging?.Reset();
			_changeTalking?.Reset();
			_events.setStations(_device.stations);
			_enableDisable?.retrieveAttributes();
			// Rebuilds the page with the stored enable state, or enabled when there is no
			// enable/disable control.
			enableDisableUI(_enableDisable?.State ?? true);
			}
		//! Establishes the owner properties
		public void establishProperties()
			{
			try
				{
				// Creates the base UI and main properties before the device-specific ones that
				// other methods cast and write.
				onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishProperties");
				_owner.Base.establishPropertiesUI();
				_owner.Base.establishPropertiesMain();
				// feedbackAvailable is created with value true; licenseStateChanged, deviceUpdate
				// and updateUI later overwrite it.
				_owner.Properties[CPLLCSDKDeviceNames.feedbackAvailable] = new SOLNOTECProperty<bool>(_owner, CPLLCSDKDeviceNames.feedbackAvailable, null, null, null, null, false, true, false, null, null, null, null, null) { Value = true };
				_enableDisable?.establishProperties();
				_pinCode?.establishProperties();
				_status.establishProperties();
				// The dropdown's choices are the three display strings of _statusItems, which
				// getStatus maps back to status values.
				_availability?.setAvailable(_statusItems.Values);
				_availability?.establishProperties();
				_ringing?.establishProperties();
				_talking?.establishProperties();
				_dialKeypad?.establishProperties();
				_dialResult?.establishProperties();
				_button?.establishProperties();
				_events.establishProperties();
				_events.setStations(_device.stations);
				// Ring and talk properties start from the device's current call state: ringing
				// sets the first, connected the second.
				establishCalerProperties(CPLLCSDKDeviceNames.deviceRing, CPLLCSDKDevicesCommon.ringingInformational, _device.call == SOLNOTECIntercomCall.ringing);
				establishCalerProperties(CPLLCSDKDeviceNames.deviceTalk, CPLLCSDKDevicesCommon.talkingInformational, _device.call == SOLNOTECIntercomCall.connected);
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishProperties", e); }
			}
		//! Establishes the feedback properties
		/*!
		/param nm string the feedback property
		/param dsc string the description
		/param b bool the value
		*/
		private void establishCalerProperties(string nm, string dsc, bool b)
			{
			// Creates the property only when the name is absent; a repeated call keeps the
			// existing property and ignores b.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establisCallerdProperties");
			if (_owner.Properties.ContainsKey(nm))
				{ return; }
			_owner.Properties[nm] = new SOLNOTECProperty<bool>(_owner, nm, null, null, null, null, true, false, false, null, null, null, null, dsc) { Value = b };
			}
		//! Triggers the property if the value has changed
		/*!
		/param nm string the property
		/param b bool its new value
		*/
		private void triggerProperty(string nm, bool b)
			{
			// Missing properties are ignored, and the value is written only when it differs from
			// the current one.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".triggerProperty");
			if (!_owner.Properties.ContainsKey(nm))
				{ return; }
			var d = (SOLNOTECProperty<bool>)_owner.Properties[nm];
			if (d.Value != b)
				{ d.Value = b; }
			}
		//! Establishes actions
		public void establishActions()
			{
			// Registers actions for every control that exists; the station list always registers.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishActions");
			_enableDisable?.establishActions();
			_pinCode?.establishActions();
			_availability?.establishActions();
			foreach (var item in disposeList())
				{ item.establishActions(); }
			_dialKeypad?.establishActions();
			_button?.establishActions();
			_events.establishActions();
			}
		//! Establishes events
		public void establishEvents()
			{
			try
				{
				// All seven event names are removed first, so repeated calls start from no events,
				// and the change trackers are dropped.
				onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishEvents");
				_enableDisable?.establishEvents();
				_pinCode?.establishEvents();
				foreach (var item in new string[] { CPLLCSDKDeviceNames.eventRing, CPLLCSDKDeviceNames.eventTalk, CPLLCSDKDeviceNames.eventDone, CPLLCSDKDeviceNames.eventButtonHome, CPLLCSDKDeviceNames.eventButtonRoom, CPLLCSDKDeviceNames.eventButtonLockTimer, CPLLCSDKDeviceNames.eventButtonLockPin })
					{ SOLNOTECEvent.Remove(_owner, item); }
				_changeRinging = null;
				_changeTalking = null;
				// With events turned off the method stops after the removal; checkCallers then
				// finds no event to trigger and update skips the null trackers.
				if (_settings.hasEvents == false)
					{ return; }
				_availability?.establishEvents();
				// Ring, talk and done are the three events checkCallers can trigger; the button
				// event names removed above are not created again here.
				_owner.Events[CPLLCSDKDeviceNames.eventRing] = new SOLNOTECEvent(_owner, CPLLCSDKDeviceNames.eventRing, "Ringing", true);
				_owner.Events[CPLLCSDKDeviceNames.eventTalk] = new SOLNOTECEvent(_owner, CPLLCSDKDeviceNames.eventTalk, "Talking", true);
				_owner.Events[CPLLCSDKDeviceNames.eventDone] = new SOLNOTECEvent(_owner, CPLLCSDKDeviceNames.eventDone, CPLLCSDKDevicesCommon.changedStatus, true);
				// A change tracker is made only for toggles that exist.
				if (_ringing != null)
					{ _changeRinging = establishCalerUI(CPLLCSDKDevicesCommon.ringingEvent, CPLLCSDKDevicesCommon.ringing); }
				if (_talking != null)
					{ _changeTalking = establishCalerUI(CPLLCSDKDevicesCommon.talkingEvent, CPLLCSDKDevicesCommon.talking); }
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establishEvents", e); }
			}
		//! Establishes Toggle Switch UI entities
		/*!
		/param nm string the entity name
		/param dsc string the entity description
		\return SOLNOTECChangeEvent the created entity
		*/
		private SOLNOTECChangeEvent establishCalerUI(string nm, string dsc)
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".establisCallerProperties");
			// Builds the tracker's entity names by suffixing nm with the info and sequence names,
			// and its descriptions by suffixing dsc.
			return new SOLNOTECChangeEvent(_owner, nm + CPLLCSDKDeviceNames.entityInfo, dsc + CPLLCSDKDevicesCommon.toggleInfo, nm + CPLLCSDKDeviceNames.entitySequence, dsc + CPLLCSDKDevicesCommon.toggleSequence) { onConsole = onConsole_, onException = onException };
			}
		//! Check Call properties
		private void checkCallers()
			{
			// Fires an event only on a call state change. While _inEvent is still true, the first
			// call just records the state; it starts true and handleInitialization clears it.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.calleerLog, CPLLCSDKDevicesCommon.device, _device.Name, _call, _device.call));
			if (_inEvent == true)
				{
				_inEvent = false;
				_call = _device.call;
				return;
				}
			// No change since the last call means no event, so repeated updates in one state fire
			// nothing.
			if (_device.call == _call)
				{ return; }
			_call = _device.call;
			// Ringing maps to eventRing, connected to eventTalk, and any other state to eventDone;
			// for example ringing then connected fires eventTalk, and connected then idle fires
			// eventDone.
			var val = _device.call == SOLNOTECIntercomCall.ringing ? CPLLCSDKDeviceNames.eventRing : _device.call == SOLNOTECIntercomCall.connected ? CPLLCSDKDeviceNames.eventTalk : CPLLCSDKDeviceNames.eventDone;
			if (_owner.Events.ContainsKey(val))
				{ _owner.Events[val].Trigger(); }
			}
		//! Handles initialization
		public void handleInitialization()
			{
			// When acting as the device, sends the paging and monitoring flags that
			// RetrieveAttributes loaded, but only for capabilities that have toggles.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.handleLog, CPLLCSDKDevicesCommon.device, _device.Name, _settings.isDevice));
			if (_settings.isDevice)
				{
				if (_ringing != null)
					{ _device.setAllowPaging(_device.allowPaging); }
				if (_talking != null)
					{ _device.setAllowMonitoring(_device.allowMonitoring); }
				}
			// Records the current call as the baseline, so the state at startup raises no ring,
			// talk or done event.
			_call = _device.call;
			_inEvent = false;
			update();
			}
		//! Handles enable/disable change
		/*!
		/param state bool the new UX state
		*/
		public void enableDisableUI(bool state)
			{
			// Puts the full page markup (enabled) or the empty page (disabled) into the ui
			// property, together with the navigator destination, in one batch.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.changedLog, CPLLCSDKDevicesCommon.device, _device.Name, state));
			var ui = state ? uiEnable() : uiDisable();
			// The navigator is empty when enabled and formatDestinationPage when disabled.
			var dt = state == true ? string.Empty : CPLLCSDKDeviceNames.formatDestinationPage;
			using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
				{
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.ui]).Value = ui;
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.uiNavigator]).Value = dt;
				}
			indicateState(state);
			}
		//! Generates the enable UI
		/*!
		\return string the generated UI
		*/
		private string uiEnable()
			{
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.callLog, CPLLCSDKDevicesCommon.device, _device.Name, _settings.hasHome, _settings.hasRoom, _settings.hasTileOnly, _settings.hasPin, _events.Count));
			// The dial section is empty without a keypad; otherwise it is keypad, result display,
			// and the button inside a button group.
			var dial = (_dialKeypad == null ? string.Empty : _dialKeypad.createUI(15) + _dialResult.createUI(15) + CPLLCSDKUIX.uiButtonGroupBegin(15) + _button.createUI(18) + CPLLCSDKUIX.uiButtonGroupEnd(15));
			// In C#, string concatenation treats a null operand as empty, so each absent optional
			// control (pin code, availability, toggles) adds nothing to the markup.
			return CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom, false, _settings.hasTileOnly, _settings.hasPin) + CPLLCSDKUIX.uiPageBegin(CPLLCSDKDeviceNames.uiScreenName, true) + _pinCode?.createUI(15) + CPLLCSDKUIX.uiControlGroupBegin(CPLLCSDKDeviceNames.name, 12) + _status.createUI(15) + _availability?.createUI(15) + _ringing?.createUI(15) + _talking?.createUI(15) + dial + CPLLCSDKUIX.uiControlGroupEnd(12) + _events.createUI(12) + CPLLCSDKUIX.uiPageEnd() + CPLLCSDKUIX.uiFooter(_events.createAlerts(6));
			}
		//! Generates the disable UI
		/*!
		\return string the generated UI
		*/
		private string uiDisable()
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".uiDisabled");
			// The disabled page has the header and an empty page with no controls or alerts.
			return CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom) + CPLLCSDKUIX.uiPageBegin(CPLLCSDKDeviceNames.uiScreenName, true) + CPLLCSDKUIX.uiPageEnd() + CPLLCSDKUIX.uiFooter(string.Empty);
			}
		//! Indicates the current enable/disable state
		/*!
		/param b bool the new state
		*/
		private void indicateState(bool b)
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".indicateState");
			// Disabled shows the disabled text; enabled shows the availability and call state from
			// availableStatus. The same text goes to both the status and the UI state feedback.
			var st = b == true ? availableStatus() : CPLLCSDKDevicesCommon.disabled;
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".indicateState=" + st);

			using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
				{
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackUi]).Value = CPLLCSDKDevicesCommon.intercom;
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackUiTitle]).Value = _settings.uiTitle;
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackStatus]).Value = st;
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackUiState]).Value = st;
				}
			}
		//! Returns the available status
		/*!
		\return string the returned status
		*/
		private string availableStatus()
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".availableStatus");
			// An unavailable device always reports notAvailable. Otherwise idle gives "Available",
			// ringing "Ringing" and connected "Talking"; any other call value gives an empty
			// string.
			if (!_device.isAvailable)
				{ return CPLLCSDKDevicesCommon.notAvailable; }
			string rs;
			if (!_callStates.TryGetValue(_device.call, out rs))
				{ return string.Empty; }
			return rs;
			}
		//! Updates the device properties
		public void update()
			{
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.updateLog, CPLLCSDKDevicesCommon.device, _device.Name, _device));
			// Nothing is pushed while the owner has an error, is initializing or is unlicensed.
			if (_owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
				{ return; }
			try
				{
				var updated = false;
				// deviceUpdate runs in one batched property update and returns whether the station
				// list changed.
				using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
					{ updated = deviceUpdate(); }
				// The station list is part of the page markup, so a change rebuilds the whole page
				// and raises the definition changed event.
				if (updated)
					{
					enableDisableUI(_enableDisable?.State ?? true);
					_owner.Entity.RaiseDefinitionChangedEvent();
					}
				// The feedback state is refreshed on every update, changed or not.
				indicateState(_enableDisable?.State ?? true);
				checkCallers();
				// The trackers receive the current paging and monitoring flags; they are null when
				// events are off or the toggle is absent.
				_changeRinging?.Update(_device.allowPaging);
				_changeTalking?.Update(_device.allowMonitoring);
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".handleOnCallChange", e); }
			}
		//! Handles device updates
		/*!
		\return bool true if updated else false
		*/
		private bool deviceUpdate()
			{
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.deviceLog, CPLLCSDKDevicesCommon.device, _device.Name, _device.call, _device.status, _device.stations.Count));
			((SOLNOTECProperty<bool>)_owner.Properties[CPLLCSDKDeviceNames.feedbackAvailable]).Value = _device.isAvailable;
			_status.setText(availableStatus(), string.Empty, string.Empty, string.Empty);
			triggerProperty(CPLLCSDKDeviceNames.deviceRing, _device.call == SOLNOTECIntercomCall.ringing);
			triggerProperty(CPLLCSDKDeviceNames.deviceTalk, _device.call == SOLNOTECIntercomCall.connected);
			string d;
			// The dropdown shows the status display text; a status not in _statusItems leaves it
			// unchanged.
			if (_availability != null && _statusItems.TryGetValue(_device.status, out d))
				{ _availability.setValue(d); }
			// Toggles are written only when they differ from the device flags.
			if (_ringing != null && _ringing.Value != _device.allowPaging)
				{ _ringing.setValue(_device.allowPaging); }
			if (_talking != null && _talking.Value != _device.allowMonitoring)
				{ _talking.setValue(_device.allowMonitoring); }
			// Optional controls are refreshed with the device's availability.
			_availability?.updateUI(true, _device.isAvailable);
			_ringing?.updateUI(true, _device.isAvailable);
			_talking?.updateUI(true, _device.isAvailable);
			// The result is whether setStations changed the list, which tells callers to rebuild
			// the page.
			return _events.setStations(_device.stations);
			}
		//! Updates the device UI once
		public void updateUIInitialize()
			{
			// Runs once per owner: Link calls it directly, and updateUI calls it while
			// owner.isInitialized is still false.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".updateUIInitialize=" + _settings.uiTitle);
			var utd = false;
			using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
				{
				((SOLNOTECProperty<string>)_owner.Properties[CPLLCSDKDeviceNames.feedbackUiTitle]).Value = _settings.uiTitle;
				// Every control's initializeUI and the first device sync share one batched
				// property update.
				_enableDisable?.initializeUI();
				_pinCode?.initializeUI();
				_status.initializeUI();
				_availability?.initializeUI(CPLLCSDKDevicesCommon.status);
				_ringing?.initializeUI(CPLLCSDKDevicesCommon.ringing);
				_talking?.initializeUI(CPLLCSDKDevicesCommon.talking);
				_dialKeypad?.initializeUI();
				_dialResult?.initializeUI();
				_button?.initializeUI();
				_events.initializeUI();
				utd = deviceUpdate();
				}
			// The page is rebuilt only if the first sync changed the stations.
			if (utd)
				{ enableDisableUI(_enableDisable?.State ?? true); }
			indicateState(_enableDisable?.State ?? true);
			// Marks the owner initialized so later updateUI calls skip this method.
			_owner.isInitialized = true;
			}
		//! Updates the device UI
		public void updateUI()
			{
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".updateUI");
			// Availability feedback is checked before the guard below, so it follows the license
			// and device even while other updates are blocked; it is written only if the property
			// exists and differs.
			var available = (_owner.isLicensed && _device.isAvailable);
			if (_owner.Properties.ContainsKey(CPLLCSDKDeviceNames.feedbackAvailable) && ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCSDKDeviceNames.feedbackAvailable]).Value != available)
				{ ((SOLNOTECProperty<bool>)_owner.Properties[CPLLCSDKDeviceNames.feedbackAvailable]).Value = available; }
			try
				{
				onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.updateUICheckLog, CPLLCSDKDevicesCommon.device, _device.Name, _owner.Base._hasError, _owner.initializing, _owner.isLicensed, _owner.isEnabled));
				if (_owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
					{ return; }
				// The first updateUI after the owner is ready also does the one-time
				// initialization.
				if (!_owner.isInitialized)
					{ updateUIInitialize(); }
				// After initialization, only the pin code control is refreshed here.
				using (_owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
					{ _pinCode?.updateUI(true, true); }
				}
			catch (Exception e)
				{ onException?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".updateUI", e); }
			}
		//! Handles enable/disable state change
		/*!
		/param b bool the new enable state
		*/
		private void onEnableDisable(bool b)
			{
			// The enable/disable control's change rebuilds the page in the new state.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.enableDisableLog, CPLLCSDKDevicesCommon.device, _device.Name, b));
			enableDisableUI(b);
			}
		//! Handles pin locked
		private void handlePinLocked()
			{
			// The pin code decides hasPin; uiEnable passes it to the page header the next time the
			// page is built.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".handlePinLocked");
			_settings.hasPin = _pinCode.hasPinCode;
			}
		//! Handles pin unlocked
		private void handlePinUnLocked()
			{
			// Same as the locked handler: hasPin follows whatever the pin code now reports.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".handlePinUnLocked");
			_settings.hasPin = _pinCode.hasPinCode;
			}
		//! Handles call
		/*!
		/param nm string the caller
		/param action SOLNOTECIntercomAction the call action
		*/
		private void handleCall(string nm, SOLNOTECIntercomAction action)
			{
			// Each user action extends the pin code timer; the call command reaches the device
			// only when acting as the device.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.doLog, CPLLCSDKDevicesCommon.device, _device.Name, action, nm, _settings.isDevice));
			_pinCode?.timerExtend();
			if (_settings.isDevice)
				{ _device.setCall(nm, action); }
			}
		//! Handles dialing
		/*!
		/param num string the number to call
		*/
		private void handleDial(string num)
			{
			// Dialing also extends the pin timer and is sent only when acting as the device.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.dialLog, CPLLCSDKDevicesCommon.device, _device.Name, num, _settings.isDevice));
			_pinCode?.timerExtend();
			if (_settings.isDevice)
				{ _device.setDial(num); }
			}
		//! Handles status change
		/*!
		/param nm string the new status
		*/
		private void onStatus(string nm)
			{
			// The pin timer is extended before the lookup, so even an unknown status text counts
			// as activity.
			onConsole?.Invoke(string.Format(CPLLCSDKDevicesCommon.statusLog, CPLLCSDKDevicesCommon.device, _device.Name, nm, _settings.isDevice));
			_pinCode?.timerExtend();
			SOLNOTECIntercomStatus rs;
			if (!getStatus(nm, out rs))
				{ return; }
			// The local status is set in every mode, and update then refreshes the dropdown and
			// feedback; the device command is sent only when acting as the device.
			_device.status = rs;
			if (_settings.isDevice)
				{ _device.setStatus(rs); }
			update();
			}
		//! Handles the change of speak availability
		/*!
		/param b bool the new state
		*/
		private void onRinging(bool b)
			{
			// The local paging flag changes in every mode, and update later passes it to the
			// change tracker; no update is run here.
			_device.allowPaging = b;
			if (_settings.isDevice)
				{ _device.setAllowPaging(b); }
			}
		//! Handles change of talk availability
		/*!
		/param b bool the new state
		*/
		private void onTalking(bool b)
			{
			// Like onRinging, but for the monitoring flag.
			_device.allowMonitoring = b;
			if (_settings.isDevice)
				{ _device.setAllowMonitoring(b); }
			}
		//! Handles the entered digits
		/*!
		/param b string the entered digits
		*/
		private void onEnterDigits(string b)
			{
			// Echoes the digits typed so far in the result display.
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".onEnterDigits=" + b);
			_pinCode?.timerExtend();
			_dialResult.setText(b, string.Empty, string.Empty, string.Empty);
			}
		//! Handles the dial button
		private void onDialButton()
			{
			// The keypad value is read before the keypad is cleared. It goes to the station list's
			// dial, and then the keypad and display are emptied.
			var s = _dialKeypad.Value;
			onConsole?.Invoke("CPLLCSDKDeviceIntercom." + _device.Name + ".onDialButton=" + s);
			_pinCode?.timerExtend();
			_events.dial(s);
			_dialKeypad.clear();
			_dialResult.setText(string.Empty, string.Empty, string.Empty, string.Empty);
			}
		}
	}
