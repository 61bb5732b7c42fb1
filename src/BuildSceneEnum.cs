/// <summary>
/// Build indexes of the scenes in the build settings: the loader scene starts first and loads the
/// main scene additively.
/// </summary>
public enum BuildSceneEnum
{
    /// <summary>
    /// Scene with the loading text and the configuration fetch (MainSceneLoader).
    /// </summary>
    Loader = 0,

    /// <summary>
    /// Main scene with the lobby, the programming canvas and the managers.
    /// </summary>
    Blockly = 1
}
