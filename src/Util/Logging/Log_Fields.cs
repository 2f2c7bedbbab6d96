/*
 * Shared predefined Level instances; their numbers rise from FATAL at 1 through ERROR, WARNING and
 * INFO to DEBUG at 40, with INHERITED alone at 0.
 */
namespace System.Qizx.Util.Logging
{
    public struct Log_Fields
    {
		
    	/// <summary> Predefined levels for facility usage.
    	/// 
    	/// </summary>
    	/// <seealso cref="Log">
    	/// </seealso>
    	public static readonly Level FATAL = new Level( 1, "FATAL");
		
    	public static readonly Level ERROR = new Level(10, "ERROR");
		
    	public static readonly Level WARNING = new Level(20, "WARNING");
		
    	public static readonly Level INFO = new Level(30, "INFO");
		
    	public static readonly Level DEBUG = new Level(40, "DEBUG");
		
    	public static readonly Level INHERITED = new Level( 0, "INHERITED");
    }
}
