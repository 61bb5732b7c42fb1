/*
 * Defines the parameter types that block modes use: numeric with bounds and value-dependent icons,
 * string, enum, image file, sound file, sound recording, port and numeric array. Each type stores
 * its settings at construction and returns them unchanged, and every type carries the name passed
 * to ParameterType. Where defaults exist they come in two variants chosen by AppType: EDU and
 * RETAIL are accepted and any other value throws ArgumentException. Numeric icon names are
 * delegated to a FloatStringMappingGroup, whose dependency settings are copied onto the type when
 * it is constructed.
 */
using System;

namespace BlockDefs {
	/// <summary>
	/// Represents a numeric value with min/max value constraints.
	/// </summary>
	internal class FloatNumericParameterType : NumericParameterType {
			private readonly bool isInteger;
			/// <summary>
			/// The bounds are stored as given; nothing here clamps the defaults into them or orders
			/// min against max.
			/// </summary>
			private readonly float minValue;
			private readonly float maxValue;
			private readonly float defaultValueEdu;
			private readonly float defaultValueRetail;
			private readonly string adornerID;
			private readonly FloatStringMappingGroup iconFilenameMapping;
			/// <summary>
			/// Both values are copied from the mapping group at construction, so HasDependency and
			/// Dependency agree with how that group resolves icon names.
			/// </summary>
			private readonly bool hasDependency;
			private readonly ParameterID dependency;

			public FloatNumericParameterType (string viTypeName, bool isInteger, float minValue, float maxValue, float defaultValueEdu, float defaultValueRetail, string adornerID, FloatStringMappingGroup iconFilenameMapping)
				: base (viTypeName) {
				this.isInteger = isInteger;
				this.minValue = minValue;
				this.maxValue = maxValue;
				this.defaultValueEdu = defaultValueEdu;
				this.defaultValueRetail = defaultValueRetail;
				this.adornerID = adornerID;
				this.iconFilenameMapping = iconFilenameMapping;
				this.hasDependency = iconFilenameMapping.hasDependency;
				this.dependency = iconFilenameMapping.dependency;
			}

			public override bool IsInteger ()
			{
				return this.isInteger;
			}

			public override float MinValue ()
			{
				return minValue;
			}

			public override float MaxValue ()
			{
				return maxValue;
			}

			/// <summary>
			/// An unknown AppType throws rather than falling back to either default.
			/// </summary>
			public override  float DefaultValue (AppType appType)
			{
				switch (appType) {
				case AppType.EDU:
					return this.defaultValueEdu;
				case AppType.RETAIL:
					return this.defaultValueRetail;
				default:
					throw new ArgumentException ("appType");
				}
			}

			public override string AdornerID () {
				return this.adornerID;
			}

			public override string ToString() {
				return this.GetType().Name + "(min=" + this.minValue + " max="+this.maxValue +" eduDefault="+this.defaultValueEdu+ " eduRetail="+this.defaultValueRetail+" adornerID="+this.adornerID+")";
			}

			/// <summary>
			/// Uses the group's default dependency value of 0. For a group with a dependency, this
			/// picks the first mapping whose dependency range contains 0, or returns null if none
			/// does.
			/// </summary>
			public override string IconFileNameForValue(float value) {
				return this.iconFilenameMapping.Map(value);
			}

			public string IconFileNameForValue(float value, float depValue) {
				return this.iconFilenameMapping.Map(value, depValue);
			}

			/// <summary>
			/// Returns every icon name whose range contains value, each prefixed with the group's
			/// base name. With no dependency and no matching range the result is empty; with a
			/// dependency that no mapping satisfies, the result is null.
			/// </summary>
			public string [] IconFileNamesForValue(float value, float depValue = 0) {
				return this.iconFilenameMapping.MapMultiple(value, depValue);
			}

			public bool HasDependency() {
				return this.hasDependency;
			}

			public ParameterID Dependency()
			{
				return this.dependency;
			}
	}

	/// <summary>
	/// A string
	/// Default values for edu and retail.
	/// </summary>
	public class MyStringParameterType : StringParameterType {
			private readonly string defaultValueEdu;
			private readonly string defaultValueRetail;

			public MyStringParameterType(string viTypeName, string defaultValueEdu, string defaultValueRetail) : base(viTypeName) {
				this.defaultValueEdu = defaultValueEdu;
				this.defaultValueRetail = defaultValueRetail;
			}

			public override string DefaultValue(AppType appType) {
				switch (appType) {
				case AppType.EDU:
					return this.defaultValueEdu;
				case AppType.RETAIL:
					return this.defaultValueRetail;
				default:
					throw new ArgumentException("appType");
				}
			}
	}

