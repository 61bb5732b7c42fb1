namespace EV3Programs.Representation {
    /// <summary>
    /// Unit of the ultrasonic distance reading.
    /// </summary>
    public enum LengthUnit {
        Cm,
        Inch,
    }
}
