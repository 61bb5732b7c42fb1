namespace BlockDefs
{
	public interface IBlockModeDefinition
	{
		string DisplayName(ILocalizationHelper helper);
		
		string Description(ILocalizationHelper helper);
		
		// The display icon for the block; for example COLOR_SENSOR. The file located at
		// Assets/Resources<IconFileName> should be named as IconFileName with the .png extension.
		// "Assets/Resources/Images/Menus/Blocks/NM_Wait_DistanceSensor_Centimeters.png"
		string IconFileName();
		
		// The sensor icon to be displayed in the specific block mode buttons. The file located at
		// Assets/Resources<SensorIconFileName> should be named as SensorIconFileName with the .png extension.
		// "Assets/Resources/Images/Menus/Blocks/NM_Wait_DistanceSensor_Centimeters.png"
		string SensorIconFileName();
		
		/** Each block mode definition in each xml file should have a unique ID. */
		string UniqueID();
		
		// The identifier used by Lego to identify this block mode inside of a GVI file.
		string GVIName();
		
		/// <summary>
		/// Asked with a raw device ID byte; false means this mode does not support that device.
		/// </summary>
		bool SupportsDeviceID(byte deviceID);
		
		   /// <summary>
		   /// The single port parameter, kept apart from the ordinary Parameters list.
		   /// </summary>
		   IPortParameterDefinition PortParameter();
		
		   IParameterDefinition[] Parameters();

		// A category of block output parameters that can be used to later identify the values of those
		// output parameters while executing the loaded EV3 program.
		   IParameterDefinition[] OutputParameters();
		
		/// <summary>
		/// This overload serves IBlockModeVisitor, which takes values; the next serves
		/// IBlockModeOutVisitor, which returns them through out parameters.
		/// </summary>
		void VisitWith(IBlockModeVisitor visitor, string[] ports, object[] parameters);
		
		void VisitWith(IBlockModeOutVisitor visitor, string[] ports, object[] parameters);
	}
}
