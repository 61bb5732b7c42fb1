using System;

namespace BlockDefs {
/// <summary>
/// Parameter types are:<br/>
/// - Numeric (single precision value: int or float)<br/>
/// - String (immutable literal string)<br/>
/// - Enum (one out of a constant set of possible values - either visually by icons or in textual form)<br/>
/// - Custom (user editable values of any type - represented visually by a custom adorner)
/// </summary>
public abstract class EnumParameterType : ParameterType {

	/// <summary>
	/// Creates a new EnumParameterType
	/// </summary>
	/// <param name="viTypeName">
	/// VI-internal type identifier. Does not appear in files. 
	/// Used to identify the parameter type within PropertyDescriptors.
	/// </param>
	public EnumParameterType(string viTypeName) : base(viTypeName) {}

    /// <summary>
    /// If true, integers that represents the enum's XML ID (obtained by EnumValue.value) are serialised as "True"/"False"
    /// If false, integers are serialised as integers
    /// </summary>
    public abstract bool IsBool();


	/// <summary>
    /// Returns true if this enumeration has more than one selected value per instance.
	/// 
    /// In this case, the value is treated as a bitmap:
    /// Each bit that equals 1 represents an enum value that is selected for the enum parameter.
    /// </summary>
    public abstract bool IsMultiSelect();

    /// <summary>
    /// Get the name for the icon file for the block in this BlockDef, with the given suffix.
    /// </summary>
    /// <param name="suffix">Suffix may not be null</param>
    public abstract string IconName(string suffix);

    /// <summary>
    /// Unlike IconName, this takes no suffix.
    /// </summary>
    public abstract string IdentificationIconName();

    /// <summary>
    /// The values of an Enum can either be a constant set of values (given in the BlockDef file), 
    /// or a user editable list of image files.
    /// 
    /// If Allowed values are available for an Enum, they are returned in the list of all allowed values of the Enum that is being returned.
    /// </summary>
    public abstract EnumValue[] AllowedValues();

    /// <summary>
    /// Get the default value as the index into AllowedValues() array
    /// </summary>
    /// <param name="appType">For selecting the default numeric value</param>
    public abstract int DefaultValueNr(AppType appType);
    
    /// <summary>
    /// Get the localized, non-pluralized display name for the enum value.
    /// </summary>
    public abstract string DisplayName(EnumValue value, ILocalizationHelper helper);
}
}
