// Stand-in for UnityEngine.Random (Unity engine): one shared generator with Unity's range rules.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>Stand-in only: Engine.Reset starts every run from the same seed, so tests repeat.</summary>
        internal static void Reset() => generator = new System.Random(0);

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(generator.Next(0, 16777217) / 16777216.0);

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max): max is excluded; min when max equals min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            if (max < min)
                return max + 1 + generator.Next(min - max);
            return generator.Next(min, max);
        }
    }
}