	/// <summary>
	/// Represents an enum, optionally a boolean or multi-select one.
	/// Default values for edu and retail.
	/// Convinience constructors.
	/// </summary>
	public class MyEnumParameterType : EnumParameterType {
			private readonly bool isBool;
			private readonly bool isMultiSelect;
			private readonly string pngBaseName;
			private readonly string iconBaseName;
			private readonly string localizationFileName;
			private readonly EnumValue[] allowedValues;
			/// <summary>
			/// These -1 initializers are always overwritten, because both constructors end up
			/// assigning these fields.
			/// </summary>
			private readonly int defaultValueNrEdu = -1;
			private readonly  int defaultValueNrRetail = -1;


			/// <summary>
			/// Delegates to the shorter constructor, which runs first, then records pngBaseName. An
			/// object built through the shorter constructor alone keeps pngBaseName null, and
			/// IdentificationIconName then returns null.
			/// </summary>
			public MyEnumParameterType (string viTypeName, bool isBool, bool isMultiSelect, string iconBaseName, string pngBaseName, int defaultValueNrEdu, int defaultValueNrRetail, params EnumValue [] allowedValues) : this(viTypeName, isBool,isMultiSelect,  iconBaseName,  defaultValueNrEdu,  defaultValueNrRetail,  allowedValues) {
				this.pngBaseName = pngBaseName;
			}

			public MyEnumParameterType (string viTypeName, bool isBool, bool isMultiSelect, string iconBaseName, int defaultValueNrEdu, int defaultValueNrRetail, params EnumValue [] allowedValues)
				: base (viTypeName) {

				this.isBool = isBool;
				this.isMultiSelect = isMultiSelect;
				this.iconBaseName = iconBaseName;

				// Localization normally uses the icon base name, except that
				// "ValueDisplay_Boolean" values are described by the "Identification_Invert"
				// entries.
				this.localizationFileName = iconBaseName;
				if (iconBaseName == "ValueDisplay_Boolean") {
					this.localizationFileName = "Identification_Invert";
				}
				this.allowedValues = allowedValues;
				this.defaultValueNrEdu = defaultValueNrEdu;
				this.defaultValueNrRetail = defaultValueNrRetail;
			}

			public override bool IsBool ()
			{
				return this.isBool;
			}

			public override bool IsMultiSelect ()
			{
				return this.isMultiSelect;
			}

			/// <summary>
			/// With iconBaseName "A" and suffix "_B" the result is "A_B".
			/// </summary>
			public override string IconName (string suffix)
			{
				return this.iconBaseName + suffix;
			}

			public override string IdentificationIconName() {
				return this.pngBaseName;
			}

			public override EnumValue [] AllowedValues ()
			{
				return this.allowedValues;
			}

			public override int DefaultValueNr (AppType appType)
			{
				switch (appType) {
				case AppType.EDU:
					return this.defaultValueNrEdu;
				case AppType.RETAIL:
					return this.defaultValueNrRetail;
				default:
					throw new ArgumentException ("appType");
				}
			}

			/// <summary>
			/// The helper receives the localization file name chosen in the constructor together
			/// with the value's own localization ID.
			/// </summary>
			public override string DisplayName (EnumValue value, ILocalizationHelper helper)
			{
				return helper.EnumValueDescription(this.localizationFileName, value.XmlIDForLocalization ());
			}
	}

	public class ImageFileParameterType : EnumParameterType {
			private readonly string localizationFileName;
			private readonly ImageFileValue [] allowedValues;
			private readonly int defaultValueNrEdu = -1;
			private readonly int defaultValueNrRetail = -1;
			
			
			/// <summary>
			/// Unlike the enum type, this constructor sets no icon base or localization name;
			/// display text comes from the values themselves.
			/// </summary>
			public ImageFileParameterType (string viTypeName, int defaultValueNrEdu, int defaultValueNrRetail, params ImageFileValue [] allowedValues)
				: base (viTypeName) {
				this.allowedValues = allowedValues;
				this.defaultValueNrEdu = defaultValueNrEdu;
				this.defaultValueNrRetail = defaultValueNrRetail;
			}
			
			public override bool IsBool ()
			{
				return false;
			}
			
			public override bool IsMultiSelect ()
			{
				return false;
			}
			
			/// <summary>
			/// The suffix is returned unchanged, as there is no base name to prefix.
			/// </summary>
			public override string IconName (string suffix)
			{
				return suffix;
			}
			
			public override string IdentificationIconName() {
				return string.Empty;
			}
			
