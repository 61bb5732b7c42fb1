namespace BlockDefs{

    /// <summary>
    /// An enum value that represents an sound file.<br/>
    /// The value equals the string representation in this class.
    /// </summary>    
    public class SoundFileValue : EnumValue {
        
        /// <summary>
        /// Sound category. Is null for EV3.
        /// This category determines the folder where DesignerSounds referenced in this value are actually being searched for.
        /// Legacy EV3 files store the path in the value instead of the category.
        /// </summary>
        public readonly string category;

        /// <summary>
        /// The sound name fills the XML ID, the value and the suffix alike, so Name and value
        /// always agree.
        /// </summary>
        public SoundFileValue (string sound, string category) 
            : base(sound, sound, sound) {
            // Category may be null; the value then has to hold the path itself.
            this.category = category;
        }
        
        /// <summary>
        /// The ToString of an sound file value is the value itself.<br/>
        /// ToString is what appears to users when the value is converted to string
        /// </summary>
        public override string ToString () {
            return value;
        }
    }
}
