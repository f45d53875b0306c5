// Stand-in for Unity's Renderer and MeshRenderer: enabled, materials (material gives an own copy the first time, as Unity does) and world bounds; draws nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material ownMaterial;

        public Material material
        {
            get
            {
                if (sharedMaterial == null) return null;
                if (ownMaterial == null || !ReferenceEquals(ownMaterial, sharedMaterial))
                {
                    ownMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { sharedMaterial = ownMaterial = value; }
        }

        // The world box around the MeshFilter's mesh bounds (a unit box without one).
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return PhysicsShape.Box(transform, local.center, local.size).Bounds();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
