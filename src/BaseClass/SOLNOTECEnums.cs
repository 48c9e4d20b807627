namespace SOLNOTEC.BaseClass
{
	//
	//  Category of a switch device
	//
	public enum SOLNOTECSwitchCat
	{
	}

	//
	//  Kind of a sensor associated with a weather device
	//
	public enum SOLNOTECWeatherSensorKind
	{
	}

}
