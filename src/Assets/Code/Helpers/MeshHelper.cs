using UnityEngine;

namespace Assets.Code.Helpers
{
    public static class MeshHelper
    {
        /// <summary>
        /// A quad from corner along side1 and side2, uv 0..1. Its front faces the side of
        /// Cross(side2, side1), so the arena's floor and walls face inwards.
        /// </summary>
        public static GameObject CreatePlane(Vector3 corner, Vector3 side1, Vector3 side2, Material mat)
        {
            var obj = new GameObject("Plane", typeof (MeshFilter), typeof (MeshRenderer));
            var normal = Vector3.Cross(side2, side1).normalized;

            var mesh = obj.GetComponent<MeshFilter>().mesh;
            mesh.Clear();
            mesh.vertices = new[] {corner, corner + side1, corner + side1 + side2, corner + side2};
            mesh.normals = new[] {normal, normal, normal, normal};
            mesh.uv = new[] {new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1)};
            mesh.triangles = new[] {0, 2, 1, 0, 3, 2};

            obj.GetComponent<MeshRenderer>().material = mat;
            return obj;
        }
    }
}
