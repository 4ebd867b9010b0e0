/*
 * Builds an explosion mesh of twelve thin triangular spikes, each from a 0.6-wide base at the
 * centre to a tip 4 units out.
 */
using UnityEngine;

namespace Assets.Code.Helpers
{
    public static class DrawLineHelper
    {
        private const int s_ExplRays = 12;
        private const float s_ExplRadius = 4f;
        private const float s_ExplWidth = 0.3f;

        /// <summary>
        /// A burst of thin spikes out of the origin, every third one level and the others tilted up
        /// or down. Each spike is drawn from both sides.
        /// </summary>
        public static Mesh NewExpl()
        {
            var vertices = new Vector3[s_ExplRays * 3];
            var normals = new Vector3[s_ExplRays * 3];
            var triangles = new int[s_ExplRays * 6];
            for (var i = 0; i < s_ExplRays; i++)
            {
                var angle = 2 * Mathf.PI * i / s_ExplRays;
                // i % 3 gives heights -0.6, 0, 0.6 times 4: spikes 0, 3, 6, 9 point down by 2.4,
                // spikes 1, 4, 7, 10 are level, the rest point up.
                var tip = new Vector3(Mathf.Cos(angle), (i % 3 - 1) * 0.6f, Mathf.Sin(angle)) * s_ExplRadius;
                var side = new Vector3(-Mathf.Sin(angle), 0, Mathf.Cos(angle)) * s_ExplWidth;

                vertices[i * 3] = side;
                vertices[i * 3 + 1] = -side;
                vertices[i * 3 + 2] = tip;
                var normal = Vector3.Cross(side, tip).normalized;
                for (var j = 0; j < 3; j++)
                {
                    normals[i * 3 + j] = normal;
                    triangles[i * 6 + j] = i * 3 + j;
                    // The second triangle repeats the three vertices reversed, e.g. 5, 4, 3 for
                    // spike 1.
                    triangles[i * 6 + 3 + j] = i * 3 + 2 - j;
                }
            }

            var mesh = new Mesh();
            mesh.vertices = vertices;
            mesh.normals = normals;
            mesh.triangles = triangles;
            return mesh;
        }
    }
}
