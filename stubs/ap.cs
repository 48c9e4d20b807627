//
//  STAND-IN for the hidden-string table that WLEDLib.cs reads through ap.la(number).
//  It decodes nothing: each call returns a placeholder that only names its number (no braces, so
//  string.Format on it still works). As a result no request of a WLEDController reaches a real
//  controller.
//
public static class ap
{
	public static string la( int number ) { return "ap.la(" + number + ")"; }
}