			/// <summary>
			/// The stored ImageFileValue array is returned as EnumValue[] through array covariance,
			/// so storing a non-ImageFileValue into it throws ArrayTypeMismatchException.
			/// </summary>
			public override EnumValue [] AllowedValues ()
			{
				return this.allowedValues;
			}
			
			public override int DefaultValueNr (AppType appType)
			{
				switch (appType) {
				case AppType.EDU:
					return this.defaultValueNrEdu;
				case AppType.RETAIL:
					return this.defaultValueNrRetail;
				default:
					throw new ArgumentException ("appType");
				}
			}
			
			/// <summary>
			/// The helper is not used. If value is not an ImageFileValue, the as cast yields null
			/// and the ToString call throws NullReferenceException.
			/// </summary>
			public override string DisplayName (EnumValue value, ILocalizationHelper helper)
			{
				return (value as ImageFileValue).ToString();
			}
	}

	public class SoundFileParameterType : EnumParameterType {
			private readonly string localizationFileName;
			private readonly SoundFileValue [] allowedValues;
			private readonly int defaultValueNrEdu = -1;
			private readonly int defaultValueNrRetail = -1;
			
			
			/// <summary>
			/// Same structure as ImageFileParameterType, holding SoundFileValue entries instead.
			/// </summary>
			public SoundFileParameterType (string viTypeName, int defaultValueNrEdu, int defaultValueNrRetail, params SoundFileValue [] allowedValues)
				: base (viTypeName) {
				this.allowedValues = allowedValues;
				this.defaultValueNrEdu = defaultValueNrEdu;
				this.defaultValueNrRetail = defaultValueNrRetail;
			}
			
			public override bool IsBool ()
			{
				return false;
			}
			
			public override bool IsMultiSelect ()
			{
				return false;
			}
			
			public override string IconName (string suffix)
			{
				return suffix;
			}
			
			public override string IdentificationIconName() {
				return string.Empty;
			}
			
			public override EnumValue [] AllowedValues ()
			{
				return this.allowedValues;
			}
			
			public override int DefaultValueNr (AppType appType)
			{
				switch (appType) {
				case AppType.EDU:
					return this.defaultValueNrEdu;
				case AppType.RETAIL:
					return this.defaultValueNrRetail;
				default:
					throw new ArgumentException ("appType");
				}
			}
			
			public override string DisplayName (EnumValue value, ILocalizationHelper helper)
			{
				// Same as the image variant: a value that is not a SoundFileValue makes the cast
				// null and ToString throws.
				return (value as SoundFileValue).ToString();
			}
	}

	/// <summary>
	/// Carries only the type name and adds no settings of its own.
	/// </summary>
	public class SoundRecordingParameterType : ParameterType {
			public SoundRecordingParameterType (string viTypeName) : base (viTypeName) {
			}
	}
	public abstract class PortParameterType : ParameterType {

			public PortParameterType (string viTypeName) : base (viTypeName) {
			}

			/// <summary>
			/// Subclasses report a PortParameterCardinality and a default port given as a string.
			/// </summary>
			public abstract PortParameterCardinality Cardinality ();
			public abstract string DefaultValue ();
	}
	internal class MyPortParameterType : PortParameterType {
			private readonly PortParameterCardinality cardinality;
			private readonly string defaultValue;

			public MyPortParameterType (string viTypeName, PortParameterCardinality cardinality, string defaultValue)
				: base (viTypeName) {
				this.cardinality = cardinality;
				this.defaultValue = defaultValue;
			}

			public override PortParameterCardinality Cardinality () {
				return this.cardinality;
			}

			public override string DefaultValue ()
			{
				return this.defaultValue;
			}
	}

	/// <summary>
	/// Stores the element data type name and the default values as strings; the array is returned
	/// by reference.
	/// </summary>
	internal class NumericArrayParameterType : ArrayParameterType {
			private readonly string dataType;
			private readonly string [] defaultValues;
			
			public NumericArrayParameterType (string viTypeName, string dataType, string [] defaultValues)
				: base (viTypeName) {
				this.dataType = dataType;
				this.defaultValues = defaultValues;
			}

			public override string DataType ()
			{
				return this.dataType;
			}

			public override string[] DefaultValues ()
			{
				return this.defaultValues;
			}
	}

	/// <summary>
	/// Root of all parameter types; viTypeName is the only state every type shares.
	/// </summary>
	public abstract class ParameterType {
		private readonly string viTypeName;

		public ParameterType(string viTypeName) {
			this.viTypeName = viTypeName;
		}

		public string VITypeName() {
			return this.viTypeName;
		}
	}
}
