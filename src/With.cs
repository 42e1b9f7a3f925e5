using UnityEngine;

namespace ElvoDex
{
    public static class VectorExtensions
    {
        /// <summary>
        /// A copy of the vector with the named parts replaced.
        /// </summary>
        public static Vector3 With(this Vector3 vector, float? x = null, float? y = null, float? z = null)
        {
            return new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);
        }
    }
}
