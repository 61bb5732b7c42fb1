namespace EV3Programs.Representation {
    /// <summary>
    /// Sensor ports 1 to 4. The names are "Port" + digit, as the app parses them, and the values run from 0.
    /// </summary>
    public enum InputPort {
        Port1,
        Port2,
        Port3,
        Port4,
    }
}
