using System;

namespace BlockDefs {
    
    /// <summary>
    /// See ParameterType
    /// </summary>
    public abstract class ArrayParameterType : ParameterType {

        /**
         * Gets the datatype of each element in the Array.
         */
        abstract public String DataType();

        /// <summary>
        /// Gets the various default string values which match in a one to one fashion the values in the array.
        /// </summary>
        /// <returns>An array; one element for each element in the array; a specified default value; an empty string for each
        /// missing default value</returns>
        public abstract String[] DefaultValues();

        /// <summary>
        /// Creates a new ArrayParameterType
        /// </summary>
        /// <param name="viTypeName">VI-internal type identifier. Does not appear in files. 
        /// Used to identify the parameter type within PropertyDescriptors.</param>
        public ArrayParameterType(string viTypeName) : base(viTypeName) {
        }
    }
}
