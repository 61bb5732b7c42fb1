// Stand-in for UnityEngine.KeyCode (Unity engine): only the keys the app asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }
}
