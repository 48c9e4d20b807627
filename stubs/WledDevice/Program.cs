//
//  DEVICE STAND-IN: announces a WLED controller on _wled._tcp by mDNS, with its port and the TXT
//  record mac=..., so that CPLLCWLED can discover it. It answers no HTTP or socket request.
//  Runs only inside ./loopback.sh.
//  Usage: WledDevice ADDRESS PORT MAC [SECONDS]
//
using System;
using System.Net;
using System.Threading;
using Makaretu.Dns;

LoopbackOnly.Check();
if( args.Length < 3 )
{
	Console.WriteLine( "Usage: WledDevice ADDRESS PORT MAC [SECONDS]" );
	return 2;
}
var seconds = args.Length > 3 ? int.Parse( args[3] ) : 30;
using( var discovery = new ServiceDiscovery() )
{
	var profile = new ServiceProfile( "wled-" + args[2].Replace( ":", "" ), "_wled._tcp", ushort.Parse( args[1] ), new[] { IPAddress.Parse( args[0] ) } );
	profile.AddProperty( "mac", args[2] );
	discovery.Advertise( profile );
	discovery.Mdns.Start();
	Console.WriteLine( $"Announcing {profile.InstanceName} at {args[0]}:{args[1]} mac={args[2]} for {seconds} s" );
	Thread.Sleep( TimeSpan.FromSeconds( seconds ) );
	discovery.Unadvertise( profile );
}
return 0;
