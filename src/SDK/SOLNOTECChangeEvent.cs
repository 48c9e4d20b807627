using System;

namespace SOLNOTEC.SDK
{
	//
	//  An informational flag property, and an event raised when Update sees the flag change
	//
	public class SOLNOTECChangeEvent
	{

		#region Variables


		private readonly SOLNOTECProperty<bool> priInfo;
		private readonly SOLNOTECEvent priEvent;
		/// <summary>
		/// Null until the first Update, and again after Reset, so that Update only records.
		/// </summary>
		private bool? priLast;


		#endregion Variables

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;


		#endregion Delegates

		#region Constructors


		public SOLNOTECChangeEvent( ICPLLCOwner owner, string infoName, string infoDescription, string eventName, string eventDescription )
		{
			priInfo = new SOLNOTECProperty<bool>( owner, infoName, null, null, null, null, true, false, false, null, null, null, null, infoDescription );
			owner.Properties[infoName] = priInfo;
			priEvent = new SOLNOTECEvent( owner, eventName, eventDescription, true );
			owner.Events[eventName] = priEvent;
		}


		#endregion Constructors

		#region Methods


		public void Update( bool value )
		{
			try
			{
				priInfo.Value = value;
				var changed = priLast.HasValue && priLast.Value != value;
				priLast = value;
				if( !changed )
					return;
				onConsole?.Invoke( $"SOLNOTECChangeEvent.Update {priEvent.Name} {value}" );
				priEvent.Trigger();
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECChangeEvent.Update", e ); }
		}

		public void Reset() { priLast = null; }


		#endregion Methods


	}

}
