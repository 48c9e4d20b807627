//
//  GUARD for the tests and the WLED programs that reach SOLNOTECMdns: mDNS must never leave this
//  machine, so they run only inside the loopback-only network namespace that ./loopback.sh makes.
//
using System;
using System.Linq;
using System.Net.NetworkInformation;

public static class LoopbackOnly
{
	//
	//  Throws when any network interface but loopback is up
	//
	public static void Check()
	{
		var up = NetworkInterface.GetAllNetworkInterfaces().Where( n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down ).Select( n => n.Name ).ToList();
		if( up.Count > 0 )
			throw new InvalidOperationException( "Interfaces other than loopback are up (" + string.Join( ", ", up ) + "): mDNS would leave this machine. Run this through ./loopback.sh." );
	}
}
