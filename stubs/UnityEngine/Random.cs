// Stand-in for the Unity engine: Random (one seedable generator; the same seed gives the same run).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed;
		static System.Random s_random = new System.Random(0);

		// Between 0 and 1, both included.
		public static float value { get { return (float)(s_random.Next(0, 0x1000001) / (double)0x1000000); } }

		// Max excluded; min when max is not above min.
		public static int Range(int min, int max)
		{
			return max > min ? s_random.Next(min, max) : min;
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
