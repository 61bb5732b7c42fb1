using System;

namespace EV3Programs.Common
{
    /// <summary>
    /// A no-argument type with just one constructor.
    /// </summary>
    public struct Void
    {
        /// <summary>
        /// A static field, not readonly, so code could reassign it; all values of this struct are
        /// equal anyway.
        /// </summary>
        public static Void Instance = new Void();
    }
}
