//
//  DEVICE STAND-IN: an intercom with a few stations of different capabilities. It acts on what it
//  is told by changing its own state, and reports each change.
//
using System.Collections.Generic;
using SOLNOTEC.BaseClass;

public class IntercomDevice : SOLNOTECIntercomDevice
{
	public IntercomDevice()
	{
		ID = "intercom-1";
		Name = "Front Intercom";
		isAvailable = true;
		hasStatus = true;
		hasPaging = true;
		hasMonitoring = true;
		hasDial = true;
		stations = new List<SOLNOTECIntercomStation>
		{
			new SOLNOTECIntercomStation { id = "101", name = "Front Door", group = "Outside" },
			new SOLNOTECIntercomStation { id = "102", name = "Pool", group = "Outside", canPage = true, canMonitor = true },
			new SOLNOTECIntercomStation { id = "201", name = "Kitchen", group = "Inside", canPage = true },
		};
	}

	public override void setCall( string name, SOLNOTECIntercomAction action ) { onConsole?.Invoke( $"device: call {name} {action}" ); change( () => call = SOLNOTECIntercomCall.connected ); }
	public override void setDial( string number ) { onConsole?.Invoke( "device: dial " + number ); change( () => call = SOLNOTECIntercomCall.ringing ); }
	public override void setStatus( SOLNOTECIntercomStatus value ) { change( () => status = value ); }
	public override void setAllowPaging( bool value ) { change( () => allowPaging = value ); }
	public override void setAllowMonitoring( bool value ) { change( () => allowMonitoring = value ); }

	//
	//  Change the state, then report it
	//
	public void change( System.Action what )
	{
		what();
		onConsole?.Invoke( "device: " + this );
		onChanged?.Invoke();
	}
}
