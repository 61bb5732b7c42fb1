namespace BlockDefs {
    /// <summary>
    /// See ParameterType
    /// </summary>
    public abstract class NumericParameterType : ParameterType {

        /// <summary>
        /// true, if this is an integer datatype.
        /// false, if this is a floating point datatype.
        /// </summary>
        public abstract bool IsInteger();

        /// <summary>
        /// returns the inclusive minimum value that this numeric value may assume.
        /// </summary>
        public abstract float MinValue();

        /// <summary>
        /// returns the inclusive maximum value that this numeric value may assume.
        /// </summary>
        public abstract float MaxValue();

        /// <summary>
        /// Returns the default value that is used if a block is added to the brick editing view.
        /// </summary>
        /// <param name="appType">The application type the default value may depend on</param>
        public abstract float DefaultValue(AppType appType);

        /// <summary>
        /// Returns the id of the adorner for rendering this parameter. If this is null, the 
        /// default text adorner is used.
        /// </summary>
        public abstract string AdornerID();

        /// <summary>
        /// Returns the icon file name that matches the parameter value.
        /// </summary>
        /// <param name="value">The value that the parameter may adopt</param>
        public abstract string IconFileNameForValue(float value);

        /// <summary>
        /// Creates a new NumericParameterType
        /// </summary>
        /// <param name="viTypeName">VI-internal type identifier. Does not appear in files. 
        /// Used to identify the parameter type within PropertyDescriptors.</param>
        public NumericParameterType(string viTypeName) : base(viTypeName) {}
    }
}
