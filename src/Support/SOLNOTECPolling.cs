using System;
using System.Threading;

namespace SOLNOTEC.Support
{
	//
	//  A timer that calls onTimedout every pollingSeconds
	//
	public class SOLNOTECPolling : IDisposable
	{

		#region Variables


		private readonly object priSync = new object();
		private Timer priTimer;
		private int priSeconds = default( int );
		private bool priDisposed = default( bool );


		#endregion Variables

		#region Delegates


		public Action onTimedout;
		public Action<string> onConsole;


		#endregion Delegates

		#region Methods


		//
		//  Start, or restart, polling every given number of seconds; zero or less polls only on PollNow
		//
		public void Start( int seconds )
		{
			onConsole?.Invoke( $"SOLNOTECPolling.Start {seconds}" );
			lock( priSync )
			{
				if( priDisposed )
					return;
				priSeconds = seconds;
				if( priTimer == null )
					priTimer = new Timer( timedout );
				priTimer.Change( period(), period() );
			}
		}

		//
		//  Poll at once, then keep the period
		//
		public void PollNow()
		{
			onConsole?.Invoke( "SOLNOTECPolling.PollNow" );
			lock( priSync )
				priTimer?.Change( 0, period() );
		}

		public void Dispose()
		{
			onConsole?.Invoke( "SOLNOTECPolling.Dispose" );
			lock( priSync )
			{
				priDisposed = true;
				priTimer?.Dispose();
				priTimer = null;
			}
		}

		int period() { return priSeconds > 0 ? priSeconds * 1000 : Timeout.Infinite; }

		void timedout( object state )
		{
			lock( priSync )
				if( priDisposed )
					return;
			onTimedout?.Invoke();
		}


		#endregion Methods


	}

}
