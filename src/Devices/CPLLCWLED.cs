/*
 * Finds WLED controllers by zero-conf browsing plus any manual IP[:port] addresses, keeps one
 * WLEDController per host, and reports their devices through onAdd. Link validates the addresses,
 * discovers, refreshes every controller, reports devices and starts polling. Each poll repeats
 * discovery, refreshes offline controllers every time and online ones every cCheck passes, then
 * reports any new devices. The controller list is guarded by syncControllers and read through
 * snapshot copies. syncPoll keeps discovery and refresh from overlapping with each other and with
 * Dispose.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Net;

namespace SOLNOTEC.Devices
{
	//
	//  Devices managed by a WLED host
	//
	public class CPLLCWLED : SOLNOTECBaseActions
	{

		#region Constants

		public const string service = "_wled._tcp";
		public const Int32 defaultPort = 80;
		public const Int32 cCheck = 10;

		#endregion Constants



		#region Variables
	
		/// <summary>
		/// Set by Dispose and volatile, so reads on other threads see the change.
		/// </summary>
		private volatile bool priDisposed = false;
		//
		private Int32 priDiscoverySeconds = 3;
		//
		// full list of controllers
		private readonly object syncControllers = new object();
		/// <summary>
		/// Touched only under syncControllers; privAddresses is swapped under the same lock.
		/// </summary>
		private readonly List<WLEDController> privControllers = new List<WLEDController>();
		private List<string> privAddresses = new List<string>();
		private readonly SOLNOTECPolling privPolling = new SOLNOTECPolling();
		private readonly object syncPoll = new object();

		#endregion Variables
		
		#region Constructors

		public CPLLCWLED()
		{
			privPolling.onTimedout = pollTimedout;
		}

		#endregion Constructors

		#region Methods

		//
		//  Return a list of the controllors
		//
		public List<WLEDController> Controllers {
            // Returns a copy taken under the lock, so callers can iterate while discovery adds or
            // removes controllers.
            get { lock( syncControllers ) { return privControllers.ToList(); } }
		}

		//
		//  Discovery time for Zero-conf
		//
		public Int32 discoverySeconds { get { return priDiscoverySeconds; } set { priDiscoverySeconds = value; } }
	
		//
		//  Shut down threads and kill the client
		//
		public override void Dispose()
		{
			onConsole?.Invoke( "SOLNOTECLight.Dispose" );
			try
			{
				// The flag is raised before syncPoll is taken, so a poll that gets the lock
				// afterwards returns before touching controllers.
				priDisposed = true;
				privPolling.Dispose();
				//
				lock( syncPoll )
				{
					foreach( var @do in Controllers )
						@do.Dispose();
				}
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECLight.Dispose", e ); }
		}

		//
		//  Lets us set or change the logging method
		//
		public void setConsole( Action<string> console )
		{
			onConsole = console;
			//
			onConsole?.Invoke( "SOLNOTECLight.setConsole" );
			//
			privPolling.onConsole = console;
			foreach( var controller in Controllers )
				controller.SetConsole( console );
		}

		//
		//  Establish link and begin polling
		//
		public void Link( IEnumerable<string> addresses = null )
		{
			onConsole?.Invoke( "SOLNOTECLight.Link" );
			//
			if( priDisposed )
				return;
			//
			try
			{
				onBegin?.Invoke();
				//
				var pending = (addresses ?? new string[0])
					.Select( i => ( i ?? string.Empty ).Trim() )
					.Where( i => i != string.Empty )
					.Distinct()
					.ToList();
				//
				foreach( var invalid in pending.Where( i => !CheckValidAddress( i ) ) )
				{
					onConsole?.Invoke( "SOLNOTECLight.Link Invalid manual address " + invalid + " ignored" );
					onInvalidIP?.Invoke();
				}
				//
				lock( syncControllers )
					privAddresses = pending.Where( CheckValidAddress ).ToList();
				//
				lock( syncPoll )
				{
					// Holding syncPoll here stops a poll tick from running discover at the same
					// time.
					discover();
					//
					foreach( var @do in Controllers )
					{
						@do.updateInfo();
						@do.updateState();
					}
				}
				//
				foreach( var controller in Controllers )
					addDevices( controller );
				//
				isLinked = true;
				// Link counts as done even with no controllers. onError reports that case, and
				// polling still starts so that later polls can find them.
				isOnline = Controllers.Any( c => c.isOnline );
				//
				if( Controllers.Count == 0 )
					onError?.Invoke( "SOLNOTECLight.Link No devices found." );
				//
				privPolling.Start( pollingSeconds );
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECLight.Link", e ); } finally { onEnd?.Invoke(); }
		}

		//
		//  Discovery pass using zero-conf or an explicit address
		//
		void discover()
		{
			onConsole?.Invoke( "SOLNOTECLight.discover" );
			//
			try
			{
				var mdns = new SOLNOTECMdns { onConsole = onConsole, onException = onException };
				//
				List<SOLNOTECMdnsService> list;
				using( mdns )
				{
                    // Browse waits at least one second, even if discoverySeconds is zero or
                    // negative.
                    int wait = Math.Max( 1, discoverySeconds );
                    list = mdns.Browse( service, wait );
				}
				//
				foreach( var item in list )
				{
					string query;
					item.Txt.TryGetValue( "qs", out query );
					// The name comes from the qs TXT entry, and a missing port falls back to 80.
					addController( WLEDController.parseQueryString( query ), item.Address ?? string.Empty, item.Port > 0 ? item.Port : defaultPort );
				}
				//
				// Explicit addresses
				//
				List<string> explicitAddresses;
				lock( syncControllers )
					explicitAddresses = privAddresses.ToList();
				//
				foreach( var item in explicitAddresses )
				{
					var parts = item.Split( ':' );
					var port = defaultPort;
					if( parts.Length > 1 )
						Int32.TryParse( parts[1], out port );
					//
					addController( string.Empty, parts[0], port > 0 ? port : defaultPort );
				}
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECLight.discover", e ); }
		}
		//
		//  Add a controller for a host/port, or refresh the one that already matches
		//
		void addController( string name, string address, int port )
		{
			onConsole?.Invoke( $"SOLNOTECLight.addController '{name}' {address}:{port}" );
			//
			if( address == string.Empty )
				return;
			//
			WLEDController controller;
			lock( syncControllers )
			{
				// A host and port match is tried first. Failing that, the first controller whose
				// claimSeed accepts the name is reused.
				controller = privControllers.FirstOrDefault( c => c.MatchesHostPort( address, port ) )
					?? privControllers.FirstOrDefault( c => c.claimSeed( name ) );
				if( controller == null )
				{
					var created = new WLEDController( this, name, address, port );
					// A new controller gets the current console, because setConsole only reaches
					// controllers that already exist.
					created.SetConsole( onConsole );
					privControllers.Add( created );
					// A new controller already holds these values, so UpdateAddress is skipped.
					return;
				}
			}
			//
			controller.UpdateAddress( name, address, port );
		}
		//
		//  Fold a controller into another one known by the given name
		//
		internal bool mergeController( WLEDController controller, string name )
		{
			onConsole?.Invoke( $"SOLNOTECLight.mergeController '{controller}' '{name}'" );
			//
			WLEDController target;
			lock( syncControllers )
			{
				// The target must be a different controller that claims the name; if there is
				// none, nothing changes and false is returned.
				target = privControllers.FirstOrDefault( c => c != controller && c.claimSeed( name ) );
				if( target == null )
					return false;
				//
				privControllers.Remove( controller );
			}
			//
			target.UpdateAddress( name, controller.Address, controller.Port );
			// The target takes over the merged controller's address and port before the old one,
			// already removed from the list, is disposed.
			controller.Dispose();
			//
			return true;
		}
		//
		//  An address is valid as an IP, optionally followed by a port
		//
		static bool CheckValidAddress( string address )
		{
			var parts = (address ?? string.Empty).Split( ':' );
			//
			if( parts.Length > 2 )
				return false;
			//
			if( !IPAddress.TryParse( parts[0], out _ ) )
				return false;
			//
			if( parts.Length > 1 && ( !int.TryParse( parts[1], out var port ) || port <= 0 || port >= 65536 ) )
				return false;
			//
			return true;

		}
		//
		//  Sanity poll of all controllers
		//
		public void Refresh()
		{
			// Setting pollTick to -1 makes the next poll's increment land on 0, which forces
			// every controller to refresh.
			onConsole?.Invoke( "SOLNOTECLight.Refresh" );
			//
			foreach( var @do in Controllers )
				@do.pollTick = -1;
			//
			privPolling.PollNow();
		}

		//
		//  The scheduled polling action
		//   Re-discover every time through
		//
		void pollTimedout()
		{
			onConsole?.Invoke( "SOLNOTECLight.pollTimedout" );
			//
			try
			{
				lock( syncPoll )
				{
					if( priDisposed )
						return;
					//
					discover();
					foreach( var @do in Controllers ) {
						// Offline controllers refresh on every pass without advancing pollTick,
						// because || skips the increment. Online ones refresh when pollTick
						// reaches a multiple of cCheck: 9 becomes 10 and triggers a refresh, then
						// 11 through 19 skip.
						if( !@do.isOnline || ++@do.pollTick%cCheck == 0 ) {
							@do.updateInfo();
							@do.updateState();
						}
					}
					//
					isOnline = Controllers.Any( c => c.isOnline );
				}
				//
				foreach( var controller in Controllers )
					addDevices( controller );
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECLight.pollTimedout", e ); }
		}



		#region WLED Methods


		//
		//  Report the devices of a controller
		//
		internal void addDevices( WLEDController controller )
		{
			onConsole?.Invoke( $"SOLNOTECLight.addDevices '{controller}'" );
			//
			foreach( var @ad in controller.GetNewDevices() )
				addDevice( @ad );
		}

		//
		//  Report a device
		//
		internal void addDevice( SOLNOTECBaseDevice device )
		{
			// After Dispose, adds and updates are dropped instead of raised.
			onConsole?.Invoke( $"SOLNOTECLight.addDevice '{device}'" );
			//
			if( priDisposed )
				return;
			//
			onAdd?.Invoke( device );
		}
		//
		//  Report an updated device
		//
		internal void updateDevice( SOLNOTECBaseDevice device )
		{
			onConsole?.Invoke( $"SOLNOTECLight.updateDevice '{device}'" );
			//
			if( priDisposed )
				return;
			//
			onUpdate?.Invoke( device );
		}

		#endregion WLED Methods


		#endregion Methods



	}

}
