//
//  STAND-IN for the licence server, which is not here. It always refuses: no product is licensed.
//
public static class LicenseServer
{
	public static bool isLicensed( string product ) { return false; }
}
