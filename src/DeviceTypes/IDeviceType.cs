using System.Collections.Generic;

namespace DeviceTypes
{
	/// <summary>
	/// Defines a device type an EV3 can recognize (sensor or actor)
	/// </summary>
	public interface IDeviceType
	{
		/// <summary>
		/// The EV3 type ID
		/// </summary>
		/// <value>The type ID</value>
		byte TypeID { get; }
		
		/// <summary>
		/// List of all other type IDs supported by this device type.
		/// </summary>
		List<byte> OtherTypeIDs { get; }

		/// <summary>
		/// The display name of the device
		/// </summary>	
		/// <value>The device's name.</value>	
		string TypeName { get; }
	
		/// <summary>
		/// The name of the default image file to use to represent this device type
		/// </summary>
		/// <value>The device type default image name</value>
		string TypeImageName { get; }

		/// <summary>
		/// Returns the name of the image file to represent this device type in its default state with the given suffix
		/// </summary>
		/// <returns>The Type Image File name for the given suffix</returns>
		/// <param name="suffix">The suffix (before the .png extension) to apply to the image name</param>
		string TypeImageNameForSuffix(string suffix = "_Diagram");

		/// <summary>
		/// Specifies whether this device type is an input or output
		/// </summary>
		/// <value>The direction of the device</value>
		Direction Direction { get; }

		/// <summary>
		/// Specifies if this device supports the given mode
		/// </summary>
		/// <returns><c>true</c>, if the mode is supported, <c>false</c> otherwise.</returns>
		/// <param name="mode">Mode.</param>
		bool SupportsMode(byte mode);

		/// <summary>
		/// The dictionary of mode sprites, if any, modes this device type supports. Each mode has
		/// its own set of sprites potentially. The set of modes will be the keys, with dictionaries
		/// of device state values that have sprites associated with them to describe the current state
		/// visually.
		/// </summary>
		/// <value>The mode sprites.</value>
		Dictionary<byte, string> ModeSprites { get; }

		/// <summary>
		/// Returns the image name for the associated mode's state sprite.
		/// </summary>
		/// <returns>The name of the state image file to use to represent this mode.</returns>
		/// <param name="mode">The state flag of the device, typically sets multiple bits at the same time
		/// as the same bit can mean different things to different devices.</param>
		string ModeImageName(byte mode);

		/**
		 * Returns the display name of the selected mode.
		 * @param mode the mode constant
		 * @return the display name.
		 */
		string ModeName(byte mode);
	}
}
