namespace Model {
    /// <summary>
    /// Has no None member, so every value, including the default Down, names a side.
    /// </summary>
    public enum AdornerSpawnDirection {
        Down,
        Up,
        Right,
        Left
    }
}
