namespace EV3Programs.Representation {
    /// <summary>
    /// Which change of a value a wait for change waits for.
    /// </summary>
    public enum ChangeDirection {
        Increase,
        Decrease,
        AnyChange,
    }
}
