namespace EV3Programs.Representation {
    /// <summary>
    /// Gives a custom sound the file name it gets on the brick.
    /// </summary>
    public interface IResourceRenamer {
        string DetermineSoundFileName(string name, byte[] soundData);
    }
}
