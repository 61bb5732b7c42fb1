using System;

namespace BlockDefs{
    /// <summary>
    /// An enum value consists of an immutable XML ID, and a string representation of the actual value.<br/>
    /// In case the enum value is a standard enum value and not an image or sound file enum value, these two IDs are equal.<br/>
    /// To get the localized value for the EnumValue, use ILocalizationHelper.EnumValueDescription
    /// </summary>
    public class EnumValue {
        
        /// immutable xml identifier for this enum value
        private readonly string id;
        
        /// <summary>
        /// String description of the enum value. This value is injected into the XML of the project atthe attribute for which the parameter is specified.
        /// </summary>
        public readonly string value;
        
        /// <summary>
        /// Image file suffix, iff this is an image enum
        /// </summary>
        public readonly string imageSuffix;

        /// <summary>
        /// Constructs an EnumValue from its XML ID, value text-representation, and image prefix.
        /// </summary>
        public EnumValue(string xmlID, string value, string imageSuffix) {
            // A null xmlID is allowed here; XmlIDForLocalization then falls back to value, while
            // Name returns null.
            id = xmlID;
            this.value = value;
            this.imageSuffix = imageSuffix;
        }

        /// <summary>
        /// Returns the name in the EnumValue node's name attribute in BlockDefs.blocks.xml.
        /// This returns the pre-localization string and should not be displayed to the user.
        /// </summary>
        public string Name {
            get {
                return id;
            }
        }

        /// <summary>
        /// Returns the name in the EnumValue node's name attribute in BlockDefs.blocks.xml.
        /// This returns the pre-localization string and should not be displayed to the user.
        /// </summary>
        public string XmlIDForLocalization() {
            // Falls back to value when no separate XML ID was given, so a localization key exists
            // whenever value is non-null.
            return id == null ? value : id;
        }

        /// <summary>
        /// Return the value parsed as bool (iff it is in the form True/False)
        /// </summary>
        public bool AsBool () {
            // Only the exact, case-sensitive text "True" gives true; "true", "False", null or any
            // other text gives false.
            return "True" == value;
        }

        /// <summary>
        /// Returns the contained value as an integer (iff it is in the form of an integer)<br/>
        /// Equivalent to int.Parse((string)val.value). Throws exception when invalid format is used.
        /// </summary>
        public int AsInt () {
            // Convert.ToInt32 returns 0 for a null value and throws FormatException or
            // OverflowException for text that is not an integer in Int32 range.
            return Convert.ToInt32(value);
        }
    }
}
