// Stand-in for Unity's Mesh and MeshFilter: real vertex and triangle arrays with bounds (normals are not kept); MeshFilter.mesh gives an own copy the first time, as Unity does.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];

        public Bounds bounds { get; set; }

        // Reading gives a copy, as in Unity; assigning vertices or triangles recalculates the bounds.
        public Vector3[] vertices
        {
            get { return (Vector3[])vertexArray.Clone(); }
            set { vertexArray = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); }
        }

        public int[] triangles
        {
            get { return (int[])triangleArray.Clone(); }
            set { triangleArray = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Nothing reads normals, so there are none to recalculate.
        public void RecalculateNormals() { }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                vertexArray = (Vector3[])vertexArray.Clone(),
                triangleArray = (int[])triangleArray.Clone(),
                bounds = bounds
            };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] Mesh ownMesh;

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) return null;
                if (ownMesh == null || !ReferenceEquals(ownMesh, sharedMesh))
                    sharedMesh = ownMesh = sharedMesh.Copy();
                return ownMesh;
            }
        }
    }
}
