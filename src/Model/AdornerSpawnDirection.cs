namespace Model {
    /// <summary>
    /// Has no None member, so every value, including the default Down, names a side.
    /// UpWorld and DownWorld open above or below a control outside the programming canvas (the
    /// hardware page's plug buttons); AvailibleBricksOverflow opens the brick list of the
    /// available-bricks button, which switches to Left when the list would pass the screen's
    /// right edge.
    /// </summary>
    public enum AdornerSpawnDirection {
        Down,
        Up,
        Right,
        Left,
        UpWorld,
        DownWorld,
        AvailibleBricksOverflow
    }
}
