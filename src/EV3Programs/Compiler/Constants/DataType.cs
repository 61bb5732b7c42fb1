namespace EV3Programs.Compiler.Constants
{
	/// <summary>
	/// Determines the data type of the data.
	/// </summary>
	public enum DataType
	{
		/// <summary>
		/// Implicit values run INT8 0, INT16 1, INT32 2 and FLOAT 3.
		/// </summary>
		INT8, INT16, INT32, FLOAT
	}
}
