// Stand-in for UnityEngine.Assertions (Unity engine): src imports the namespace but calls no
// assertion, so the class is empty.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
