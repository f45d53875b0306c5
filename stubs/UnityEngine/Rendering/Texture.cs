// Stand-in for Unity's Texture, Texture2D and RenderTexture: sizes and settings kept; no pixels.
namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public float mipMapBias;
    }

    /// <summary>
    /// Has no pixel storage and no constructor taking a size, unlike Unity's Texture2D.
    /// </summary>
    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public bool useMipMap;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }
    }
}
