namespace SOLNOTEC.BaseClass
{
	//
	//  Base class for a device that opens, closes and stops
	//
	public class SOLNOTECBaseDeviceOpenCloseStop : SOLNOTECBaseDevice
	{
	}

}
