using System.Collections.Generic;

namespace EV3Programs.Common
{
    /// <summary>
    /// An implementation of IEqualityComparer based on reference identity.
    /// </summary>
    public class IdentityEqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T a, T b)
        {
            return ReferenceEquals(a, b);
        }

        /// <summary>
        /// Calls the type's own GetHashCode, so a null argument throws, and a type that overrides
        /// it still hashes by value.
        /// </summary>
        public int GetHashCode(T a)
        {
            return a.GetHashCode();
        }
    }
}
