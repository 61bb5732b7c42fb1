namespace EV3Programs.Representation {
    /// <summary>
    /// Large is 0 and Medium 1, as the share file importer casts them.
    /// </summary>
    public enum MotorType {
        Large,
        Medium,
    }
}
