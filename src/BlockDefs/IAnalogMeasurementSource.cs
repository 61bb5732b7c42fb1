namespace BlockDefs
{
	using System; // for nullable
	/**
	 * An analog measurement source is something that provides analog measurement values for the guts
	 * of a condition. For example, I could "stack" conditions like this:
	 * 
	 * Outer Condition: COLOR SENSOR
	 *   (contains as an analog measurement source)
	 * 		Inner Condition: SENSOR VALUE (with value_source set to eGrassColorOnly).
	 * 
	 * In this case the analog measurement source is a sensor "value"--an analog auto-ranging value.
	 * 
	 * But this design lets me do the following hypothetical too (I'm not sure about this particular one):
	 * 
	 * Outer Condition: COLOR SENSOR
	 *   (contains as an analog measurement source)
	 *     Inner Condition: BATTERY POWER ON/OFF
	 *       (contains as an analog measurement source)
	 *          Inner-most Condition: USB WALL CONNECTION (status yes or no--analog or discrete??)
	 *       
	 * 
	 */
	public interface IAnalogMeasurementSource
	{
		string MType();       // Currently initialized to the empty string everywhere.
		
		/// <summary>
		/// Null when the source has no sensor subtype, so check HasValue before reading Value.
		/// </summary>
		Nullable<SensorSubType> MSubType();
		
		/// <summary>
		/// Same member as on IDiscreteMeasurementSource, so either source kind can report its port
		/// parameter.
		/// </summary>
		IPortParameterDefinition PortParameterDefinition();
	}
}
