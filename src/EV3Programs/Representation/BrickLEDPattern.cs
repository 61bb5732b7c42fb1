namespace EV3Programs.Representation {
    /// <summary>
    /// The brick's light patterns; the brick numbers a pattern's colours from 1 + 3 * pattern.
    /// </summary>
    public enum BrickLEDPattern {
        CONSTANT,
        FLASH,
        PULSE,
    }
}
