using System;

namespace SOLNOTEC.BaseClass
{
	//
	//  Base class for a device manager: links to devices and reports them through callbacks
	//
	public class SOLNOTECBaseActions
	{

		#region Variables


		private bool priIsLinked = default( bool );
		private bool priIsOnline = default( bool );
		private Int32 priPollingSeconds = 60;


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;
		public Action onBegin;
		public Action onEnd;
		public Action onInvalidIP;
		public Action<string> onError;
		public Action<SOLNOTECBaseDevice> onAdd;
		public Action<SOLNOTECBaseDevice> onUpdate;


		#endregion Delegates

		#region Virtual Methods


		public virtual void Dispose() { }


		#endregion Virtual Methods

		#region Properties


		public bool isLinked { get { return priIsLinked; } set { priIsLinked = value; } }
		public bool isOnline { get { return priIsOnline; } set { priIsOnline = value; } }
		public Int32 pollingSeconds { get { return priPollingSeconds; } set { priPollingSeconds = value; } }


		#endregion Properties


	}

}
