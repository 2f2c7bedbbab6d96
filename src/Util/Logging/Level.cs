/*
 * Log level pairing an integer value with the display text that ToString returns.
 */
namespace System.Qizx.Util.Logging
{
	public class Level
	{
		
    	internal int level;		// integral level
    	internal string display;	// displayed
    	
        public Level(int level, string display)
		{
			this.level = level;
			this.display = display;
		}
		
		public override string ToString()
		{
			return display;
		}
	}
}
