// Stand-in for Unity's UIVertex: one vertex of a UI graphic's mesh (position and first uv only).
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, uv0 = Vector2.zero };
    }
}
