// Stand-in for UnityEngine.GUI, GUILayout, GUILayoutOption and Gizmos (Unity engine): immediate-mode
// drawing with nothing to draw on; calls do nothing (GUI.color and Gizmos.color keep their value).
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
