/*
 * Describes where a measured value comes from: a measurement type string and a port parameter
 * definition. Analog sources can additionally be narrowed by a SensorSubType field name and value
 * pair. Conditions and selector modes hold these sources and pass them to visitors unchanged.
 */
namespace BlockDefs {
	public struct SensorSubType {
		public readonly string FieldName;
		public readonly string FieldValue;

		public SensorSubType(string FieldName, string FieldValue) {
			this.FieldName = FieldName;
			this.FieldValue = FieldValue;
		}
		
	}

	public class AnalogMeasurementSource : IAnalogMeasurementSource {
			/// <summary>
			/// These fields are not readonly, but only the constructor assigns them, so they stay
			/// fixed for the object's lifetime.
			/// </summary>
			private string mType;
			/// <summary>
			/// Null when the analog source has no subtype; callers must check HasValue before
			/// reading the field name and value.
			/// </summary>
			private SensorSubType? mSubType;
			private IPortParameterDefinition portParameterDefinition;

			public AnalogMeasurementSource(string mType, SensorSubType? mSubType, IPortParameterDefinition portParameterDefinition) {
				this.mType = mType;
				this.mSubType = mSubType;
				this.portParameterDefinition = portParameterDefinition;
			}
			
			public string MType()
			{
				return mType;
			}
			
			public SensorSubType? MSubType()
			{
				return mSubType;
			}

			public IPortParameterDefinition PortParameterDefinition()
			{
				return portParameterDefinition;
			}
	}

	public class DiscreteMeasurementSource : IDiscreteMeasurementSource {
			/// <summary>
			/// Unlike the analog source, a discrete source carries no subtype.
			/// </summary>
			private string mType;
			private IPortParameterDefinition portParameterDefinition;

			public DiscreteMeasurementSource (string mType, IPortParameterDefinition portParameterDefinition)
			{
				this.mType = mType;
				this.portParameterDefinition = portParameterDefinition;
			}
			
			public string MType () {
				return this.mType;
			}

			public IPortParameterDefinition PortParameterDefinition()
			{
				return this.portParameterDefinition;
			}
	}
}
