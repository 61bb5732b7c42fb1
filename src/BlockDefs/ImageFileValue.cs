namespace BlockDefs{

    /// <summary>
    /// An enum value that represents an image file.
    /// The value of this class equals its string representation
    /// </summary>    
    public class ImageFileValue : EnumValue {
        
        /// <summary>
        /// Image category. Is null for EV3.
        /// This category determines the folder where DesignerImages referenced in this value are actually being searched for.
        /// Legacy EV3 files store the path in the value instead of the category.
        /// </summary>
        public readonly string category;

        /// <summary>
        /// The image name fills the XML ID, the value and the image suffix alike, so Name, value
        /// and XmlIDForLocalization all return it.
        /// </summary>
        public ImageFileValue(string image, string category)
            :base(image, image, image) {
            // Category may be null; the value then has to hold the path itself.
            this.category = category;
        }
        
        /// <summary>
        /// The ToString of an image file value is the value itself.<br/>
        /// ToString is what appears to users when the value is converted to string
        /// </summary>
        public override string ToString () {
            return value;
        }
    }
}
