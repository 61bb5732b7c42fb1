namespace Views {
    /// <summary>
    /// None is value 0, so an unset animation shows or hides the container instantly.
    /// </summary>
    public enum AdornerContainerAnimation {
        /// <summary>
        /// Hide or show the container instantly
        /// </summary>
        None,

        /// <summary>
        /// Fade in or out the container
        /// </summary>
        Fade,

        /// <summary>
        /// Slide the container to the left and out of view
        /// </summary>
        SwipeLeft,

        /// <summary>
        /// Slide the container to the right and out of view
        /// </summary>
        SwipeRight
    }
}
