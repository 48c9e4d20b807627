/*
 * Finds the instances of one DNS-SD service type on the local network and returns each one's
 * address, port and TXT entries. Browse collects every answer and additional record heard during a
 * fixed listening time, and asks for the SRV record of each discovered instance. The records are
 * matched together only after listening ends. An instance is returned only when an SRV record for
 * it was heard, and its address and TXT values may stay empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Makaretu.Dns;

namespace SOLNOTEC.Support
{
	//
	//  A service found by mDNS: its address, port and TXT record
	//
	public class SOLNOTECMdnsService
	{

		#region Variables


		private string priAddress = string.Empty;
		private int priPort = default( int );
		/// <summary>
		/// Each TXT string "key=value" is stored under its key, and "qs" holds all of them joined by '&'.
		/// </summary>
		private Dictionary<string, string> priTxt = new Dictionary<string, string>();


		#endregion Variables

		#region Properties


		public string Address { get { return priAddress; } set { priAddress = value; } }
		public int Port { get { return priPort; } set { priPort = value; } }
		public Dictionary<string, string> Txt { get { return priTxt; } set { priTxt = value; } }


		#endregion Properties


	}

	//
	//  Browses mDNS (DNS-SD) for the instances of one service type
	//
	public class SOLNOTECMdns : IDisposable
	{

		#region Delegates


		public Action<string> onConsole;
		public Action<string, Exception> onException;


		#endregion Delegates

		#region Methods


		//
		//  Query the service type, listen for the given number of seconds and return what answered
		//
		public List<SOLNOTECMdnsService> Browse( string service, int seconds )
		{
			onConsole?.Invoke( $"SOLNOTECMdns.Browse {service} {seconds}" );
			var records = new List<ResourceRecord>();
			try
			{
				using( var mdns = new MulticastService() )
				using( var discovery = new ServiceDiscovery( mdns ) )
				{
					// Answers arrive on the library's threads, so the shared list is locked both
					// here and when it is copied below.
					mdns.AnswerReceived += ( s, e ) => { lock( records ) records.AddRange( e.Message.Answers.Concat( e.Message.AdditionalRecords ) ); };
					discovery.ServiceInstanceDiscovered += ( s, e ) => mdns.SendQuery( e.ServiceInstanceName, DnsClass.IN, DnsType.SRV );
					mdns.Start();
					discovery.QueryServiceInstances( service );
					// Browse blocks its caller for the whole listening time.
					Thread.Sleep( TimeSpan.FromSeconds( seconds ) );
					mdns.Stop();
				}
			} catch( Exception e ) { onException?.Invoke( "SOLNOTECMdns.Browse", e ); }
			//
			List<ResourceRecord> all;
			lock( records )
				all = records.ToList();
			var result = new List<SOLNOTECMdnsService>();
			// Example: service "_http._tcp" gives "_http._tcp.local", the name that the PTR
			// records for that type carry.
			var type = new DomainName( service + ".local" );
			foreach( var instance in all.OfType<PTRRecord>().Where( r => r.Name == type ).Select( r => r.DomainName ).Distinct() )
			{
				// When a record was heard more than once, the last one received is used.
				var srv = all.OfType<SRVRecord>().LastOrDefault( r => r.Name == instance );
				if( srv == null )
					continue;
				var found = new SOLNOTECMdnsService { Port = srv.Port };
				// Only an A record for the SRV target is searched, and without one the address
				// stays empty.
				found.Address = all.OfType<ARecord>().LastOrDefault( r => r.Name == srv.Target )?.Address.ToString() ?? string.Empty;
				var strings = all.OfType<TXTRecord>().LastOrDefault( r => r.Name == instance )?.Strings ?? new List<string>();
				foreach( var item in strings )
				{
					// The split is at the first '=' only, so "a=b=c" stores "b=c" under "a". A
					// string with no '=' stores an empty value, and a repeated key keeps its last
					// value.
					var pair = item.Split( new[] { '=' }, 2 );
					found.Txt[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
				}
				// qs holds the raw strings in their order, and it overwrites any TXT key that is
				// itself named qs.
				found.Txt["qs"] = string.Join( "&", strings );
				onConsole?.Invoke( $"SOLNOTECMdns.Browse found {instance} {found.Address}:{found.Port} {found.Txt["qs"]}" );
				result.Add( found );
			}
			return result;
		}

		public void Dispose()
		{
			onConsole?.Invoke( "SOLNOTECMdns.Dispose" );
		}


		#endregion Methods


	}

}
