namespace DeviceTypes
{
	/// <summary>
	/// Defines whether the device is an input or output device.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// INPUT is 0, so an unset Direction reads as input.
		/// </summary>
		INPUT,
		OUTPUT
	}
}
