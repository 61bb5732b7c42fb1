namespace EV3Programs.Representation {
    /// <summary>
    /// Marks the plain data objects that a saved program is made of.
    /// </summary>
    public interface ISerializedObject {
    }
}
