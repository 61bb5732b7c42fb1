/*
 * Describes a single mode of a block: its IDs, the name passed as gviName, the supported device
 * IDs, the port parameter, the input and output parameter lists, and two delegates that perform
 * visitor dispatch. The condition and selector subclasses bind a fixed ICondition or
 * IDiscreteMeasurementSource into those delegates. Callers therefore visit every mode through the
 * same three-argument VisitWith and still reach the bound value. Localized text is fetched through
 * ILocalizationHelper by block ID and mode ID, while icon names are built from the same IDs by
 * string concatenation.
 */
using System;



namespace BlockDefs {
	public class BlockModeDefinition : IBlockModeDefinition {
		/// <summary>
		/// There are two delegate kinds because a mode can be visited by an IBlockModeVisitor or an
		/// IBlockModeOutVisitor; each VisitWith overload calls its own delegate.
		/// </summary>
		public delegate void VisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters);
		public delegate void OutVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters);
		private readonly string id;
		private readonly string blockID;
		private readonly string gviName;
		private readonly byte[] deviceIDs;
		private readonly IPortParameterDefinition portParameter;
		private readonly IParameterDefinition[] parameters;
		private readonly IParameterDefinition[] outputParameters;
		private readonly VisitImpl visitImpl;
		private readonly OutVisitImpl outVisitImpl;

		public BlockModeDefinition (string id, string blockID, string gviName,
		                            byte[] deviceIDs,
		                            IPortParameterDefinition portParameter, IParameterDefinition[] parameters, IParameterDefinition[] outputParameters,
			VisitImpl visitImpl, OutVisitImpl outVisitImpl) {
			this.id = id;
			this.blockID = blockID;
			this.gviName = gviName;
			this.deviceIDs = deviceIDs;
			this.portParameter = portParameter;
			this.parameters = parameters;
			this.outputParameters = outputParameters;
			this.visitImpl = visitImpl;
			this.outVisitImpl = outVisitImpl;
		}

		public string GVIName() {
			return gviName;
		}

		public string DisplayName (ILocalizationHelper helper)
		{
			return helper.BlockModeDisplayName (blockID, id);
		}

		public string Description(ILocalizationHelper helper) {
			return helper.BlockModeDescription (blockID, id);
		}

		/// <summary>
		/// With blockID "X" and id "Y" this yields "PolyGroup_X_Mode_Y". The sensor icon below
		/// depends only on the block, giving "PolyGroup_X_Diagram".
		/// </summary>
		public string IconFileName () {
			return "PolyGroup_" + blockID + "_Mode_" + id;
		}

		public string SensorIconFileName() {
			return "PolyGroup_" + blockID + "_Diagram";
		}

		public IPortParameterDefinition PortParameter () {
			return portParameter;
		}

		public IParameterDefinition[] Parameters () {
			return parameters;
		}

		public IParameterDefinition[] OutputParameters () {
			return outputParameters;
		}

		/// <summary>
		/// The same inputs give "X_Y": block and mode IDs are joined with an underscore.
		/// </summary>
		public string UniqueID () {
			return blockID + "_" + id;
		}

		/// <summary>
		/// A null device list means no device is supported; otherwise a linear search of the array
		/// decides.
		/// </summary>
		public bool SupportsDeviceID(byte deviceID) {
			if (deviceIDs == null) {
				return false;
			} else {
				// IndexOf returns -1 when the byte is absent, so any index from 0 upward means the
				// device is supported.
				int res = Array.IndexOf(deviceIDs, deviceID);
				return res > -1;
			}
		}

		public override string ToString() {
			return this.GetType().Name + "id=" + id
				+ " blockID= " + blockID
				+ " parameters=" + parameters
				+ " outputParameters=" + outputParameters
				+ " portParameter=" + portParameter
				+ ")";
		}

		/// <summary>
		/// The parameters argument shadows the field and is passed to the delegate as given.
		/// </summary>
		public void VisitWith(IBlockModeVisitor visitor, string[] ports, object[] parameters) {
			visitImpl(visitor, ports, parameters);
		}

		public void VisitWith(IBlockModeOutVisitor visitor, string[] ports, object[] parameters) {
			outVisitImpl(visitor, ports, parameters);
		}
	}
	public class ConditionBlockModeDefinition : BlockModeDefinition, IConditionBlockModeDefinition {

		public delegate void CondVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, ICondition Condition);
		public delegate void OutCondVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, ICondition Condition);
		/// <summary>
		/// The dispatch lambdas capture the constructor argument rather than this field, because a
		/// base-constructor call cannot refer to this.
		/// </summary>
		public readonly ICondition condition;

		public ConditionBlockModeDefinition (string id, string blockID, string gviName,
		                                     byte[] deviceIDs,
		                                     IPortParameterDefinition portParameter, IParameterDefinition[] paramDefs,
		                                     IParameterDefinition[] outputParamDefs,
		                                     ICondition condition,
			CondVisitImpl condVisitImpl, OutCondVisitImpl outCondVisitImpl)
			: base (id, blockID, gviName, deviceIDs, portParameter, paramDefs, outputParamDefs, (IBlockModeVisitor visitor, string[] ports, object[] parameters) => {
				// Binds this mode's condition as the fourth argument, so the base class's
				// three-argument VisitWith reaches the four-argument implementation.
				condVisitImpl(visitor, ports, parameters, condition);
			}, (IBlockModeOutVisitor visitor, string[] ports, object[] parameters) => {
				outCondVisitImpl(visitor, ports, parameters, condition);
			}
			) {

			this.condition = condition;
		}

		public ICondition Condition() {
			return condition;
		}
	}

	public class SelectorBlockModeDefinition : BlockModeDefinition, ISelectorBlockModeDefinition {
		/// <summary>
		/// The lambdas pass this source to the visitors, just as ConditionBlockModeDefinition
		/// passes its condition.
		/// </summary>
		public readonly IDiscreteMeasurementSource selectorSource;
		
				public delegate void SelectorVisitImpl(IBlockModeVisitor visitor, string[] ports, object[] parameters, IDiscreteMeasurementSource selectorSource);
				public delegate void OutSelectorVisitImpl(IBlockModeOutVisitor visitor, string[] ports, object[] parameters, IDiscreteMeasurementSource selectorSource);
		
				public SelectorBlockModeDefinition (string id, string blockID, string gviName,
		                                    byte[] deviceIDs,
											IPortParameterDefinition portParameter, IParameterDefinition[] paramDefs,
		                                    IParameterDefinition[] outputParamDefs,
											IDiscreteMeasurementSource selectorSource,
											SelectorVisitImpl selectorVisitImpl, OutSelectorVisitImpl outSelectorVisitImpl
		) : base(id, blockID, gviName, deviceIDs, portParameter, paramDefs, outputParamDefs, (IBlockModeVisitor visitor, string[] ports, object[] parameters)=>{
				// Binds the selector source captured from the constructor argument.
				selectorVisitImpl( visitor,  ports,  parameters, selectorSource);
			}, (IBlockModeOutVisitor visitor, string[] ports, object[] parameters)=>{
				outSelectorVisitImpl(visitor, ports, parameters, selectorSource);
			}) {
				
				this.selectorSource = selectorSource;
			}
		
				public IDiscreteMeasurementSource SelectorSource() {
					return selectorSource;
				}
	}
}
