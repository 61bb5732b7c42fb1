/*
 * Defines the parameter descriptors attached to block modes. Each pairs a ParameterID with an XML
 * ID, the owning block's ID and a visibility. The two subclasses add either a general
 * ParameterType or a PortParameterType. Display name and description are looked up through
 * ILocalizationHelper, using the block ID and a localization ID derived from the XML ID.
 */
namespace BlockDefs {
	internal class BaseParameterDefinition : IBaseParameterDefinition {
		protected readonly string id;
		protected readonly ParameterID pid;
		protected readonly string blockID;
		protected readonly ParameterVisibility visibility;

		internal BaseParameterDefinition(ParameterID pid, string id, string blockID, ParameterVisibility visibility) {
			this.pid = pid;
			this.id = id;
			this.blockID = blockID;
			this.visibility = visibility;
		}
		
		/// <summary>
		/// ID returns the typed ParameterID, while XmlID returns the string ID, which is also the
		/// basis of the localization key.
		/// </summary>
		public ParameterID ID() {
			return this.pid;
		}

		public string XmlID() {
			return this.id;
		}

		public string DisplayName(ILocalizationHelper helper) {
			return helper.ParameterDisplayName(this.blockID, L10nID);
		}

		public string Description(ILocalizationHelper helper) {
			return helper.ParameterDescription(this.blockID, L10nID);
		}

		public ParameterVisibility Visibility() {
			return this.visibility;
		}

		/// <summary>
		/// ThresholdCm and ThresholdInches share the "Threshold" localization entries, so both unit
		/// variants show the same name and description; every other ID is used as is.
		/// </summary>
		private string L10nID {
			get {
				if (this.id == "ThresholdCm" || this.id == "ThresholdInches") {
					return "Threshold";
				} else {
					return this.id;
				}
			}
		}
	}
	
	internal class ParameterDefinition : BaseParameterDefinition, IBaseParameterDefinition, IParameterDefinition {
		private readonly ParameterType type;

		/// <summary>
		/// Ordinary parameters default to NORMAL visibility.
		/// </summary>
		internal ParameterDefinition(ParameterID pid, string id, string blockID, ParameterType type, ParameterVisibility visibility = ParameterVisibility.NORMAL) : base(pid, id, blockID, visibility) {
			this.type = type;
		}
		
		public ParameterType ParameterType() {
			return this.type;
		}

		/// <summary>
		/// Includes the type's own ToString, so a FloatNumericParameterType shows its bounds and
		/// defaults here.
		/// </summary>
		public override string ToString() {
			return this.GetType().Name + "(id=" + this.id + " blockID=" +this.blockID+ " type="+this.type+")";
		}
	}

	internal class PortParameterDefinition : BaseParameterDefinition, IBaseParameterDefinition, IPortParameterDefinition {
		private readonly PortParameterType type;

		/// <summary>
		/// Port parameters default to SPECIAL visibility unless a caller passes another value.
		/// </summary>
		internal PortParameterDefinition(ParameterID pid, string id, string blockID, PortParameterType type, ParameterVisibility visibility = ParameterVisibility.SPECIAL) : base(pid, id, blockID, visibility) {
			this.type = type;
		}
		
		public PortParameterType ParameterType() {
			return this.type;
		}

		public override string ToString() {
			return this.GetType().Name + "(id=" + this.id + " blockID=" +this.blockID+ " type="+this.type+")";
		}
	}
}
