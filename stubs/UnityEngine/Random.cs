// Stand-in for UnityEngine.Random (Unity engine): pseudo-random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();
        private static readonly object s_Lock = new object();

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max)
        {
            lock (s_Lock)
            {
                return min + (float)s_Random.NextDouble() * (max - min);
            }
        }

        /// <summary>An int in [min, max) (max excluded), or min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            lock (s_Lock)
            {
                return s_Random.Next(min, max);
            }
        }
    }
}
