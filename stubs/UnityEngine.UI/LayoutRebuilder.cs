// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity UI): there is no layout engine, so rebuild requests do nothing.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
