//
//  DEVICE STAND-IN: a list-buttons device with a few modes. A pressed button becomes its current
//  mode, and it reports the change.
//
using System.Collections.Generic;
using SOLNOTEC.BaseClass;

public class ModesDevice : SOLNOTECListButtonsDevice
{
	public ModesDevice()
	{
		ID = "modes-1";
		Name = "House Modes";
		isAvailable = true;
		buttons = new List<string> { "Home", "Away", "Night", "Vacation" };
	}

	public override void setButton( int index )
	{
		if( index >= 0 && index < buttons.Count )
			change( buttons[index] );
	}

	//
	//  Take a new mode, then report it
	//
	public void change( string value )
	{
		mode = value;
		onConsole?.Invoke( "device: mode " + value );
		onChanged?.Invoke();
	}
}
