namespace Views.Ghosts
{
	/// <summary>
	/// Left is value 0 and so the default; FirstInner and ScopeExit place a ghost inside a scope.
	/// </summary>
	public enum GhostSide
	{
        /// <summary>
        /// Ghost to the left of a view
        /// </summary>
        Left,
        
        /// <summary>
        /// Ghost intended to replace a view
        /// </summary>
        Replace,

        /// <summary>
        /// Ghost to the right of a view
        /// </summary>
        Right,

        /// <summary>
        /// Ghost landing first in a scope
        /// </summary>
        FirstInner,

        /// <summary>
        /// Ghost landing at the end of a scope
        /// </summary>
        ScopeExit
    }
}
