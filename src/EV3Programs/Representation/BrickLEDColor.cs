namespace EV3Programs.Representation {
    /// <summary>
    /// The brick's light colours in the brick's own numbering: BLACK (off) is 0.
    /// </summary>
    public enum BrickLEDColor {
        BLACK,
        GREEN,
        RED,
        ORANGE,
    }
}
