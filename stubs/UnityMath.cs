// Stand-in for the Unity engine's maths, camera and physics: vectors, quaternions (Euler order Z, X, Y),
// a perspective camera, and box colliders with ray casts and oriented box overlaps.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        /// <summary>
        /// Any index other than 0 or 1 gives z here, unlike Unity, which throws
        /// IndexOutOfRangeException for an index outside 0..2.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        /// <summary>
        /// A zero vector divides by a zero magnitude here and gives NaN components, unlike Unity,
        /// which returns the zero vector for a very short vector.
        /// </summary>
        public Vector3 normalized => this / magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        /// <summary>
        /// The factor t is not clamped here, unlike Unity's Vector3.Lerp, which clamps t to 0..1.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Vector3Int
    {
        public int x, y, z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        private static Quaternion Axis(Vector3 axis, float degrees)
        {
            Vector3 v = axis * (float)Math.Sin(degrees * Math.PI / 360);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(degrees * Math.PI / 360));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        // Each angle in 0..360.
        public Vector3 eulerAngles
        {
            get
            {
                double ex = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
                double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        private static float Degrees(double radians) => (float)((radians * 180 / Math.PI % 360 + 360) % 360);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// The first active object with any Camera component is taken here, unlike Unity, which
        /// looks for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Host.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        private float TanHalfView => (float)Math.Tan(fieldOfView * Math.PI / 360);
        private float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.rotation * new Vector3(
            (2 * position.x / Screen.width - 1) * TanHalfView * Aspect, (2 * position.y / Screen.height - 1) * TanHalfView, 1));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (local.z * TanHalfView * Aspect) + 1) * Screen.width / 2,
                (local.y / (local.z * TanHalfView) + 1) * Screen.height / 2, local.z);
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// The transform's scale is ignored here, unlike Unity, where the box size is multiplied by
        /// the object's scale.
        /// </summary>
        internal Vector3 WorldCenter => transform.position + transform.rotation * center;
    }

    public static class Physics
    {
        private static IEnumerable<BoxCollider> Colliders() => Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<BoxCollider>());

        // The nearest active collider on a layer of the mask that the ray enters within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (BoxCollider c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Quaternion inverse = Quaternion.Inverse(c.transform.rotation);
                Vector3 origin = inverse * (ray.origin - c.WorldCenter), direction = inverse * ray.direction;
                // The entry distance starts at 0, so a ray starting inside a box hits it at
                // distance 0, unlike Unity, whose ray casts do not detect colliders that contain
                // the ray's origin.
                float near = 0, far = hitInfo.collider == null ? maxDistance : hitInfo.distance;
                for (int i = 0; i < 3; i++)
                {
                    float half = c.size[i] / 2, t1 = (-half - origin[i]) / direction[i], t2 = (half - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * near, distance = near };
            }
            return hitInfo.collider != null;
        }

        // Every active collider that the oriented box meets (separating axis test).
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation) =>
            Colliders().Where(c => !Separated(center, halfExtents, orientation, c.WorldCenter, c.size / 2, c.transform.rotation)).ToArray();

        private static bool Separated(Vector3 centerA, Vector3 halfA, Quaternion rotationA, Vector3 centerB, Vector3 halfB, Quaternion rotationB)
        {
            Vector3[] a = Axes(rotationA), b = Axes(rotationB);
            foreach (Vector3 axis in a.Concat(b).Concat(a.SelectMany(u => b.Select(v => Vector3.Cross(u, v)))))
            {
                if (Vector3.Dot(axis, axis) < 1e-6f) continue;
                float reach = 0;
                for (int i = 0; i < 3; i++) reach += Math.Abs(Vector3.Dot(a[i], axis)) * halfA[i] + Math.Abs(Vector3.Dot(b[i], axis)) * halfB[i];
                if (Math.Abs(Vector3.Dot(centerB - centerA, axis)) > reach) return true;
            }
            return false;
        }

        private static Vector3[] Axes(Quaternion q) => new[] { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
    }
}
