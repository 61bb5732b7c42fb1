// Stand-in for UnityEngine.SceneManagement (Unity engine): src imports the namespace but calls
// nothing in it; there are no scenes here (levels are built by the loaders a host program registers
// in Application.levelLoaders).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
