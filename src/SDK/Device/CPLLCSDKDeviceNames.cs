namespace SOLNOTEC.SDK.Device
{
	//
	//  Names of the properties, events and page parts that the host sees
	//
	public static class CPLLCSDKDeviceNames
	{
		public const string feedbackAvailable = "feedbackAvailable";
		public const string feedbackUi = "feedbackUi";
		public const string feedbackUiTitle = "feedbackUiTitle";
		public const string feedbackStatus = "feedbackStatus";
		public const string feedbackUiState = "feedbackUiState";
		public const string ui = "ui";
		public const string uiNavigator = "uiNavigator";
		public const string deviceRing = "deviceRing";
		public const string deviceTalk = "deviceTalk";
		public const string deviceStatus = "deviceStatus";
		public const string deviceMonitoring = "Monitoring";
		public const string devicePaging = "Allows monitoring of the stations that can be monitored";
		public const string eventRing = "eventRing";
		public const string eventTalk = "eventTalk";
		public const string eventDone = "eventDone";
		public const string eventButtonHome = "eventButtonHome";
		public const string eventButtonRoom = "eventButtonRoom";
		public const string eventButtonLockTimer = "eventButtonLockTimer";
		public const string eventButtonLockPin = "eventButtonLockPin";
		public const string formatDestinationPage = "disabled";
		public const string entityInfo = "Info";
		public const string entitySequence = "Sequence";
		public const string name = "main";
		public const string uiScreenName = "screen";
	}
}
