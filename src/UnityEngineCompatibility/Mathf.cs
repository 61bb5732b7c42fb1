/*
 * Float helpers named like UnityEngine.Mathf. Epsilon is the smallest positive float, so
 * Approximately is true only for equal values. Round rounds halves away from zero, for example
 * -2.5 to -3.
 */
namespace UnityEngineCompatibility
{
    public class Mathf
    {
        public const float Epsilon = 1.401298E-45f;

        public static float Abs(float a)
        {
            return a > 0 ? a : -a;
        }

        public static bool Approximately(float a, float b)
        {
            return Abs(a - b) < Epsilon;
        }

        /// <summary>
        ///   <para>Returns a rounded to the nearest integer.</para>
        /// </summary>
        /// <param name="a"></param>
        public static float Round(float a)
        {
            return (a > 0.0f ? (int)(a + 0.5f) : (int)(a - 0.5f));
        }

    }
}
