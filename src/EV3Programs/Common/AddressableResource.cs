namespace EV3Programs.Common
{
    /// <summary>
    /// A class whose instances may become part of the static memory layout for the
    /// EV3 program's execution.
    /// </summary>
    public class AddressableResource
    {
        private bool assigned = false;
        private int address = 0;

        /// <summary>
        /// May be called again; a later call replaces the earlier address without any check.
        /// </summary>
        public void AssignAddress(int address)
        {
            this.address = address;
            this.assigned = true;
        }

        public bool HasAddress()
        {
            return assigned;
        }

        /// <summary>
        /// Reading before AssignAddress is an internal compiler error, not a program error.
        /// </summary>
        public int GetAddress()
        {
            if (!assigned)
                throw new InternalCompilerException("Resource address accessed before assigned (" + GetType().Name + ")");
            return address;
        }
    }
}
