//
//  Example of the WLED library: links to the addresses on the command line plus what mDNS finds,
//  prints the controllers and every device reported, waits for one poll, then disposes.
//  Runs only inside ./loopback.sh.
//  Usage: WLED [ADDRESS[:PORT]...]
//
using System;
using System.Threading;
using SOLNOTEC.Devices;

LoopbackOnly.Check();
var polled = new ManualResetEventSlim();
var linked = false;
var wled = new CPLLCWLED { pollingSeconds = 2 };
wled.onInvalidIP = () => Console.WriteLine( "invalid address skipped" );
wled.onError = error => Console.WriteLine( "error: " + error );
wled.onException = ( where, e ) => Console.WriteLine( $"exception in {where}: {e.Message}" );
wled.onAdd = device => Console.WriteLine( "added: " + device );
wled.onUpdate = device => Console.WriteLine( "updated: " + device );
// A poll ends by reporting the devices of each controller.
wled.setConsole( line => { if( linked && line.StartsWith( "SOLNOTECLight.addDevices" ) ) polled.Set(); } );
wled.Link( args );
linked = true;
foreach( var controller in wled.Controllers )
	Console.WriteLine( $"controller: {controller.Address}:{controller.Port} mac={controller.MAC} online={controller.isOnline}" );
polled.Wait( TimeSpan.FromSeconds( 10 ) );
Console.WriteLine( "after one poll: " + wled.Controllers.Count + " controller(s), online=" + wled.isOnline );
wled.Dispose();
