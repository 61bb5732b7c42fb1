namespace BlockDefs
{
	public interface IDiscreteMeasurementSource
	{
		/// <summary>
		/// Same member as on IAnalogMeasurementSource, but discrete sources expose no sensor
		/// subtype.
		/// </summary>
		string MType();
		
		// This method indicates whether the port_parameter is integer or boolean. It happens that (in
		// BlockDefinitions.cs, at least) all of the IDiscreteMeasurementSources so far have a port
		// parameter as its only parameter. So that's really all I'm using this method for right now.
		// In C#, the client can ask whether the source is an IDiscreteMeasurementSource, and if it is, this
		// method could allow the client to venture in further.
		IPortParameterDefinition PortParameterDefinition();
	}
}
