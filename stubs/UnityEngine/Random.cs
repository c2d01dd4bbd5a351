// Stand-in for UnityEngine's Random: a plain headless engine, renders nothing. Seedable so runs repeat.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        static int currentSeed;
        static System.Random generator = new System.Random(0);

        public static int seed
        {
            get { return currentSeed; }
            // Setting the seed restarts a System.Random. The same seed repeats this stub's own
            // sequence, not the numbers Unity gives for that seed.
            set { currentSeed = value; generator = new System.Random(value); }
        }

        static float Next01() { return (float)generator.NextDouble(); }

        public static float value { get { return (float)(generator.Next(0, 0x1000001) / (double)0x1000000); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (max < min) return generator.Next(max + 1, min + 1);
            if (max == min) return min;
            return generator.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Next01() * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(Next01());
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Next01() * 2f - 1f;
                float angle = Next01() * 2f * Mathf.PI;
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }
        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(Next01(), 1.0 / 3.0); } }
        public static Quaternion rotation
        {
            get
            {
                float u1 = Next01(), u2 = Next01() * 2f * Mathf.PI, u3 = Next01() * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }
}
