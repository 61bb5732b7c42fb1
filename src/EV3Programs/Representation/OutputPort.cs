namespace EV3Programs.Representation {
    /// <summary>
    /// Motor ports A to D. The names are "Port" + letter, as the app parses them, and the values run from 0.
    /// </summary>
    public enum OutputPort {
        PortA,
        PortB,
        PortC,
        PortD,
    }
}
