namespace EV3Programs.Representation {
    /// <summary>
    /// How the brick buttons are checked; the share file numbers them in this order.
    /// </summary>
    public enum ButtonCheckType {
        Released,
        Pressed,
        Bumped,
    }
}
