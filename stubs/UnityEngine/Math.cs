// Stand-in for the Unity engine: vectors, colours, rectangles, maths and random numbers.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 operator *(Vector3 v, float f)
        {
            return new Vector3(v.x * f, v.y * f, v.z * f);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    /// <summary>
    /// The stand-in has no rotations; only the identity is used.
    /// </summary>
    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Rect
    {
        private readonly float x;
        private readonly float y;
        private readonly float width;
        private readonly float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }

        /// <summary>
        /// Goes from 0 up to length and back down as t grows, over and over.
        /// </summary>
        public static float PingPong(float t, float length)
        {
            float period = length * 2;
            float phase = t - (float)Math.Floor(t / period) * period;
            return length - Math.Abs(phase - length);
        }

        /// <summary>
        /// Moves an angle in degrees toward a target angle the short way round, as a critically
        /// damped spring that takes about smoothTime to get there and never overshoots; the step is
        /// Time.deltaTime.
        /// </summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float difference = target - current;
            difference -= (float)Math.Floor((difference + 180) / 360) * 360;
            float goal = current + difference;
            float dt = Time.deltaTime;
            float omega = 2 / Math.Max(0.0001f, smoothTime);
            float offset = current - goal;
            float decay = (float)Math.Exp(-omega * dt);
            float a = currentVelocity + omega * offset;
            float result = goal + (offset + a * dt) * decay;
            currentVelocity = (currentVelocity - omega * a * dt) * decay;
            if (Math.Sign(result - goal) != 0 && Math.Sign(result - goal) != Math.Sign(offset))
            {
                result = goal;
                currentVelocity = 0;
            }
            return result;
        }

        /// <summary>
        /// Smooth gradient noise over the plane, from 0 to 1, the same for the same point.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int x0 = (int)Math.Floor(x);
            int y0 = (int)Math.Floor(y);
            float fx = x - x0;
            float fy = y - y0;
            float u = fx * fx * fx * (fx * (fx * 6 - 15) + 10);
            float v = fy * fy * fy * (fy * (fy * 6 - 15) + 10);
            float bottom = Lerp(Gradient(x0, y0, fx, fy), Gradient(x0 + 1, y0, fx - 1, fy), u);
            float top = Lerp(Gradient(x0, y0 + 1, fx, fy - 1), Gradient(x0 + 1, y0 + 1, fx - 1, fy - 1), u);
            return Clamp01(0.5f + Lerp(bottom, top, v) * 0.7071f);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static float Gradient(int ix, int iy, float dx, float dy)
        {
            uint hash = unchecked((uint)(ix * 374761393 + iy * 668265263));
            hash = unchecked((hash ^ (hash >> 13)) * 1274126177);
            double angle = (hash & 0xffff) / 65536.0 * 2 * Math.PI;
            return (float)(Math.Cos(angle) * dx + Math.Sin(angle) * dy);
        }
    }

    public static class Random
    {
        private const int Steps = 1 << 24;
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Both ends can come out.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = generator.Next(Steps + 1) / (float)Steps;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>
        /// The maximum never comes out; it gives the minimum when the two are equal.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }
    }
}
