namespace EV3Programs.Representation {
    /// <summary>
    /// The brick display's fonts in the brick's own numbering.
    /// </summary>
    public enum FontID {
        NORMAL,
        BOLD,
        LARGE,
    }
}
