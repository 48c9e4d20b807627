//
//  HOST STAND-IN: does the host's part for one device and no more. It builds the settings, creates a
//  device stand-in and the start class, then prints the page and the feedback, and reads commands
//  from standard input (type help).
//  Usage: Host [list]   (an intercom, or with list a list-buttons device)
//
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;

var settings = new CPLLCSDKDeviceSettings { isDevice = true, hasEvents = true, hasEnableDisable = true };
var intercom = args.Contains( "list" ) ? null : new IntercomDevice { onConsole = Console.WriteLine };
var modes = intercom == null ? new ModesDevice { onConsole = Console.WriteLine } : null;
var device = (SOLNOTECBaseDevice)intercom ?? modes;
var owner = new CPLLCSDKOwner( settings, device ) { onException = ( where, e ) => Console.WriteLine( $"exception in {where}: {e.Message}" ) };
owner.onDefinitionChanged = () => Console.WriteLine( "definition changed" );
owner.onEventRaised = name => Console.WriteLine( "event: " + name );

string show( string value ) => owner.Properties.TryGetValue( value, out var property ) ? $"{value}={property}" : value;

void page()
{
	void outline( XElement element, int depth )
	{
		Console.WriteLine( new string( ' ', depth * 2 ) + element.Name.LocalName + " " + string.Join( " ", element.Attributes().Select( a => $"{a.Name}({show( a.Value )})" ) ) );
		foreach( var child in element.Elements() )
			outline( child, depth + 1 );
	}
	try { outline( XElement.Parse( owner.Properties[CPLLCSDKDeviceNames.ui].ToString() ), 0 ); }
	catch( Exception e ) { Console.WriteLine( "page is not well-formed: " + e.Message ); }
}

void feedback()
{
	foreach( var name in new[] { CPLLCSDKDeviceNames.feedbackAvailable, CPLLCSDKDeviceNames.feedbackUi, CPLLCSDKDeviceNames.feedbackUiTitle, CPLLCSDKDeviceNames.feedbackStatus, CPLLCSDKDeviceNames.feedbackUiState, CPLLCSDKDeviceNames.uiNavigator } )
		Console.WriteLine( show( name ) );
}

owner.Start();
owner.PropertyChangeTracker.onPropertiesChanged = names => Console.WriteLine( "changed: " + string.Join( ", ", names ) );
Console.WriteLine( "licensed: " + owner.isLicensed );
page();
feedback();

string line;
while( ( line = Console.ReadLine() ) != null )
{
	var words = line.Trim().Split( ' ', 3, StringSplitOptions.RemoveEmptyEntries );
	if( words.Length == 0 )
		continue;
	var rest = words.Length > 1 ? string.Join( " ", words.Skip( 1 ) ) : string.Empty;
	switch( words[0] )
	{
		case "page": page(); break;
		case "feedback": feedback(); break;
		case "props": foreach( var name in owner.Properties.Keys.OrderBy( k => k ) ) Console.WriteLine( show( name ) ); break;
		case "actions": foreach( var name in owner.Actions.Keys.OrderBy( k => k ) ) Console.WriteLine( name ); break;
		case "events": foreach( var item in owner.Events.OrderBy( e => e.Key ) ) Console.WriteLine( $"{item.Key} ({item.Value})" ); break;
		case "config": foreach( var item in owner.nd.Items ) Console.WriteLine( $"{item.Key} ({item.Label}) = {owner.nd.getString( item.Key )}" ); break;
		case "do":
			if( words.Length > 1 && owner.Actions.TryGetValue( words[1], out var action ) ) action( words.Length > 2 ? words[2] : string.Empty );
			else Console.WriteLine( "no such action" );
			break;
		case "set":
			if( words.Length > 1 ) owner.apply( new Dictionary<string, string> { { words[1], words.Length > 2 ? words[2] : string.Empty } } );
			break;
		case "ring": intercom?.change( () => intercom.call = SOLNOTECIntercomCall.ringing ); break;
		case "answer": intercom?.change( () => intercom.call = SOLNOTECIntercomCall.connected ); break;
		case "end": intercom?.change( () => intercom.call = SOLNOTECIntercomCall.idle ); break;
		case "offline": intercom?.change( () => intercom.isAvailable = false ); break;
		case "online": intercom?.change( () => intercom.isAvailable = true ); break;
		case "mode": modes?.change( rest ); break;
		case "quit": owner.Dispose(); return;
		default:
			Console.WriteLine( "commands: page, feedback, props, actions, events, config, do ACTION [VALUE], set KEY [VALUE], ring, answer, end, offline, online (intercom), mode NAME (list), quit" );
			break;
	}
}
owner.Dispose();
