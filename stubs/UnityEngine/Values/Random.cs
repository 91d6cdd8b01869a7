// Stand-in for UnityEngine's Random (the Unity engine can't be had here).
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        // Integer range: min inclusive, max exclusive (max returned if max <= min).
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);

        // Float range: both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
    }
}
