/*
 * Collects the fixed texts the device adapters share: names of controls, labels shown on the page,
 * names of events and states, and String.Format patterns for log lines. It holds only constants,
 * so it has no state and no order of use, and changing one of these texts changes it everywhere it
 * is referenced.
 */
namespace SOLNOTEC.SDK.Device
{
	//
	//  Texts shared by the device adapters: control types, labels and log formats
	//
	public static class CPLLCSDKDevicesCommon
	{
		public const string device = "CPLLCSDKDevice";
		public const string @event = "Stations";
		public const string status = "Status";
		public const string statusDisplay = "Call Status";
		public const string ringing = "Ringing";
		public const string talking = "Talking";
		public const string keypad = "Keypad";
		/// <summary>
		/// Each character is one key, twelve in all; a filter that keeps only characters found here
		/// turns "12a#" into "12#", the way CPLLCSDKExtensionUIKeypad filters by its own symbols.
		/// </summary>
		public const string dialSymbols = "123456789*0#";
		public const string intercomDial = "intercomDial";
		public const string dialDisplay = "Number";
		public const string dialButton = "Dial";
		public const string dialButtonIcon = "icDial";
		public const string feedbackState = "Enabled";
		public const string ringingEvent = "ringingAllowed";
		public const string talkingEvent = "talkingAllowed";
		public const string ringingInformational = "Ringing";
		public const string talkingInformational = "Talking";
		public const string changedStatus = "Done";
		/// <summary>
		/// The leading space lets these follow another text directly, so "Ringing" followed by
		/// toggleInfo reads "Ringing allowed".
		/// </summary>
		public const string toggleInfo = " allowed";
		public const string toggleSequence = " allowed changed";
		public const string disabled = "Disabled";
		public const string notAvailable = "Not Available";
		public const string intercom = "Intercom";
		//
		//  Log formats: {0} device, {1} name, then the values each call passes
		//
		public const string linkLog = "{0}.{1}.Link testing={2}";
		public const string licenseStateLog = "{0}.{1}.licenseStateChanged licensed={2}";
		public const string establishLog = "{0}.{1}.establishAttributes testing={2}";
		public const string calleerLog = "{0}.{1}.checkCallers was={2} now={3}";
		public const string handleLog = "{0}.{1}.handleInitialization isDevice={2}";
		public const string changedLog = "{0}.{1}.enableDisableUI state={2}";
		public const string callLog = "{0}.{1}.uiEnable home={2} room={3} tileOnly={4} pin={5} stations={6}";
		public const string updateLog = "{0}.{1}.update {2}";
		public const string deviceLog = "{0}.{1}.deviceUpdate call={2} status={3} stations={4}";
		public const string updateUICheckLog = "{0}.{1}.updateUI error={2} initializing={3} licensed={4} enabled={5}";
		public const string enableDisableLog = "{0}.{1}.onEnableDisable {2}";
		public const string doLog = "{0}.{1}.handleCall {2} {3} isDevice={4}";
		public const string dialLog = "{0}.{1}.handleDial {2} isDevice={3}";
		public const string statusLog = "{0}.{1}.onStatus {2} isDevice={3}";
	}
}
