// Stand-in for Unity's Sprite: a named image asset; nothing reads the texture or rect it was made from, so it keeps neither.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
