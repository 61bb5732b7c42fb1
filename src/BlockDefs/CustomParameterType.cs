namespace BlockDefs {
    /// <summary>
    /// See ParameterType
    /// </summary>
    public abstract class CustomParameterType : ParameterType {

        /// <summary>
        /// Returns the id of the adorner for rendering this parameter. All custom parameter types 
        /// must specify an adorner.
        /// </summary>
        public abstract string AdornerID();

        /// <summary>
        /// Creates a new CustomParameterType
        /// </summary>
        /// <param name="viTypeName">VI-internal type identifier. Does not appear in files. 
        /// Used to identify the parameter type within PropertyDescriptors.</param>
        public CustomParameterType(string viTypeName) : base(viTypeName) {
        }
    }
}
