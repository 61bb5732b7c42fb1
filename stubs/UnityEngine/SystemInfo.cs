// Stand-in for UnityEngine.SystemInfo (Unity engine): describes this host.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Linux host"; }
        }
    }
}
