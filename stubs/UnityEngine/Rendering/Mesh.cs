// Stand-in for Unity's Mesh and MeshFilter: real vertex, triangle and normal arrays with bounds; MeshFilter.mesh gives an own copy the first time, as Unity does.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];
        Vector3[] normalArray = new Vector3[0];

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

        public Vector3[] normals
        {
            get { return (Vector3[])normalArray.Clone(); }
            set { normalArray = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Each vertex's normal is the area-weighted sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            normalArray = sums;
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                vertexArray = (Vector3[])vertexArray.Clone(),
                triangleArray = (int[])triangleArray.Clone(),
                normalArray = (Vector3[])normalArray.Clone(),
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
            set { sharedMesh = ownMesh = value; }
        }
    }
}
