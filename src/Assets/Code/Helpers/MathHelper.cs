using UnityEngine;

namespace Assets.Code.Helpers
{
    public static class MathHelper
    {
        /// <summary>
        /// Degrees to radians. For example, 180 gives π.
        /// </summary>
        public static float ToPi(float degrees)
        {
            return degrees * Mathf.PI / 180f;
        }
    }
}
