/// <summary>
/// Holds this build's version as a single fixed integer.
/// </summary>
public static class CurrentVersion {
    public static readonly int version = 55;
}
