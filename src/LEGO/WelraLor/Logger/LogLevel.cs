namespace LEGO.WelraLor.Logger
{
	/// <summary>
	/// Level of a log message, from the least to the most severe, so that levels
	/// compare with &lt; and &gt;=.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error
	}
}
