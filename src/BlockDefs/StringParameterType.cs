namespace BlockDefs {
    /// <summary>
    /// See ParameterType
    /// </summary>
    public abstract class StringParameterType : ParameterType {

        /// <summary>
        /// If an application type requires different values, application type dependant data can be returned
        /// </summary>
        public abstract string DefaultValue(AppType appType);
        
        /// <summary>
        /// Creates a new StringParameterType
        /// </summary>
        /// <param name="viTypeName">VI-internal type identifier. Does not appear in files. 
        /// Used to identify the parameter type within PropertyDescriptors.</param>
        public StringParameterType(string viTypeName) : base(viTypeName) {
        }
    }
}
